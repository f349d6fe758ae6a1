/*
 * Drives the game end to end through a GameHost, which takes text commands (type, click, key,
 * wait) through Do and renders the current UI tree as text through Show. Every check is therefore
 * a substring match against that rendering or against what a command printed. Two tests keep the
 * first host's DataDir and open a second GameHost on it once the first using block has ended, to
 * see what survives a restart. SinglePlay.AcceptPolicy is called first wherever a test needs the
 * login screen without the policy popup over it.
 */
using Xunit;

namespace Game.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// Path prefix of the login panel in the rendered tree; joined with a control name it
        /// becomes the target of a type or click command.
        /// </summary>
        const string Login = "Canvas/LoginUI/";
        /// <summary>
        /// Path prefix of the policy popup, which a fresh data folder shows at start.
        /// </summary>
        const string Policy = "Canvas/Policy_Popup/";

        [Fact]
        public void LoginFormKeepsTheLastUserNameButNotItsPasswordAndEnablesLoginWithAName()
        {
            // Declared outside the first using block so the second host can reopen the same folder
            // after the first one is disposed.
            string dataDir;
            using (GameHost game = new GameHost())
            {
                dataDir = game.DataDir;
                SinglePlay.AcceptPolicy(game);
                string screen = game.Show();
                Assert.Contains("LoginUI/statusLabel \"Disconnected\"", screen);
                Assert.Contains("LoginUI/serverDropdown [dropdown \"Local (tcp 127.0.0.1:7000)\"]", screen);
                // With no user name typed yet, the login button carries the not interactable
                // marker.
                Assert.Contains("LoginUI/loginButton \"Login\" [button] [not interactable]", screen);

                game.Do("type " + Login + "userNameInput alice");
                // The trailing newline pins the end of the line, so this matches only when no not
                // interactable marker follows the button.
                Assert.Contains("LoginUI/loginButton \"Login\" [button]\n", game.Show());
                game.Do("type " + Login + "passwordInput secret");
                // Clearing the name disables the button again even though a password is still
                // filled in.
                game.Do("type " + Login + "userNameInput ");
                Assert.Contains("LoginUI/loginButton \"Login\" [button] [not interactable]", game.Show());

                game.Do("type " + Login + "userNameInput alice");
                // The name is typed again before the click, so the name stored for the next
                // session is this one.
                game.Do("click " + Login + "loginButton");
            }
            using (GameHost game = new GameHost(dataDir))
            {
                string screen = game.Show();
                Assert.Contains("LoginUI/userNameInput [input \"alice\"]", screen);
                Assert.Contains("LoginUI/passwordInput [input \"\"]", screen);
                // The prefs file is read straight from disk, so the password is checked as absent
                // from storage and not just from the screen.
                Assert.DoesNotContain("secret", System.IO.File.ReadAllText(System.IO.Path.Combine(dataDir, "PlayerPrefs.txt")));
                Assert.Contains("LoginUI/loginButton \"Login\" [button]\n", screen);
                // The policy accepted in the first session is not asked again after the restart.
                Assert.DoesNotContain("Policy_Popup", screen);
            }
        }

        [Fact]
        public void PolicyPopupClosesOnlyWithBothTogglesAndIsNotAskedAgain()
        {
            string dataDir;
            using (GameHost game = new GameHost())
            {
                dataDir = game.DataDir;
                Assert.Contains(Policy + "button_Terms \"Terms of Service\" [toggle off]", game.Show());

                // A click on a policy toggle prints an OpenURL line for its page and also flips
                // the toggle, as the later steps rely on.
                string opened = game.Do("click " + Policy + "button_Terms");
                Assert.Contains("OpenURL: https://cs.publisher.example/policy/terms", opened);
                // With only the terms toggle on, Ok leaves the popup open; the wait covers any
                // closing animation before the check.
                game.Do("click " + Policy + "button_Ok");
                game.Do("wait 0.5");
                Assert.Contains(Policy + "button_Privacy \"Privacy Policy\" [toggle off]", game.Show());
                Assert.DoesNotContain("button_Add", game.Show());

                game.Do("click " + Policy + "button_Privacy");
                // This second click turns terms off again, so with only privacy on Ok still does
                // nothing.
                game.Do("click " + Policy + "button_Terms");
                game.Do("click " + Policy + "button_Ok");
                game.Do("wait 0.5");
                Assert.Contains("button_Terms", game.Show());

                game.Do("click " + Policy + "button_Terms");
                // Only when both toggles are on does button_Add appear under button_Ok.
                Assert.Contains("button_Ok/button_Add", game.Show());
                game.Do("click " + Policy + "button_Ok");
                game.Do("wait 0.5");
                Assert.DoesNotContain("Policy_Popup", game.Show());
            }
            using (GameHost game = new GameHost(dataDir))
            {
                // The acceptance is kept in the data folder, so the restarted game shows no popup.
                Assert.DoesNotContain("Policy_Popup", game.Show());
            }
        }

        [Fact]
        public void ClausePopupPagesThroughThreePages()
        {
            using (GameHost game = new GameHost())
            {
                SinglePlay.AcceptPolicy(game);
                game.Do("click " + Login + "clauseButton");
                string screen = game.Show();
                Assert.Contains("Clause_PopupUI/text_Page \"1/3\"", screen);
                Assert.Contains("제1조 (목적)\\n이 약관은", screen);

                // Prev on the first page stays on 1/3 instead of wrapping round.
                game.Do("click Clause_PopupUI/button_prev");
                Assert.Contains("text_Page \"1/3\"", game.Show());
                game.Do("click Clause_PopupUI/button_next");
                game.Do("click Clause_PopupUI/button_next");
                // Three nexts from page 1 stop at 3/3, so the last page does not wrap either.
                game.Do("click Clause_PopupUI/button_next");
                screen = game.Show();
                Assert.Contains("text_Page \"3/3\"", screen);
                Assert.Contains("제3조 (개인정보)", screen);
                game.Do("click Clause_PopupUI/button_prev");
                Assert.Contains("text_Page \"2/3\"", game.Show());

                // This button closes the clause popup; the wait lets it finish closing.
                game.Do("click Clause_PopupUI/button_Clause");
                game.Do("wait 0.5");
                Assert.DoesNotContain("Clause_PopupUI", game.Show());
            }
        }

        [Fact]
        public void BackKeyOpensTheExitDialog()
        {
            using (GameHost game = new GameHost())
            {
                // Before the policy is accepted, Escape opens no exit dialog.
                game.Do("key Escape");
                Assert.DoesNotContain("MainMenu_ExitGame", game.Show());
                SinglePlay.AcceptPolicy(game);

                game.Do("key Escape");
                string screen = game.Show();
                Assert.Contains("MainMenu_ExitGame/text_Message \"게임을 종료하시겠습니까?\"", screen);
                game.Do("click MainMenu_ExitGame/button_Cancel");
                // The wait gives the dialog time to close before it is checked gone.
                game.Do("wait 1");
                Assert.DoesNotContain("MainMenu_ExitGame", game.Show());

                game.Do("key Escape");
                game.Do("wait 1");
                // Do returns what the game printed for that command, so the quit request is read
                // from its output.
                string quit = game.Do("click MainMenu_ExitGame/button_Exit");
                Assert.Contains("Application.Quit", quit);
                Assert.True(game.HasExited);
            }
        }
    }
}
