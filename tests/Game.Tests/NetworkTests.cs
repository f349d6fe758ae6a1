/*
 * Logs in through the client against a ServerProcess and checks what the server keeps per account
 * across separate GameHost sessions. Login is the shared step: a fresh host with the policy
 * accepted, the credentials typed, login clicked, then three seconds of game time for the
 * connection. Each ServerProcess using block spans several logins, so whatever one session changes
 * must be seen by the next one from the server. The class sits in the GameServer xUnit collection,
 * which keeps it from running in parallel with other classes of that collection. Gold and stone
 * checks depend on the server drawing stones in a fixed order.
 */
using Xunit;

namespace Game.Tests
{
    [Collection("GameServer")]
    public class NetworkTests
    {
        const string Top = "Canvas/MainMenu_TopCategoryUI/";

        /// <summary>
        /// Public and static so other test classes can reuse it; the host is returned undisposed
        /// and the caller owns it through a using block.
        /// </summary>
        public static GameHost Login(string name, string password)
        {
            GameHost game = new GameHost();
            SinglePlay.AcceptPolicy(game);
            game.Do("type LoginUI/userNameInput " + name);
            game.Do("type LoginUI/passwordInput " + password);
            game.Do("click LoginUI/loginButton");
            // Three seconds of game time for the connection and the lobby to load before the
            // caller reads the screen.
            game.Do("wait 3");
            return game;
        }

        [Fact]
        public void WithoutAServerTheLoginFailsAndStaysOnTheLoginScreen()
        {
            // No ServerProcess is running here, so the connection attempt fails.
            using (GameHost game = Login("nobody", "pw"))
            {
                string screen = game.Show();
                Assert.Contains("LoginUI/statusLabel \"ConnectFailed\"", screen);
                Assert.DoesNotContain("MainMenu_TopCategoryUI", screen);
            }
        }

        [Fact]
        public void LoginMakesANewUserAndTheServerKeepsItsGame()
        {
            // The server lives across all three logins in this block, which is what lets the third
            // login see the first one's gold.
            using (new ServerProcess())
            {
                using (GameHost game = Login("alice", "secret"))
                {
                    // A new account starts with 2000 gold; one stone draw takes it to 1650, so a
                    // draw costs 2000 - 1650 = 350.
                    Assert.Contains(Top + "goldList/Text \"2000\"", game.Show());
                    game.Do("click " + Top + "stoneButton");
                    game.Do("click creat_stone_frame/createButton");
                    game.Do("wait 0.5");
                    Assert.Contains(Top + "goldList/Text \"1650\"", game.Show());
                }
                // A wrong password for an existing name is refused: the status falls back to
                // Disconnected and the lobby never opens.
                using (GameHost game = Login("alice", "wrong"))
                {
                    string screen = game.Show();
                    Assert.Contains("LoginUI/statusLabel \"Disconnected\"", screen);
                    Assert.DoesNotContain("MainMenu_TopCategoryUI", screen);
                }
                using (GameHost game = Login("alice", "secret"))
                {
                    game.Do("click " + Top + "stoneButton");
                    string screen = game.Show();
                    Assert.Contains(Top + "goldList/Text \"1650\"", screen);
                    Assert.Contains("Content/StoneListUIItem/stoneName", screen);
                    // No local userData.txt is written in this mode; the game state came back from
                    // the server.
                    Assert.False(System.IO.File.Exists(System.IO.Path.Combine(game.DataDir, "userData.txt")));
                }
            }
        }

        [Fact]
        public void LobbyJobsGoThroughTheServer()
        {
            using (new ServerProcess())
            {
                using (GameHost game = Login("bob", "pw"))
                {
                    // Picks a character and accepts it, so the next login's lobby text belongs to
                    // that character.
                    game.Do("click " + Top + "charButton");
                    game.Do("click CharListUIItem/nomal_button#2");
                    game.Do("click MainMenu_CharPhase_DetailUI/status/accept");
                    game.Do("wait 0.5");
                    game.Do("click MainMenu_CharPhase_DetailUI/closeButton");
                    game.Do("wait 0.5");

                    // Upgrades the gauntlet once, which the second login reads back as level 2.
                    game.Do("click " + Top + "gauntletButton");
                    game.Do("click Content/GauntletListUIItem/Image/equipButton/upgradeButton");
                    game.Do("click MainMenu_GauntletPhase_UpgradeUI/GauntletPhase_DetailUI/upgradeButton");
                    game.Do("wait 0.5");
                    game.Do("click MainMenu_GauntletPhase_UpSuccesUI/closeButton");

                    // the server's draws with seed 18: Stone of Combos, then Stone of Might
                    game.Do("click " + Top + "stoneButton");
                    // Two draws, each closing the result popup before the next one.
                    foreach (int draw in new[] { 1, 2 })
                    {
                        game.Do("click creat_stone_frame/createButton");
                        game.Do("wait 0.5");
                        game.Do("click MainMenu_StonePhase_GetUI/closeButton");
                        game.Do("wait 0.5");
                    }
                    // One drawn stone is equipped into the gauntlet's first slot, the other is
                    // sold, so the list ends empty.
                    game.Do("click Content/StoneListUIItem");
                    game.Do("click MainMenu_StonePhase_DetailUI/equipButton");
                    game.Do("wait 0.5");
                    game.Do("click MainMenu_EquipStonePhase_ListUI/Gauntlet_back/stone_slot1");
                    game.Do("click Popup_CommonUI/AcceptButton");
                    game.Do("wait 0.5");
                    game.Do("click Content/StoneListUIItem");
                    game.Do("click MainMenu_StonePhase_DetailUI/sellButton");
                    game.Do("click MainMenu_StonePhase_SellUI/sellButton");
                    game.Do("wait 0.5");
                    Assert.DoesNotContain("StoneListUIItem", game.Show());
                }
                // A fresh login reads everything back from the server: chosen character, gold,
                // gauntlet level and the one equipped stone of two slots.
                using (GameHost game = Login("bob", "pw"))
                {
                    string screen = game.Show();
                    Assert.Contains(Top + "lobby_script \"투기장에서 이름을 떨친 검투사. 싸울수록 강해진다.\"", screen);
                    Assert.Contains(Top + "goldList/Text \"850\"", screen);
                    game.Do("click " + Top + "gauntletButton");
                    screen = game.Show();
                    Assert.Contains("GauntletListUIItem/Image/level \"level 2\"", screen);
                    Assert.Contains("GauntletListUIItem/Image/stone_count \"1 / 2\"", screen);
                }
            }
        }

        [Fact]
        public void AStoryStageWonWhileLoggedInIsClearedOnTheServerAndItsStoneStacksOnTheOneHeld()
        {
            using (new ServerProcess())
            {
                using (GameHost game = Login("cid", "pw"))
                {
                    // The server's second draw is the stone of strength, the reward of stage 101.
                    game.Do("click " + Top + "stoneButton");
                    // Two draws, so that the second one brings the stage's reward stone into the
                    // inventory before the stage is played.
                    for (int i = 0; i < 2; i++)
                    {
                        game.Do("click creat_stone_frame/createButton");
                        game.Do("wait 0.5");
                        game.Do("click MainMenu_StonePhase_GetUI/closeButton");
                    }
                    // Closes the stone list and returns to the lobby before the story map is
                    // opened.
                    game.Do("click MainMenu_StonePhase_ListUI/closeButton");
                    game.Do("wait 0.5");
                    game.Do("click " + Top + "storyButton");
                    SinglePlay.WinStage(game, "101");
                    Assert.Contains("Gameover_Single_HudUI/WinNLose_text \"승리\"", game.Show());
                    // The wait lets the result screen finish before its lobby button is clicked.
                    game.Do("wait 6");
                    game.Do("click Gameover_Single_HudUI/Button_Lobby");
                    game.Do("wait 2");
                    game.Do("click " + Top + "stoneButton");
                    string stones = game.Show();
                    // The reward stone stacks on the drawn one instead of making a second entry,
                    // hence x2.
                    Assert.Contains("StoneListUIItem/stoneName#2 \"힘의 돌\"", stones);
                    Assert.Contains("StoneListUIItem/stackCount#2 \"x2\"", stones);
                }
                using (GameHost game = Login("cid", "pw"))
                {
                    game.Do("click " + Top + "storyButton");
                    string screen = game.Show();
                    Assert.Contains(Top + "goldList/Text \"1600\"", screen);
                    // Stage 102 is open on the map after a new login, so the clear of 101 was
                    // stored on the server.
                    Assert.Contains("Worldmap_Board/world1/stage102", screen);
                }
            }
        }
    }
}
