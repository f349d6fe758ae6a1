/*
 * Checks the options panel reached from the lobby: graphics level, sound toggles, language, staff
 * roll, story reset, support links and the achievements button. StartInOptions starts a single
 * player game through SinglePlay.Start and opens the panel; tests that check persistence make one
 * folder with GameHost.NewDataDir and start twice on it. What was kept is read back either from
 * the restarted game's screen or directly from the saved files through SinglePlay.Load. Seeded
 * files are written before the host starts so the game reads them at launch.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class OptionTests
    {
        const string Top = "Canvas/MainMenu_TopCategoryUI/";
        const string Option = "Canvas/MainMenu_Option/Option_UI/";

        /// <summary>
        /// The folder is handed on to SinglePlay.Start; tests that need no restart call it without
        /// one.
        /// </summary>
        static GameHost StartInOptions(string dataDir = null)
        {
            GameHost game = SinglePlay.Start(dataDir);
            game.Do("click " + Top + "optionButton");
            // The wait lets the options panel finish opening before the caller clicks in it.
            game.Do("wait 0.5");
            return game;
        }

        [Fact]
        public void GraphicsLevelIsAppliedSavedAndShownInTheOptions()
        {
            string dataDir = GameHost.NewDataDir();
            using (GameHost game = StartInOptions(dataDir))
            {
                string screen = game.Show();
                // Defaults on a fresh folder: highest graphics, both sounds on, Korean selected.
                Assert.Contains(Option + "Graphics/GraphicButton_1 \"높음\" [toggle on]", screen);
                Assert.Contains(Option + "Sound/SoundButton_1 \"배경음\" [toggle on]", screen);
                Assert.Contains(Option + "Sound/SoundButton_2 \"효과음\" [toggle on]", screen);
                Assert.Contains(Option + "Language/KoreanButton \"한국어\" [toggle on]", screen);
                Assert.Contains(Option + "Language/EnglishButton \"English\" [toggle off]", screen);

                // The lowest graphics button applies quality level 0, and that is the last line
                // the click prints.
                Assert.EndsWith("QualitySettings level 0\n", game.Do("click " + Option + "Graphics/GraphicButton_3"));
                // Ok closes the panel; the wait covers its closing before the check.
                game.Do("click Canvas/MainMenu_Option/OkButton");
                game.Do("wait 0.5");
                Assert.DoesNotContain("MainMenu_Option", game.Show());
            }
            using (GameHost game = StartInOptions(dataDir))
            {
                // Output holds what the game printed while starting, so level 0 is applied again
                // from the saved setting before any click.
                Assert.Contains("QualitySettings level 0", game.Output);
                string screen = game.Show();
                Assert.Contains(Option + "Graphics/GraphicButton_1 \"높음\" [toggle off]", screen);
                Assert.Contains(Option + "Graphics/GraphicButton_3 \"낮음\" [toggle on]", screen);
            }
        }

        [Fact]
        public void SoundTogglesMuteAndUnmuteAndStayAfterARestart()
        {
            string dataDir = GameHost.NewDataDir();
            using (GameHost game = StartInOptions(dataDir))
            {
                // Button 1 drives the BGM source and button 2 the effect source.
                game.Do("click " + Option + "Sound/SoundButton_1");
                game.Do("click " + Option + "Sound/SoundButton_2");
                string screen = game.Show();
                Assert.Contains("SoundManager/BGM [audio muted]", screen);
                Assert.Contains("SoundManager/Effect [audio muted]", screen);

                // A second click on the effect toggle unmutes it again.
                game.Do("click " + Option + "Sound/SoundButton_2");
                Assert.Contains("SoundManager/Effect [audio]", game.Show());
            }
            using (GameHost game = StartInOptions(dataDir))
            {
                string screen = game.Show();
                // After the restart each toggle and each audio source is back in the state it was
                // left in.
                Assert.Contains(Option + "Sound/SoundButton_1 \"배경음\" [toggle off]", screen);
                Assert.Contains(Option + "Sound/SoundButton_2 \"효과음\" [toggle on]", screen);
                Assert.Contains("SoundManager/BGM [audio muted]", screen);
                Assert.Contains("SoundManager/Effect [audio]", screen);
            }
        }

        [Fact]
        public void ChoosingTheOtherLanguageAsksToRestartAndTheNextStartUsesIt()
        {
            string dataDir = GameHost.NewDataDir();
            using (GameHost game = StartInOptions(dataDir))
            {
                // Choosing English does not switch at once; it asks first, still in Korean.
                game.Do("click " + Option + "Language/EnglishButton");
                Assert.Contains("MainMenu_Language/text_Message \"언어를 바꾸려면 게임을 다시 시작해야 합니다. 지금 종료하시겠습니까?\"", game.Show());
                // Ok quits the game straight away, and the host reports it has exited.
                Assert.Contains("Application.Quit", game.Do("click MainMenu_Language/button_Ok"));
                Assert.True(game.HasExited);
            }
            using (GameHost game = StartInOptions(dataDir))
            {
                // The second start runs in English, shown by the lobby text.
                Assert.Contains(Top + "lobby_script \"A brawler who lost his memory. He makes his way with a single gauntlet.\"", game.Show());
                // Going back to Korean opens the same dialog, now labelled in English.
                game.Do("click " + Option + "Language/KoreanButton");
                string screen = game.Show();
                // The language toggle does not move until the restart is accepted.
                Assert.Contains(Option + "Language/EnglishButton \"English\" [toggle off]", screen);
                Assert.Contains("MainMenu_Language/button_Cancel/Text \"Cancel\"", screen);

                // Cancel closes the dialog and keeps the language, so the panel still reads in
                // English.
                game.Do("click MainMenu_Language/button_Cancel");
                game.Do("wait 0.5");
                screen = game.Show();
                Assert.DoesNotContain("MainMenu_Language", screen);
                Assert.Contains(Option + "Staff \"Staff\"", screen);
            }
        }

        [Fact]
        public void StaffRollPagesOnByItselfAndClosesOnCloseOrAtTheEnd()
        {
            using (GameHost game = StartInOptions())
            {
                // While the staff roll plays, the effect audio source is gone from the tree.
                game.Do("click " + Option + "Staff");
                string screen = game.Show();
                Assert.Contains("EndingScript/page_1 \"STARFALL 제작진\"", screen);
                Assert.DoesNotContain("SoundManager/Effect", screen);

                // Pages turn by themselves: after 3 seconds page 2 has replaced page 1.
                game.Do("wait 3");
                screen = game.Show();
                Assert.Contains("EndingScript/page_2", screen);
                Assert.DoesNotContain("EndingScript/page_1", screen);

                game.Do("click EndingScript/closeButton");
                game.Do("wait 0.5");
                screen = game.Show();
                Assert.DoesNotContain("EndingScript", screen);
                // Closing the roll brings back the lobby BGM and the effect source.
                Assert.Contains("SoundManager/BGM [audio my_little_angry_finger playing]", screen);
                Assert.Contains("SoundManager/Effect [audio]", screen);

                // Reopening starts again from page 1.
                game.Do("click " + Option + "Staff");
                game.Do("wait 0.5");
                screen = game.Show();
                Assert.Contains("EndingScript/page_1", screen);
                Assert.DoesNotContain("EndingScript/page_2", screen);
                // After 0.5 + 6 seconds the roll is on its last page; 3 more seconds end it.
                game.Do("wait 6");
                Assert.Contains("EndingScript/page_3 \"플레이해 주셔서 감사합니다\"", game.Show());

                game.Do("wait 3");
                screen = game.Show();
                Assert.DoesNotContain("EndingScript", screen);
                // Ending by itself leaves a different BGM track playing than closing it did.
                Assert.Contains("SoundManager/BGM [audio scene_BGM_forest playing]", screen);
                Assert.Contains("SoundManager/Effect [audio]", screen);
            }
        }

        [Fact]
        public void ResetProgressAsksFirstThenSetsTheStoryBackAndSavesIt()
        {
            string dataDir = GameHost.NewDataDir();
            // Seeds a save whose gold is 700 and whose last cleared map is 104, as the later
            // checks read back.
            SinglePlay.SaveUser(dataDir, 700, 104, 1, true, "kim");
            using (GameHost game = StartInOptions(dataDir))
            {
                game.Do("click " + Option + "InitButton");
                Assert.Contains("Popup_CommonUI/caution \"스토리 진행 상황을 초기화하시겠습니까?\"", game.Show());
                // Declining leaves the saved progress as it was.
                game.Do("click Popup_CommonUI/DisAcceptButton");
                game.Do("wait 0.5");
                Assert.Contains("\"lastClearMap\":104", SinglePlay.Load(dataDir, "userData.txt"));

                game.Do("click " + Option + "InitButton");
                // Accepting closes the panel and saves lastClearMap back to 100 and tutorialClear
                // as false, while the gold stays 700.
                game.Do("click Popup_CommonUI/AcceptButton");
                game.Do("wait 0.5");
                Assert.DoesNotContain("MainMenu_Option", game.Show());
                string saved = SinglePlay.Load(dataDir, "userData.txt");
                Assert.Contains("\"gold\":700,\"lastClearMap\":100,", saved);
                Assert.Contains("\"tutorialClear\":false", saved);
            }
        }

        [Fact]
        public void MailTermsAndPrivacyOpenTheirAddresses()
        {
            using (GameHost game = StartInOptions())
            {
                // The mail link carries a percent-encoded subject and a body that holds the device
                // model and OS.
                string mail = game.Do("click " + Option + "Support/Mailto");
                Assert.StartsWith("OpenURL: mailto:support@publisher.example?subject=%5BSTARFALL%5D%20%EB%AC%B8%EC%9D%98&body=", mail);
                Assert.Contains("Device%20Model%20%3A%20Stand-in%20device%20%20%2F%20%20Device%20OS%20%3A%20Android%20OS", mail);
                Assert.Equal("OpenURL: https://cs.publisher.example/policy/terms?companyCd=PUBLISHER&gameCd=STARFALL\n",
                    game.Do("click " + Option + "Support/ClauseButton"));
                Assert.Equal("OpenURL: https://cs.publisher.example/policy/privacy?companyCd=PUBLISHER&gameCd=STARFALL\n",
                    game.Do("click " + Option + "Support/PrivacyButton"));
            }
        }

        [Fact]
        public void AchievementsButtonListsThoseUnlockedSoFar()
        {
            // unlocked earlier on this account (drawing a rank-3 stone unlocks one in play, see StoneTests)
            string dataDir = GameHost.NewDataDir();
            // The achievements file is written before start, one name per line.
            File.WriteAllLines(Path.Combine(dataDir, "achievements.txt"), new[] { "achievement_win_wolf", "achievement_get_stone" });
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                // The button prints the unlocked names in the order the file lists them.
                Assert.Equal("Achievements unlocked: achievement_win_wolf, achievement_get_stone\n", game.Do("click " + Top + "achievementButton"));
            }
        }
    }
}
