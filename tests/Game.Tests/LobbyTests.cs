/*
 * Covers the way into the lobby and the lobby's own menus: login with the expansion file download,
 * loading a saved game, opening and closing phase windows with the top buttons and the Escape key,
 * and choosing a character. Tests either start a bare host to see the login screens or use
 * SinglePlay.Start on a prepared folder. They then read back userData.txt to see what the game
 * saved.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class LobbyTests
    {
        const string Top = "Canvas/MainMenu_TopCategoryUI/";

        [Fact]
        public void SinglePlayFetchesTheExpansionFileThenOpensTheLobbyWithANewGame()
        {
            // A bare host on an empty folder shows the login flow that SinglePlay.Start goes past.
            using (GameHost game = new GameHost())
            {
                SinglePlay.AcceptPolicy(game);
                game.Do("click LoginUI/singlePlayButton");
                // Without the expansion file, single play offers a download first.
                Assert.Contains("OBBDownloadUI/button_Download \"Download\"", game.Show());

                game.Do("click OBBDownloadUI/button_Download");
                // The download writes the file into the data folder, and the next click on single
                // play goes on to load.
                Assert.True(File.Exists(Path.Combine(game.DataDir, SinglePlay.Obb)));
                game.Do("click LoginUI/singlePlayButton");
                game.Do("wait 0.7");
                // At 0.7 seconds the loading bar is shown empty. A second later, the lobby of a
                // new game with 2000 gold has replaced the login screen.
                Assert.Contains("LoginUI/progress/value [image fill 0.00]", game.Show());

                game.Do("wait 1");
                string lobby = game.Show();
                Assert.Contains(Top + "goldList/Text \"2000\"", lobby);
                Assert.DoesNotContain("LoginUI", lobby);
            }
        }

        [Fact]
        public void SinglePlayLoadsTheSavedGame()
        {
            string dataDir = GameHost.NewDataDir();
            // Gold of 5555 on screen shows the save was read at start.
            SinglePlay.SaveUser(dataDir, 5555, 101, 1, true, "kim");
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                Assert.Contains(Top + "goldList/Text \"5555\"", game.Show());
            }
        }

        [Fact]
        public void PhaseButtonsOpenTheirUIAndTheBackKeyClosesTheLastOne()
        {
            using (GameHost game = SinglePlay.Start())
            {
                game.Do("click " + Top + "charButton");
                Assert.Contains("MainMenu_CharPhase_ListUI/closeButton", game.Show());
                game.Do("click " + Top + "gauntletButton");
                string screen = game.Show();
                // Opening one phase list closes the other.
                Assert.Contains("MainMenu_GauntletPhase_ListUI", screen);
                Assert.DoesNotContain("MainMenu_CharPhase_ListUI", screen);

                game.Do("click " + Top + "charButton");
                game.Do("click CharListUIItem/nomal_button");
                game.Do("wait 0.5");
                // Escape closes the last opened window, the detail, and leaves the character
                // toggle on. The next Escape closes the list and turns the toggle off. With
                // nothing left open, a third Escape brings up the exit prompt.
                game.Do("key Escape");
                game.Do("wait 0.5");
                screen = game.Show();
                Assert.DoesNotContain("MainMenu_CharPhase_DetailUI", screen);
                Assert.Contains(Top + "charButton \"Characters\" [toggle on]", screen);

                game.Do("key Escape");
                game.Do("wait 0.5");
                screen = game.Show();
                Assert.DoesNotContain("MainMenu_CharPhase_ListUI", screen);
                Assert.Contains(Top + "charButton \"Characters\" [toggle off]", screen);

                game.Do("key Escape");
                Assert.Contains("MainMenu_ExitGame/text_Message", game.Show());
            }
        }

        [Fact]
        public void TheBackKeyClosesTheDetailStillOpenAfterTheCharacterButtonClosedTheList()
        {
            using (GameHost game = SinglePlay.Start())
            {
                game.Do("click " + Top + "charButton");
                game.Do("click CharListUIItem/nomal_button");
                game.Do("wait 0.5");
                // The button closes the list but leaves the detail open.
                game.Do("click " + Top + "charButton");
                game.Do("wait 0.5");
                Assert.Contains("MainMenu_CharPhase_DetailUI/profile/name", game.Show());

                // Escape closes that detail and stops there, without bringing up the exit prompt.
                game.Do("key Escape");
                game.Do("wait 0.5");
                string screen = game.Show();
                Assert.DoesNotContain("MainMenu_CharPhase_DetailUI", screen);
                Assert.DoesNotContain("MainMenu_ExitGame", screen);
            }
        }

        [Fact]
        public void CharacterListDetailsAndSelection()
        {
            string dataDir = GameHost.NewDataDir();
            // Only character 2 is in the saved character data.
            SinglePlay.Save(dataDir, "charData.txt", "{\"Char\":[{\"tableID\":2}]}");
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                game.Do("click " + Top + "charButton");
                string list = game.Show();
                Assert.Contains("CharListUIItem/selected_button/buttonText \"도버만\"", list);
                // The current character sits in selected_button and the others show locks. The two
                // locked rows tried below give different cautions.
                Assert.Contains("CharListUIItem/lock [image]", list);
                Assert.DoesNotContain("CharListUIItem/nomal_button#2/buttonText", list);

                game.Do("click CharListUIItem/nomal_button#3");
                game.Do("wait 0.5");
                string detail = game.Show();
                Assert.Contains("MainMenu_CharPhase_DetailUI/profile/name \"피&위\"", detail);
                game.Do("click MainMenu_CharPhase_DetailUI/status/accept");
                Assert.Contains("Popup_CommonUI/caution \"스토리를 진행하면 열리는 캐릭터입니다.\"", game.Show());
                game.Do("click Popup_CommonUI/AcceptButton");
                game.Do("click MainMenu_CharPhase_DetailUI/closeButton");
                game.Do("wait 0.5");
                game.Do("click CharListUIItem/nomal_button#4");
                game.Do("click MainMenu_CharPhase_DetailUI/status/accept");
                Assert.Contains("Popup_CommonUI/caution \"아직 선택할 수 없는 캐릭터입니다.\"", game.Show());
                game.Do("click Popup_CommonUI/AcceptButton");
                game.Do("click MainMenu_CharPhase_DetailUI/closeButton");
                game.Do("wait 0.5");

                game.Do("click CharListUIItem/nomal_button#2");
                game.Do("wait 0.5");
                detail = game.Show();
                Assert.Contains("MainMenu_CharPhase_DetailUI/profile/name \"잔티노\"", detail);
                // The newline makes sure the label ends there: a plain Select button with no
                // further state.
                Assert.Contains("MainMenu_CharPhase_DetailUI/status/accept \"Select\" [button]\n", detail);
                game.Do("click MainMenu_CharPhase_DetailUI/status/accept");
                // The choice is saved at once, and the lobby text changes with it.
                Assert.Contains("\"actorTableID\":2", SinglePlay.Load(dataDir, "userData.txt"));
                Assert.Contains(Top + "lobby_script \"투기장에서 이름을 떨친 검투사. 싸울수록 강해진다.\"", game.Show());
            }
            // A new host on the same folder keeps the choice.
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                game.Do("click " + Top + "charButton");
                Assert.Contains("CharListUIItem/selected_button/buttonText \"잔티노\"", game.Show());
            }
        }
    }
}
