using Xunit;

namespace Game.Tests
{
    // Battles with stones in the gauntlet (gauntlet 5: attack +50, defence +25, hp +1000).
    public class StoneBattleTests
    {
        const string P1 = "Canvas/BattleMainHudUI/Player1/";
        const string Skill = "Canvas/SkillMainHudUI/ignight_gage/";

        // stones: "tableID:slot,..." (slot 99/100: the left/right I-stone); by default stage 102, the wild dog.
        static GameHost EnterStage(string stones, int actor = 1, int stage = 102)
        {
            string dataDir = GameHost.NewDataDir();
            // lastClearMap is one below the stage, so the stage is the next one on the map: 102
            // saves 101, 1101 saves 1100. The tutorial is saved as cleared so no guide interrupts
            // the battle.
            SinglePlay.SaveUser(dataDir, 2000, stage - 1, actor, true);
            // Every stone's equipGauntletID names this gauntlet's uniqueID 77; the two must match
            // for the stones to sit in it.
            SinglePlay.Save(dataDir, "gauntletData.txt", "{\"Gauntlet\":[{\"uniqueID\":77,\"tableID\":5,\"equipCharacter\":" + actor + "}]}");
            string json = "";
            string[] list = stones.Split(',');
            for (int i = 0; i < list.Length; i++)
            {
                string[] s = list[i].Split(':');
                // Each entry needs a colon, or s[1] throws IndexOutOfRangeException; uniqueIDs
                // follow list order, so "101:1,114:2" gives stones 1 and 2 in slots 1 and 2.
                json += (i > 0 ? "," : "") + "{\"uniqueID\":" + (i + 1) + ",\"tableID\":" + s[0] + ",\"equipGauntletID\":77,\"slot\":" + s[1] + ",\"stack\":1}";
            }
            SinglePlay.Save(dataDir, "stoneData.txt", "{\"Stone\":[" + json + "]}");
            GameHost game = SinglePlay.Start(dataDir);
            game.Do("click Canvas/MainMenu_TopCategoryUI/storyButton");
            // Integer division picks the world: 102 / 100 = 1, 1101 / 100 = 11.
            game.Do("click Canvas/Worldmap_Board/world" + stage / 100 + "/stage" + stage);
            game.Do("wait 4");
            return game;
        }

        static string Attack(GameHost game, string x = "100")
        {
            game.Do("touch " + x + " 300 down");
            game.Do("touch " + x + " 300 up");
            game.Do("wait 1.2");
            return game.Show();
        }

        // At the start of an attack phase an attack on the left, then on time the next one, which the enemy, still reeling, cannot guard;
        // with a full gauge the skill button arms its stone for that one.
        static string Combo(GameHost game)
        {
            game.Until("BattleStateAlarmUI/phaseLabel \"공격\"");
            game.Do("wait 2");
            // Read before the first tap, so the button is pressed only if the gauge was full when
            // the phase began.
            bool full = game.Show().Contains(Skill + "Ignight_gage/ignight_bar_1/ignight_bar_0n_1");
            SinglePlay.Tap(game);
            if (full)
                game.Do("click " + Skill + "ignight_button_L/ignight_button");
            return Attack(game, "100");
        }

        // Combos until the full gauge's stone is armed and used; the screen after that attack.
        static string UseSkill(GameHost game)
        {
            string hud = "";
            // At most eight combos; the last screen is returned even without the skill name, and
            // the caller's assertions fail on it.
            for (int i = 0; i < 8 && !hud.Contains("SkillEffect/SkillName"); i++)
                hud = Combo(game);
            return hud;
        }

        // Taps on the compete screen, then the screen after the seconds given.
        static string Tap(GameHost game, int times, string seconds)
        {
            for (int i = 0; i < times; i++)
                game.Do("click SpeedTapSkillUI/tapButton");
            game.Do("wait " + seconds);
            return game.Show();
        }

        [Fact]
        public void TheStonesAddToTheFighterAndTriggerOnAHit()
        {
            // might (+5 attack), momentum (+5 attack on a hit), leeching (+50 hp on a hit), gold (5% of attack)
            using (GameHost game = EnterStage("101:1,114:2,112:3,116:4"))
            {
                string hud = game.Show();
                // 7000 hp and 205 attack include the gauntlet's +1000 and +50 and might's +5;
                // defence 75 includes the gauntlet's +25.
                Assert.Contains(P1 + "hpText \"7000\"", hud);
                Assert.Contains(P1 + "Player_status/Player_AtkStatus/status_back/Text \"205\"", hud);
                Assert.Contains(P1 + "Player_status/Player_DefStatus/status_back/Text \"75\"", hud);

                // The dog guards at random: a blocked attack triggers nothing; then the next attack on time, which it cannot guard, triggers all three.
                SinglePlay.Tap(game);
                hud = game.Show();
                // A stoneEffect starting with a newline means the stones fired; without it the hit
                // was guarded and the attack must still read 205.
                if (!hud.Contains(P1 + "stoneEffect \"\\n"))
                {
                    Assert.Contains(P1 + "Player_status/Player_AtkStatus/status_back/Text \"205\"", hud);
                    hud = Attack(game);
                }
                // Momentum lifts the attack from 205 to 210; 5% of 205 is 10.25, shown as 10.
                Assert.Contains(P1 + "stoneEffect \"\\n체력 +50\\n공격력 +5\\n<color=#FEA700ff>골드 +10</color>\"", hud);
                Assert.Contains(P1 + "Player_status/Player_AtkStatus/status_back/Text \"210\"", hud);
            }
        }

        [Fact]
        public void HitsFillTheGaugeThenTheArmedSkillStoneRunsItsCutSceneAndPoisonsTheEnemy()
        {
            // FiWi (no bleeding passive) with the venom I-stone on the left: a hit fills its gauge by a fifth, a block by a twentieth
            using (GameHost game = EnterStage("1005:99", 3))
            {
                string hud = UseSkill(game);
                Assert.Contains("Ign_on_effect [effect]", hud);
                Assert.Contains("SkillMainHudUI/SkillEffect/SkillName \"맹독의 이그나이트\"", hud);
                Assert.Contains("SkillMainHudUI/SkillEffect/SkillDetailInfo \"맹독!\"", hud);
                // Using the stone empties the gauge.
                Assert.Contains(Skill + "Ignight_gage/ignight_bar_1 [image fill 0.00]", hud);

                // the poison keeps hurting the enemy with no attack
                game.Do("wait 1.5");
                // No input in these 1.5 seconds, so any loss of the enemy's hp comes from the
                // poison.
                Assert.True(GameHost.Hp(game.Show(), "Player2") < GameHost.Hp(hud, "Player2"));
            }
        }

        [Fact]
        public void TheMirrorStoneArmedInTheDefencePhaseMakesAPerfectBlockHurtTheEnemyAndEmptiesItsGauge()
        {
            // FiWi with the mirror I-stone (damage reflect, a defence skill: its button lights in the defence phase only) on the left
            using (GameHost game = EnterStage("1004:99", 3))
            {
                string hud = game.Show();
                // Combo presses the skill button only on a full gauge, so this loop only fills it
                // and stops once the bar no longer shows a fill value.
                for (int i = 0; i < 8 && hud.Contains(Skill + "Ignight_gage/ignight_bar_1 [image fill"); i++)
                    hud = Combo(game);

                // pressed while the defence phase's banner holds off guards, the button arms the stone for the next guard
                game.Until("BattleStateAlarmUI/phaseLabel \"방어\"");
                game.Do("click " + Skill + "ignight_button_L/ignight_button");
                string before = game.Show();
                Assert.Contains(Skill + "Ignight_gage/ignight_bar_1/ignight_bar_0n_1", before);
                // 0.15 is the timing these tests use for a perfect guard.
                string screen = game.Guard("0.15", false);
                Assert.Contains("TimingResultUI/massege \"퍼펙트 가드!\"", screen);
                Assert.Contains("SkillMainHudUI/SkillEffect/SkillDetailInfo \"데미지 반사!\"", screen);

                game.Do("wait 1");
                screen = game.Show();
                Assert.Contains(Skill + "Ignight_gage/ignight_bar_1 [image fill 0.00]", screen);
                // The perfect guard costs the player no hp while the reflect hurts the enemy.
                Assert.Equal(GameHost.Hp(before, "Player1"), GameHost.Hp(screen, "Player1"));
                Assert.True(GameHost.Hp(screen, "Player2") < GameHost.Hp(before, "Player2"));
            }
        }

        [Fact]
        public void TheFuryStonesCompeteOpensItsScreenAndTapsFillingTheGaugeWinIt()
        {
            // FiWi with the fury I-stone (combo critical: twice the attack, 2 x 180) on the left
            using (GameHost game = EnterStage("1001:99", 3))
            {
                string hud = UseSkill(game);
                Assert.Contains("SkillStateAlarmUI/phaseLabel \"Compete\"", hud);
                Assert.Contains("SpeedTapSkillUI/Ally/Scrollbar [bar 0.00]", hud);

                // Five taps give half the bar, so each tap adds a tenth and ten fill it.
                Assert.Contains("SpeedTapSkillUI/Ally/Scrollbar [bar 0.50]", Tap(game, 5, "0"));
                string screen = Tap(game, 5, "0.9");
                Assert.Contains("SkillStateAlarmUI/phaseLabel \"Success\"", screen);
                Assert.DoesNotContain("SpeedTapSkillUI", screen);
                // 360 = 2 × 180, the doubled attack.
                Assert.Equal(GameHost.Hp(hud, "Player2") - 360, GameHost.Hp(screen, "Player2"));
            }
        }

        [Fact]
        public void ACompeteNotFilledInTimeIsLostAndTheSkillDoesNothing()
        {
            using (GameHost game = EnterStage("1001:99", 3))
            {
                string hud = UseSkill(game);
                // Three taps reach only three tenths, and five seconds outlast the compete.
                string screen = Tap(game, 3, "5");
                Assert.Contains("SkillStateAlarmUI/phaseLabel \"Failed\"", screen);
                Assert.DoesNotContain("SpeedTapSkillUI", screen);
                Assert.Equal(GameHost.Hp(hud, "Player2"), GameHost.Hp(screen, "Player2"));
            }
        }

        [Fact]
        public void AtTwoFifthsOfItsHpTheEnemyEntersRage()
        {
            using (GameHost game = EnterStage("101:1"))
            {
                string hud = game.Show();
                // 1200 is two fifths of 3000, the dog's full hp; the rage effect must not show
                // while it is above that.
                for (int i = 0; i < 8 && GameHost.Hp(hud, "Player2") > 1200; i++)
                {
                    Assert.DoesNotContain("rage_on_effect", hud);
                    hud = Combo(game);
                }
                Assert.Contains("Enemy/rage_on_effect [effect]", hud);
                Assert.Contains("Enemy/WildDog/Bip001/Bip001 R Hand/rage_effect [effect]", hud);
            }
        }

        [Fact]
        public void DovermannsHitMakesTheEnemyBleedWithNoFurtherAttack()
        {
            using (GameHost game = EnterStage("101:1"))
            {
                // the dog bleeds a fifth of the hit, once a second, five times
                string hud = Combo(game);
                game.Do("wait 1.5");
                // A second and a half covers at least the first bleed tick.
                Assert.True(GameHost.Hp(game.Show(), "Player2") < GameHost.Hp(hud, "Player2"));
            }
        }

        [Fact]
        public void ZantinosPassiveRaisesAttackAndDefenceByATenthWhenTheBattleBegins()
        {
            // Zantino: attack 180 + 50 + 5, defence 40 + 25; the passive adds 10% at the attack phase
            using (GameHost game = EnterStage("101:1", 2))
            {
                string hud = game.Show();
                // 180 + 50 + 5 = 235, and 235 × 1.1 = 258.5, shown as 258; defence 65 × 1.1 =
                // 71.5.
                Assert.Contains(P1 + "Player_status/Player_AtkStatus/status_back/Text \"258\"", hud);
                Assert.Contains(P1 + "Player_status/Player_DefStatus/status_back/Text \"71.5\"", hud);
                Assert.Contains(P1 + "hpText \"6500\"", hud);
            }
        }

        [Fact]
        public void IgrhBelowThreeTenthsOfItsHpRegeneratesWithNoFurtherHit()
        {
            // stage 1101: Igrh, 4000 hp; Zantino with two attack stones
            using (GameHost game = EnterStage("203:0,203:1", 2, 1101))
            {
                string hud = game.Show();
                // 1200 is three tenths of Igrh's 4000 hp; 600 taps bound the approach.
                for (int i = 0; i < 600 && GameHost.Hp(hud, "Player2") > 1200; i++)
                {
                    SinglePlay.Tap(game);
                    hud = game.Show();
                }
                game.Do("wait 1");
                // A second with no hit must still raise the enemy's hp.
                Assert.True(GameHost.Hp(game.Show(), "Player2") > GameHost.Hp(hud, "Player2"));
            }
        }

        [Fact]
        public void TheGiantsUnguardedHitDrainsThePlayersStamina()
        {
            // stage 503: the giant; the player's stamina runs out, then in the defence phase it is full until the giant's attack hits
            // (its once-a-battle skill, igh_attack, hits without the passive)
            using (GameHost game = EnterStage("101:1", 1, 503))
            {
                game.Until("BattleStateAlarmUI/phaseLabel \"방어\"");
                game.Do("wait 1");
                // A second into the defence phase the gauge reads full again, though the stamina
                // had run out.
                Assert.Contains(P1 + "staminaGauge [bar 1.00]", game.Show());
                string screen = game.Until("Enemy/Giant/Model [animation attack_");
                int hp = GameHost.Hp(screen, "Player1");
                // Up to 200 steps of 0.05 s, ten seconds, until the player's hp falls below its
                // lowest so far while the attack animation still plays.
                for (int i = 0; i < 200 && !(GameHost.Hp(screen, "Player1") < hp && screen.Contains("Enemy/Giant/Model [animation attack_")); i++)
                {
                    hp = System.Math.Min(hp, GameHost.Hp(screen, "Player1")); // a hit of the skill takes hp without the passive
                    game.Do("wait 0.05");
                    screen = game.Show();
                }
                game.Do("wait 0.5"); // the gauge follows the stamina over half a second
                Assert.DoesNotContain(P1 + "staminaGauge [bar 1.00]", game.Show());
            }
        }
    }
}
