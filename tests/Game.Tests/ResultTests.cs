/*
 * Plays single player stages to their end and checks the result screen, the saved files and where
 * each result button leads. EnterStage writes a save and one gauntlet, starts the game, opens the
 * story map and enters the stage. Wins come from SinglePlay.Win; losses and draws come from Elapse
 * running out the stage clock. Saved state is read from the data folder with SinglePlay.Load after
 * each result.
 */
using Xunit;

namespace Game.Tests
{
    public class ResultTests
    {
        const string Result = "Canvas/Gameover_Single_HudUI/";

        // A save at lastClearMap with the strongest gauntlet (Starfall, attack 100), into stage 102 (no intro, no outro).
        static GameHost EnterStage(string dataDir, int lastClearMap, int stage = 102, int actor = 1)
        {
            // Saves 2000 gold, the given last cleared map and the chosen actor.
            SinglePlay.SaveUser(dataDir, 2000, lastClearMap, actor, true);
            // One gauntlet, table 10, equipped on the same actor that the save selects.
            SinglePlay.Save(dataDir, "gauntletData.txt", "{\"Gauntlet\":[{\"uniqueID\":77,\"tableID\":10,\"equipCharacter\":" + actor + "}]}");
            GameHost game = SinglePlay.Start(dataDir);
            game.Do("click Canvas/MainMenu_TopCategoryUI/storyButton");
            // Integer division gives the world number: 102 / 100 = 1 gives world1, 1101 / 100 = 11
            // gives world11.
            game.Do("click Canvas/Worldmap_Board/world" + stage / 100 + "/stage" + stage);
            // The wait lets the stage load before the test acts in it.
            game.Do("wait 4");
            return game;
        }

        [Fact]
        public void AFirstClearShowsTheWinWithTheGradedRewardSavesTheGoldTheNextStageAndTheStoneThenLobbyOpensTheStoryMap()
        {
            string dataDir = GameHost.NewDataDir();
            using (GameHost game = EnterStage(dataDir, 101))
            {
                SinglePlay.Win(game);
                game.Do("wait 8");
                string screen = game.Show();
                Assert.Contains(Result + "WinNLose_text \"승리\"", screen);
                Assert.Contains(Result + "Stage_Gold \"400\"", screen);
                Assert.Contains(Result + "window/grade/", screen);
                string user = SinglePlay.Load(dataDir, "userData.txt");
                Assert.Contains("\"lastClearMap\":102", user);
                // Cuts the number out of the rendered line: for Result_Gold/Text "450" it takes
                // the text between that quote and the next, 450.
                int reward = int.Parse(screen.Split(Result + "Result_Gold/Text \"")[1].Split('"')[0]);
                // The reward is never less than the stage's listed gold of 400.
                Assert.True(reward >= 400, screen);
                // The saved gold is the starting 2000 plus exactly the reward shown.
                Assert.Contains("\"gold\":" + (2000 + reward), user);
                Assert.Contains(Result + "goldList/goldList/Text \"" + (2000 + reward) + "\"", screen);
                // A first clear also saves the stage's stone, table 107.
                Assert.Contains("\"tableID\":107", SinglePlay.Load(dataDir, "stoneData.txt"));

                game.Do("click " + Result + "Button_Lobby");
                game.Do("wait 2");
                screen = game.Show();
                // Lobby opens the story map with stage 103 now reachable and world 2 still closed.
                Assert.Contains("Worldmap_Board/world1/stage103", screen);
                Assert.DoesNotContain("Worldmap_Board/world2", screen);
            }
        }

        [Fact]
        public void ARepeatedClearGivesOnlyTheGoldAndGauntletOpensTheGauntletList()
        {
            string dataDir = GameHost.NewDataDir();
            // lastClearMap is already 102, so winning 102 again moves nothing.
            using (GameHost game = EnterStage(dataDir, 102))
            {
                SinglePlay.Win(game);
                game.Do("wait 5");
                string user = SinglePlay.Load(dataDir, "userData.txt");
                Assert.Contains("\"lastClearMap\":102", user);
                // The gold changed, but no stone was added this time.
                Assert.DoesNotContain("\"gold\":2000,", user);
                Assert.DoesNotContain("\"tableID\":107", SinglePlay.Load(dataDir, "stoneData.txt"));

                game.Do("click " + Result + "Button_Gauntlet");
                game.Do("wait 2");
                Assert.Contains("Canvas/MainMenu_GauntletPhase_ListUI/", game.Show());
            }
        }

        [Fact]
        public void ALossByTimeShowsDefeatGivesAndMovesNothingAndContinuePlaysTheStageAgain()
        {
            string dataDir = GameHost.NewDataDir();
            using (GameHost game = EnterStage(dataDir, 101))
            {
                // Elapse(100) runs the game past the stage's time limit and returns what it
                // printed.
                Assert.Contains("GameScene: LoseResult", game.Elapse(100));
                game.Do("wait 5");
                string screen = game.Show();
                Assert.Contains(Result + "WinNLose_text \"패배\"", screen);
                Assert.Contains(Result + "Result_Gold/Text \"0\"", screen);
                Assert.Contains(Result + "goldList/goldList/Text \"2000\"", screen);
                // A loss leaves the saved progress at 101.
                Assert.Contains("\"lastClearMap\":101", SinglePlay.Load(dataDir, "userData.txt"));

                game.Do("click " + Result + "Button_Continue");
                // Continue loads stage 102 again.
                Assert.Contains("GameScene: stage 102", game.Do("wait 1"));
            }
        }

        [Fact]
        public void ADrawByTimeShowsDefeatLikeALoss()
        {
            // Igrh with that gauntlet (defence 70 + 50) takes nothing from the wild dog's hits: both keep all their hp to the time limit
            using (GameHost game = EnterStage(GameHost.NewDataDir(), 101, 102, 4))
            {
                Assert.Contains("GameScene: DrawResult", game.Elapse(100));
                game.Do("wait 5");
                Assert.Contains(Result + "WinNLose_text \"패배\"", game.Show());
            }
        }

        [Fact]
        public void PauseStopsTheClockItsSoundToggleMutesAndQuitGoesBackToTheLobbyWithoutAResult()
        {
            using (GameHost game = EnterStage(GameHost.NewDataDir(), 101))
            {
                game.Do("click PauseUI/pauseButton");
                string paused = game.Show();
                game.Do("wait 5");
                // The screen taken right after pausing and the one taken 5 seconds later both show
                // 98, so the clock is stopped.
                Assert.Contains("PauseUI/background/remainTime \"98\"", paused);
                Assert.Contains("PauseUI/background/remainTime \"98\"", game.Show());
                Assert.Contains("PauseUI/background/SoundButton_1 \"배경음\" [toggle on]", paused);
                game.Do("click PauseUI/background/SoundButton_1");
                Assert.Contains("[toggle off]", game.Show());
                game.Do("click PauseUI/background/OKButton");
                Assert.DoesNotContain("PauseUI/background", game.Show());

                // The output of all three commands is joined, so the DrawResult printed on leaving
                // is caught whichever command printed it.
                string log = game.Do("click PauseUI/pauseButton") + game.Do("click PauseUI/background/OutButton") + game.Do("wait 2");
                Assert.Contains("GameScene: DrawResult", log);
                string lobby = game.Show();
                Assert.Contains("Canvas/MainMenu_TopCategoryUI/", lobby);
                Assert.DoesNotContain("Gameover_Single_HudUI", lobby);
            }
        }

        [Fact]
        public void AfterAFirstClearTheStageOutroPlaysThenTheResult()
        {
            // A save at 100 entering 101 is a first visit, so an intro plays first and is skipped.
            using (GameHost game = EnterStage(GameHost.NewDataDir(), 100, 101))
            {
                game.Do("click MainMenu_ScenarioUI/SkipButton");
                game.Do("wait 4");
                SinglePlay.Win(game);
                game.Do("wait 2");
                string screen = game.Show();
                // After the win the outro plays before any result screen.
                Assert.Contains("MainMenu_ScenarioUI/TextBox/Text_Message \"도망쳤군", screen);
                Assert.DoesNotContain("Gameover_Single_HudUI", screen);
                game.Do("click MainMenu_ScenarioUI/SkipButton");
                Assert.Contains(Result + "WinNLose_text \"승리\"", game.Show());
            }
        }

        [Fact]
        public void TheLastStagesOutroEndsInTheEndingSlideshowWhoseLastPageOpensTheResult()
        {
            string dataDir = GameHost.NewDataDir();
            // Stage 1101 after a save at 503: its outro leads into the ending slideshow.
            using (GameHost game = EnterStage(dataDir, 503, 1101))
            {
                SinglePlay.Win(game);
                game.Do("wait 2");
                game.Do("click MainMenu_ScenarioUI/SkipButton");
                string screen = game.Show();
                Assert.Contains("EndingScript/page_1 \"STARFALL 제작진\"", screen);
                Assert.DoesNotContain(Result, screen);
                // 11 seconds is enough for the slideshow to reach its last page and open the
                // result.
                game.Do("wait 11");
                screen = game.Show();
                Assert.DoesNotContain("EndingScript/", screen);
                Assert.Contains(Result + "WinNLose_text \"승리\"", screen);
                Assert.Contains("\"lastClearMap\":1101", SinglePlay.Load(dataDir, "userData.txt"));
            }
        }
    }
}
