using System;
using System.IO;
using System.Text;
using Xunit;

namespace Game.Tests
{
    // The way into single play: the terms accepted, the expansion file in place, Single Play tapped.
    public static class SinglePlay
    {
        /// <summary>
        /// The expansion file's path relative to the data directory; Start puts a file there before
        /// every game.
        /// </summary>
        public const string Obb = "Android/obb/com.FenvaLio.starfall/main.1.com.FenvaLio.starfall.obb";

        public static void AcceptPolicy(GameHost game)
        {
            game.Do("click Policy_Popup/button_Terms");
            game.Do("click Policy_Popup/button_Privacy");
            game.Do("click Policy_Popup/button_Ok");
            game.Do("wait 0.5");
        }

        public static void PutExpansionFile(string dataDir)
        {
            string file = Path.Combine(dataDir, Obb);
            // The folders under the data directory must exist first, or File.WriteAllText throws;
            // a file already there is overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "obb");
        }

        // A save file as ItemManager writes it: Base64 of the JSON.
        public static void Save(string dataDir, string name, string json)
        {
            File.WriteAllText(Path.Combine(dataDir, name), Convert.ToBase64String(Encoding.UTF8.GetBytes(json)) + "\n");
        }

        // The user's save (userData.txt) as ItemManager writes it.
        public static void SaveUser(string dataDir, int gold, int lastClearMap, int actorTableID, bool tutorialClear, string name = "user")
        {
            // name goes into the JSON as is, so it must hold no quote or backslash; the bool is
            // spelled out by hand because bool.ToString gives "True", which is not JSON.
            Save(dataDir, "userData.txt", "{\"UserInfo\":[{\"nId\":1,\"name\":\"" + name + "\",\"gold\":" + gold + ",\"lastClearMap\":" + lastClearMap +
                ",\"actorTableID\":" + actorTableID + ",\"tutorialClear\":" + (tutorialClear ? "true" : "false") + "}]}");
        }

        public static string Load(string dataDir, string name)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(Path.Combine(dataDir, name)).Trim()));
        }

        public static GameHost Start(string dataDir = null)
        {
            dataDir = dataDir ?? GameHost.NewDataDir();
            // Read before the host is built: the policy popup is clicked through only for a data
            // dir with no PlayerPrefs.txt.
            bool first = !File.Exists(Path.Combine(dataDir, "PlayerPrefs.txt"));
            PutExpansionFile(dataDir);
            GameHost game = new GameHost(dataDir);
            if (first) AcceptPolicy(game);
            game.Do("click LoginUI/singlePlayButton");
            game.Do("wait 2");
            return game;
        }

        // An attack on the left, then the seconds given (by default on the beat).
        public static string Tap(GameHost game, string seconds = "0.63")
        {
            game.Do("touch 100 300 down");
            game.Do("touch 100 300 up");
            // What the game printed during the wait, which Win searches for the result line.
            return game.Do("wait " + seconds);
        }

        // Attacks on the beat until the enemy falls.
        public static void Win(GameHost game)
        {
            // 300 taps of 0.63 s bound the fight at 189 seconds of game time.
            for (int i = 0; i < 300; i++)
            {
                if (Tap(game).Contains("GameScene: WinResult"))
                    return;
            }
            Assert.Fail("no win");
        }

        // A story stage of the first world won, its intro and outro skipped.
        public static void WinStage(GameHost game, string stage)
        {
            game.Do("click Canvas/Worldmap_Board/world1/stage" + stage);
            game.Do("wait 0.5");
            game.Do("click MainMenu_ScenarioUI/SkipButton");
            game.Do("wait 4");
            Win(game);
            game.Do("wait 2");
            game.Do("click MainMenu_ScenarioUI/SkipButton");
        }
    }
}
