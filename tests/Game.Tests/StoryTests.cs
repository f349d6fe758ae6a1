/*
 * Checks the story flow of single play: the world map opened from the lobby's story toggle, the
 * scenario pages shown before a stage, and the start of the battle. Each test seeds lastClearMap
 * in a user save, drives the game through GameHost, and matches the lines printed while waiting
 * together with the screen dump, which PlayStage and Tap join into one string.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class StoryTests
    {
        const string Story = "Canvas/MainMenu_TopCategoryUI/storyButton";
        const string Board = "Canvas/Worldmap_Board/";
        const string Scenario = "Canvas/MainMenu_ScenarioUI/";

        /// <summary>
        /// A new data directory whose user save has 2000 gold, actor 1, the tutorial cleared and
        /// the given last cleared stage.
        /// </summary>
        static string SaveLastClearMap(int lastClearMap)
        {
            string dataDir = GameHost.NewDataDir();
            SinglePlay.SaveUser(dataDir, 2000, lastClearMap, 1, true);
            return dataDir;
        }

        // Picks a stage on the world map: what the game printed in the given time, then the screen.
        static string PlayStage(GameHost game, int stage, string seconds)
        {
            game.Do("click " + Story);
            // The world comes from integer division: stage 203 gives "world2/stage203", stage 1101
            // gives "world11/stage1101".
            game.Do("click " + Board + "world" + stage / 100 + "/stage" + stage);
            return game.Do("wait " + seconds) + game.Show();
        }

        // A tap on the text box, the same way.
        static string Tap(GameHost game, string seconds)
        {
            game.Do("click " + Scenario + "TextBox");
            return game.Do("wait " + seconds) + game.Show();
        }

        [Fact]
        public void WorldMapShowsTheStagesUpToTheOneAfterTheLastClearedAndBackClosesIt()
        {
            // With 103 cleared the map opens up to 201, the next stage, which crosses into world
            // 2, and hides 202.
            using (GameHost game = SinglePlay.Start(SaveLastClearMap(103)))
            {
                game.Do("click " + Story);
                string board = game.Show();
                Assert.Contains(Board + "world1/title \"1장 · 별이 떨어진 숲\"", board);
                Assert.Contains(Board + "world1/stage103 \"1-3\" [button]", board);
                Assert.Contains(Board + "world2/stage201 \"2-1\" [button]", board);
                Assert.DoesNotContain("stage202", board);

                game.Do("key Escape");
                game.Do("wait 0.5");
                string lobby = game.Show();
                Assert.DoesNotContain("Worldmap_Board", lobby);
                Assert.Contains(Story + " \"Story\" [toggle off]", lobby);
            }
        }

        [Fact]
        public void IntroPagesShowSpeakersAndTextTapByTapThenTheStageStarts()
        {
            using (GameHost game = SinglePlay.Start())
            {
                string page = PlayStage(game, 101, "0.3");
                Assert.DoesNotContain("stage102", page);
                Assert.Contains(Scenario + "Image_Left_Character [image] Dovermann_Default", page);
                Assert.DoesNotContain("Center_Character", page);
                Assert.DoesNotContain("Right_Character", page);
                Assert.Contains(Scenario + "TextBox/Text_Title \"도버만\"", page);
                // At 0.3 seconds only the start of the line has appeared; 0.1 seconds after a tap
                // the whole line is there, and the next tap turns to the dog's page.
                Assert.Contains(Scenario + "TextBox/Text_Message \"별이 떨어진\"", page);

                Assert.Contains("Text_Message \"별이 떨어진 밤 이전의 기억이 없다. 남은 것은 이 건틀릿뿐.\"", Tap(game, "0.1"));
                page = Tap(game, "1");
                Assert.Contains(Scenario + "Image_Right_Character [image] Dog_Default", page);
                Assert.Contains("Text_Title \"들개\"", page);
                Assert.Contains("Text_Message \"크르르릉...!\"", page);

                Assert.Contains(Scenario + "Image_Left_Character [image] Dovermann_Action1", Tap(game, "2"));
                page = Tap(game, "1");
                // After the last page the game scene starts on stage 101 against enemy 101 with
                // the scenario flag set, and no main-menu object is left.
                Assert.Contains("GameScene: stage 101, enemy 101, scenario True", page);
                Assert.DoesNotContain("MainMenu_", page);
            }
        }

        [Fact]
        public void TheIntroComesFromTheReplayOrEnglishTableAndAStageWithoutOneStartsAtOnce()
        {
            string dataDir = SaveLastClearMap(102);
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                // Stage 101 is already cleared on this save, so its intro is the replay line
                // rather than the first-play one.
                Assert.Contains("Text_Message \"또 만났군. 이번에도 길을 열어 주지.\"", PlayStage(game, 101, "2"));
                game.Do("click " + Scenario + "SkipButton");
                Assert.Contains("GameScene: stage 101, enemy 101, scenario True", game.Do("wait 1"));
            }
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                // Stage 102 has no intro on this save, so the battle starts within the one-second
                // wait.
                Assert.Contains("GameScene: stage 102, enemy 101, scenario True", PlayStage(game, 102, "1"));
            }
            // A tab-separated line added to PlayerPrefs.txt switches the language to English for
            // the next session on this directory.
            File.AppendAllText(Path.Combine(dataDir, "PlayerPrefs.txt"), "Language\tEnglish\n");
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                PlayStage(game, 103, "0.1");
                string page = Tap(game, "0.1");
                Assert.Contains(Scenario + "Image_Center_Character [image] Ravera_Default", page);
                Assert.Contains("Text_Title \"???\"", page);
                Assert.Contains("Text_Message \"A drifter wearing a gauntlet... interesting.\"", page);
            }
        }
    }
}
