/*
 * Plays stage 102 through the game host: EnterStage writes a save into a new data folder, starts
 * the game there and clicks from the top menu to the stage, and each test then moves game time
 * forward with wait commands and matches lines of the printed screen. Each screen line is an
 * object path followed by its text or state, so a renamed UI object or changed label breaks these
 * assertions. The defence tests leave the timing to GameHost.Guard.
 */
using Xunit;

namespace Game.Tests
{
    public class BattleTests
    {
        const string Hud = "Canvas/BattleMainHudUI/";

        // Stage 102 has no intro: picked on the world map, the battle starts at once.
        static GameHost EnterStage()
        {
            // Each test gets a folder of its own, so no save or achievement file carries over
            // between tests.
            string dataDir = GameHost.NewDataDir();
            SinglePlay.SaveUser(dataDir, 2000, 101, 1, true);
            GameHost game = SinglePlay.Start(dataDir);
            game.Do("click Canvas/MainMenu_TopCategoryUI/storyButton");
            game.Do("click Canvas/Worldmap_Board/world1/stage102");
            return game;
        }

        [Fact]
        public void TheStageBuildsBothFightersWithTheirHudThenTheAttackPhaseBegins()
        {
            using (GameHost game = EnterStage())
            {
                // After one second the HUD is built; two seconds later, three in all, the attack
                // phase label is up.
                game.Do("wait 1");
                string hud = game.Show();
                Assert.Contains(Hud + "Player1/hpText \"6200\"", hud);
                Assert.Contains(Hud + "Player1/staminaGauge [bar 1.00]", hud);
                Assert.Contains(Hud + "Player2/userName \"들개\"", hud);
                Assert.Contains(Hud + "Player2/hpText \"3000\"", hud);
                Assert.Contains("CharacterNameUI/ally_text \"user\"", hud);

                game.Do("wait 2");
                Assert.Contains("BattleStateAlarmUI/phaseLabel \"공격\"", game.Show());
            }
        }

        [Fact]
        public void ATouchStartsAnAttackAndTheNextOneOnTimeIsAPerfectCombo()
        {
            using (GameHost game = EnterStage())
            {
                game.Do("wait 4");
                SinglePlay.Tap(game, "0.63");
                // The next test taps 0.45 and 0.3 and is graded bad; these later values, 0.63 and
                // 0.5, are graded perfect.
                SinglePlay.Tap(game, "0.5");
                string screen = game.Show();
                Assert.Contains(Hud + "combo/combo_normal_1slot/combo_left [image]", screen);
                Assert.Contains(Hud + "combo/combo_normal_2slot/combo_left [image]", screen);
                Assert.Contains("TimingResultUI/massege \"공격 퍼펙트!\"", screen);
                // Attacking spends stamina, so the gauge is no longer full.
                Assert.DoesNotContain(Hud + "Player1/staminaGauge [bar 1.00]", screen);
            }
        }

        [Fact]
        public void TheEarlierTheNextInputTheWorseItsGrade()
        {
            using (GameHost game = EnterStage())
            {
                game.Do("wait 4");
                SinglePlay.Tap(game, "0.45");
                SinglePlay.Tap(game, "0.3");
                Assert.Contains("TimingResultUI/massege \"공격 배드\"", game.Show());
            }
        }

        [Fact]
        public void WithoutInputTheStaminaRunsOutTheEnemyAttacksUnguardedAndTheTimeLimitEndsInALoss()
        {
            using (GameHost game = EnterStage())
            {
                // With no input for eleven seconds, the phase has turned to defence.
                game.Do("wait 11");
                string screen = game.Show();
                Assert.Contains("BattleStateAlarmUI/phaseLabel \"방어\"", screen);

                // Elapse sends the 100 seconds as ten waits of 10 and joins their output, so the
                // loss line is found whichever wait printed it.
                string log = game.Elapse(100);
                Assert.Contains("GameScene: LoseResult", log);
                Assert.DoesNotContain(Hud + "Player1/hpText \"6200\"", game.Show());
            }
        }

        [Fact]
        public void AGuardOnTheSideOfTheEnemysAttackAtThePerfectMomentTakesNothing()
        {
            using (GameHost game = EnterStage())
            {
                game.Do("wait 11");
                // Guard touches the attack's own side 0.15 seconds after the attack starts and
                // returns the screen 0.6 seconds after the touch.
                string screen = game.Guard("0.15", false);
                Assert.Contains("TimingResultUI/massege \"퍼펙트 가드!\"", screen);
                Assert.Contains("Ally/Dovermann/Model [animation block_", screen);
                Assert.Contains(Hud + "Player1/hpText \"6200\"", screen);
            }
        }

        [Fact]
        public void AnEarlyGuardBlocksPartOfTheHitAndAGuardOnTheWrongSideTakesAllOfIt()
        {
            using (GameHost game = EnterStage())
            {
                game.Do("wait 11");
                // A touch at once is too early: the hit is still blocked but graded bad. The
                // second Guard waits for the next attack and touches the following side in l, m, r
                // order.
                string blocked = game.Guard("0", false);
                Assert.Contains("TimingResultUI/massege \"배드 가드\"", blocked);
                Assert.Contains("Ally/Dovermann/Model [animation block_", blocked);
                string hit = game.Guard("0", true);
                Assert.Contains("Ally/Dovermann/Model [animation hit_", hit);
                // The blocked hit must cost at least 1 HP and less than the unblocked one. The
                // shown HP is cumulative, so the second hit's cost is the difference of the two
                // screens. For example, 6000 after the block and 5500 after the hit allow 1 to
                // 499, and the 200 taken passes.
                Assert.InRange(6200 - GameHost.Hp(blocked, "Player1"), 1, GameHost.Hp(blocked, "Player1") - GameHost.Hp(hit, "Player1") - 1);
            }
        }

        [Fact]
        public void TheEnemysFollowUpAttacksComeOnEitherSide()
        {
            // unguarded, the wild dog attacks each defence phase in a combo whose second and third attacks take either side
            using (GameHost game = EnterStage())
            {
                game.Do("wait 11");
                string screen = game.Show();
                // This takes up to 400 steps of 0.2 seconds, 80 seconds of game time, waiting for
                // a second or third attack on the left.
                for (int i = 0; i < 400 && !screen.Contains("WildDog/Model [animation attack_2_l") && !screen.Contains("WildDog/Model [animation attack_3_l"); i++)
                {
                    game.Do("wait 0.2");
                    screen = game.Show();
                }
                Assert.True(screen.Contains("WildDog/Model [animation attack_2_l") || screen.Contains("WildDog/Model [animation attack_3_l"), "no follow-up on the left");
            }
        }
    }
}
