using System.IO;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests
    {
        const string Guide = "Canvas/TutorialGuide/";
        const string Skill = "Canvas/SkillMainHudUI/ignight_gage/";

        // A new game (no save): the first stage from the world map, its intro skipped, the battle's intros played.
        static GameHost EnterFirstBattle(string dataDir = null)
        {
            // With no save the tutorial is not cleared, so the guide appears.
            GameHost game = SinglePlay.Start(dataDir);
            game.Do("click Canvas/MainMenu_TopCategoryUI/storyButton");
            game.Do("click Canvas/Worldmap_Board/world1/stage101");
            game.Do("wait 0.5");
            game.Do("click Canvas/MainMenu_ScenarioUI/SkipButton");
            game.Do("wait 3");
            return game;
        }

        // The four guide pages with Next; the first step begins a second later.
        static string StartSteps(GameHost game)
        {
            // Four Next clicks pass the four pages; 1.1 s covers the one-second start of the first
            // step.
            for (int i = 0; i < 4; i++) game.Do("click " + Guide + "buttonNext");
            game.Do("wait 1.1");
            return game.Show();
        }

        static string Attack(GameHost game, string x)
        {
            game.Do("touch " + x + " 300 down");
            game.Do("touch " + x + " 300 up");
            game.Do("wait 1.5");
            return game.Show();
        }

        static void Skip(GameHost game)
        {
            // The skip button shows only ten seconds into a step, so this waits for it.
            game.Until(Guide + "buttonSkip [button]");
            game.Do("click " + Guide + "buttonSkip");
        }

        [Fact]
        public void ANewGamesFirstBattleShowsTheGuidePagesThenCountsTheStepsMission()
        {
            using (GameHost game = EnterFirstBattle())
            {
                string screen = game.Show();
                Assert.Contains(Guide + "guide1 \"전투는 공격과 방어를 번갈아 합니다. 먼저 공격하는 법을 배워 봅시다.\"", screen);
                Assert.Contains(Guide + "buttonNext/Text \"다음\"", screen);

                screen = StartSteps(game);
                Assert.DoesNotContain("guide4", screen);
                Assert.Contains(Guide + "stap/title \"오른쪽 공격\"", screen);
                Assert.Contains(Guide + "stap/mission \"오른쪽 공격 0/3\"", screen);

                // Input waits for the blind to be tapped; a left attack does not count for the right-attack mission.
                game.Do("click " + Guide + "blind_right");
                // x 100 is the screen's left, x 1100 its right; three right attacks finish the
                // mission.
                Assert.Contains("mission \"오른쪽 공격 0/3\"", Attack(game, "100"));
                Assert.Contains("mission \"오른쪽 공격 1/3\"", Attack(game, "1100"));
                Attack(game, "1100");
                screen = Attack(game, "1100");
                Assert.Contains("BattleStateAlarmUI/phaseLabel \"미션 성공\"", screen);
                game.Do("wait 1");
                screen = game.Show();
                Assert.Contains(Guide + "stap/mission \"왼쪽 공격 0/3\"", screen);
                Assert.Contains(Guide + "blind_left [button]", screen);
            }
        }

        [Fact]
        public void SkipAppearsAfterTenSecondsOfAStepAndGoesToTheNext()
        {
            using (GameHost game = EnterFirstBattle())
            {
                StartSteps(game);
                // 9.8 s shows no skip and 10.1 s does, straddling the ten-second mark.
                game.Do("wait 9.8");
                Assert.DoesNotContain("buttonSkip", game.Show());
                game.Do("wait 0.3");
                Assert.Contains(Guide + "buttonSkip/Text \"건너뛰기\"", game.Show());

                game.Do("click " + Guide + "buttonSkip");
                string screen = game.Show();
                Assert.Contains(Guide + "stap/title \"왼쪽 공격\"", screen);
                // The next step restarts the ten-second count, so the skip is gone again.
                Assert.DoesNotContain("buttonSkip", screen);
            }
        }

        [Fact]
        public void InEnglishTheGuideAndStepsComeFromTheEnglishTable()
        {
            string dataDir = GameHost.NewDataDir();
            // PlayerPrefs.txt exists, so Start does not click through the policy popup; the terms
            // and privacy entries are written with the language instead.
            File.WriteAllText(Path.Combine(dataDir, "PlayerPrefs.txt"), "terms\t100\nprivacy\t100\nLanguage\tEnglish\n");
            using (GameHost game = EnterFirstBattle(dataDir))
            {
                Assert.Contains(Guide + "buttonNext/Text \"Next\"", game.Show());
                string screen = StartSteps(game);
                Assert.Contains(Guide + "stap/title \"Right attack\"", screen);
                Assert.Contains(Guide + "stap/tip \"Touch the right of the screen to attack with the right hand.\"", screen);
                Assert.Contains(Guide + "stap/mission \"Right attacks 0/3\"", screen);
            }
        }

        [Fact]
        public void APerfectAttackStopsTimeWithItsGuideAndTheTouchButtonShowsASecondLater()
        {
            using (GameHost game = EnterFirstBattle())
            {
                StartSteps(game);
                for (int i = 0; i < 6; i++) Skip(game);    // to the perfect attack step
                string screen = game.Show();
                // Up to 20 taps until the perfect moment's guide appears.
                for (int i = 0; i < 20 && !screen.Contains(Guide + "guide5"); i++)
                {
                    SinglePlay.Tap(game);
                    screen = game.Show();
                }
                Assert.Contains(Guide + "guide5 \"지금 터치하면 퍼펙트 공격입니다!\"", screen);
                // The touch button stays absent until the one-second delay passes; 1.1 s lets it
                // show.
                Assert.DoesNotContain("touchButton", screen);
                game.Do("wait 1.1");
                Assert.Contains(Guide + "touchButton/tapLeft [button]", game.Show());
            }
        }

        // The guide's touch buttons take the finger that is on the screen.
        static void TapGuide(GameHost game, string button)
        {
            // Down before the click and up after it, so a finger is held while the button is
            // pressed.
            game.Do("touch 100 300 down");
            game.Do("click " + Guide + button);
            game.Do("touch 100 300 up");
        }

        [Fact]
        public void TheSkillStepsPassByTheSkillsAndTheLastStepClearsTheTutorialInTheSaveTheClosingFightChangesTurnsAndTheNextBattleHasNone()
        {
            string dataDir = GameHost.NewDataDir();
            using (GameHost game = EnterFirstBattle(dataDir))
            {
                StartSteps(game);
                for (int i = 0; i < 7; i++) Skip(game);    // attacks, combos, perfect attack: the turn change drains the stamina all the same

                // Out of stamina, the phases change and the enemy attacks for the guard steps; the blocks give back the stamina the attack skill needs.
                game.Until("BattleStateAlarmUI/phaseLabel \"방어\"");
                string screen = game.Show();
                // Guards at 0.3 count for the centre-guard mission; 0.15 later gives perfect ones.
                while (!screen.Contains("mission \"가운데 방어 3/3\""))
                    screen = game.Guard("0.3", false);

                // The first guard at the perfect moment stops time with a guide to touch.
                game.Until(Guide + "guide6");
                TapGuide(game, "guide6/tapLeft");
                while (!screen.Contains("mission \"퍼펙트 방어 3/3\""))
                    screen = game.Guard("0.15", false);

                // The attack skill: the blind off, the left skill button, then the guide's touch (time stops until it) attacks with the venom stone.
                game.Until(Guide + "stap/title \"공격 스킬\"");
                // The order counts: the blind off, the left button armed, then the touch that
                // attacks.
                game.Do("wait 1");
                game.Do("click " + Guide + "blind_bottom");
                game.Do("click " + Skill + "ignight_button_L/ignight_button");
                game.Do("wait 0.3");
                TapGuide(game, "touchButton/tapLeft");
                screen = game.Until(Guide + "stap/title \"방어 스킬\"");
                Assert.Contains("SkillEffect/SkillName \"맹독의 이그나이트\"", screen);

                // The guard skill: the right button armed while the ally reels from a hit, used by the next guard on the attack's side.
                for (int i = 0; i < 600 && !screen.Contains("Ally/Dovermann/Model [animation hit_"); i++)
                {
                    // Steps of 0.016 s, at most 600 of them (about 9.6 s), until the ally's hit
                    // animation shows.
                    game.Do("wait 0.016");
                    screen = game.Show();
                }
                game.Do("click " + Skill + "ignight_button_R/ignight_button");
                game.Do("wait 0.3");
                TapGuide(game, "touchButton/tapLeft");
                // Up to five guards for the guard skill to fire.
                for (int i = 0; i < 5 && !screen.Contains("SkillEffect/SkillName \"수호의 이그나이트\""); i++)
                    screen = game.Guard("0.15", false);
                Assert.Contains("SkillDetailInfo \"방어력 회복!\"", screen);
                game.Until(Guide + "stap/title \"튜토리얼 완료\"");
                // The save holds tutorialClear before the closing fight ends.
                Assert.Contains("\"tutorialClear\":true", SinglePlay.Load(dataDir, "userData.txt"));

                // The closing fight then changes turns as a stage battle does: the player's taps hit the enemy, whose rage stops time with a guide to touch, and knock it out before the time limit.
                string log = "";
                // Up to 300 taps until the log prints a GameScene line; a guide7 touch button is
                // taken whenever it shows.
                for (int i = 0; i < 300 && !log.Contains("GameScene: "); i++)
                {
                    log = SinglePlay.Tap(game);
                    if (game.Show().Contains(Guide + "guide7/tapLeft"))
                        TapGuide(game, "guide7/tapLeft");
                }
                // The enemy's hp must read 0 in the result line.
                Assert.Matches("GameScene: WinResult, hp \\d+ / 0", log);
            }
            // Same data dir: with the tutorial cleared, the battle opens in the attack phase with
            // no guide.
            using (GameHost game = EnterFirstBattle(dataDir))
            {
                string screen = game.Show();
                Assert.Contains("BattleStateAlarmUI/phaseLabel \"공격\"", screen);
                Assert.DoesNotContain("TutorialGuide", screen);
            }
        }
    }
}
