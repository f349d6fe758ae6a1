using Xunit;

namespace Game.Tests
{
    public class BattleTests
    {
        const string Hud = "Canvas/BattleMainHudUI/";
        const string Left = "touch 100 300 ";
        const string Attacking = "Enemy/WildDog/Model [animation attack_";

        // Stage 102 has no intro: picked on the world map, the battle starts at once.
        static GameHost EnterStage()
        {
            string dataDir = GameHost.NewDataDir();
            SinglePlay.SaveUser(dataDir, 2000, 101, 1, true);
            GameHost game = SinglePlay.Start(dataDir);
            game.Do("click Canvas/MainMenu_TopCategoryUI/storyButton");
            game.Do("click Canvas/Worldmap_Board/world1/stage102");
            return game;
        }

        static string TapLeft(GameHost game, string seconds)
        {
            game.Do(Left + "down");
            game.Do(Left + "up");
            return game.Do("wait " + seconds);
        }

        // The enemy's attack on the screen: "1_l" of attack_1_l, the side its last letter.
        static string Attack(string screen)
        {
            string[] parts = screen.Split(Attacking);
            return parts.Length > 1 ? parts[1].Substring(0, 3) : null;
        }

        // Watches the enemy frame by frame until it starts an attack, then after the wait taps the guard on its side (or the next side).
        static string Guard(GameHost game, string seconds, bool wrongSide)
        {
            string screen = game.Show(), last = Attack(screen);
            for (int i = 0; i < 900 && (Attack(screen) == null || Attack(screen) == last); i++)
            {
                last = Attack(screen);
                game.Do("wait 0.016");
                screen = game.Show();
            }
            int side = "lmr".IndexOf(Attack(screen)[2]);
            string x = new[] { "100", "640", "1180" }[wrongSide ? (side + 1) % 3 : side];
            game.Do("wait " + seconds);
            game.Do("touch " + x + " 300 down");
            game.Do("touch " + x + " 300 up");
            game.Do("wait 0.6");
            return game.Show();
        }

        static int Hp(string screen)
        {
            return int.Parse(screen.Split(Hud + "Player1/hpText \"")[1].Split('"')[0]);
        }

        [Fact]
        public void TheStageBuildsBothFightersWithTheirHudThenTheAttackPhaseBegins()
        {
            using (GameHost game = EnterStage())
            {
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
                TapLeft(game, "0.63");
                TapLeft(game, "0.5");
                string screen = game.Show();
                Assert.Contains(Hud + "combo/combo_normal_1slot/combo_left [image]", screen);
                Assert.Contains(Hud + "combo/combo_normal_2slot/combo_left [image]", screen);
                Assert.Contains("TimingResultUI/massege \"공격 퍼펙트!\"", screen);
                Assert.DoesNotContain(Hud + "Player1/staminaGauge [bar 1.00]", screen);
            }
        }

        [Fact]
        public void TheEarlierTheNextInputTheWorseItsGrade()
        {
            using (GameHost game = EnterStage())
            {
                game.Do("wait 4");
                TapLeft(game, "0.45");
                TapLeft(game, "0.3");
                Assert.Contains("TimingResultUI/massege \"공격 배드\"", game.Show());
            }
        }

        [Fact]
        public void WithoutInputTheStaminaRunsOutTheEnemyAttacksUnguardedAndTheTimeLimitEndsInALoss()
        {
            using (GameHost game = EnterStage())
            {
                game.Do("wait 11");
                string screen = game.Show();
                Assert.Contains("BattleStateAlarmUI/phaseLabel \"방어\"", screen);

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
                string screen = Guard(game, "0.15", false);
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
                string blocked = Guard(game, "0", false);
                Assert.Contains("TimingResultUI/massege \"배드 가드\"", blocked);
                Assert.Contains("Ally/Dovermann/Model [animation block_", blocked);
                string hit = Guard(game, "0", true);
                Assert.Contains("Ally/Dovermann/Model [animation hit_", hit);
                Assert.InRange(6200 - Hp(blocked), 1, Hp(blocked) - Hp(hit) - 1);
            }
        }
    }
}
