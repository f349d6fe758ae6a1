/*
 * Tests the two-player versus mode against a locally started server, with two clients that are
 * driven by text commands and whose screens are read back as text from Show. Each test starts a
 * ServerProcess and logs in two players. Fight runs the usual path: it prepares the first player
 * if asked, opens versus on both, presses ready on both, runs both games together for 17 seconds
 * and then taps. The tests move time in two ways: Both alternates half-second waits on each host,
 * and Together runs the second host on another thread so both games elapse at once. The class is
 * in the "GameServer" collection, so xUnit never runs it in parallel with other tests in that
 * collection.
 */
using Xunit;

namespace Game.Tests
{
    [Collection("GameServer")]
    public class VersusTests
    {
        const string Ready = "Canvas/MainMenu_VersusPhase_ReadyUI/";
        const string Top = "Canvas/MainMenu_TopCategoryUI/";
        const string Skill = "Canvas/SkillMainHudUI/ignight_gage/";

        /// <summary>
        /// Opens the versus ready screen from the top menu, then waits half a second so it is up
        /// before later clicks on Ready paths.
        /// </summary>
        static void Versus(GameHost game)
        {
            game.Do("click Canvas/MainMenu_TopCategoryUI/versusButton");
            game.Do("wait 0.5");
        }

        /// <summary>
        /// Reads the quoted digits after OrderDecisionUI/name, so a screen line like
        /// OrderDecisionUI/allyPoint "37" gives 37. If the label is absent, the group is empty and
        /// int.Parse throws.
        /// </summary>
        static int Point(string screen, string name)
        {
            return int.Parse(System.Text.RegularExpressions.Regex.Match(screen, "OrderDecisionUI/" + name + " \"(\\d+)\"").Groups[1].Value);
        }

        static bool Decided(string a, string b)
        {
            // The && order matters: the allyPoint checks come first, so the empty starting screens
            // never reach Point. The result is true only when both of a's points are positive and
            // they mirror b's, with a's ally equal to b's enemy and a's enemy equal to b's ally.
            return a.Contains("OrderDecisionUI/allyPoint") && b.Contains("OrderDecisionUI/allyPoint") && Point(a, "allyPoint") > 0 && Point(a, "enemyPoint") > 0
                && Point(a, "allyPoint") == Point(b, "enemyPoint") && Point(a, "enemyPoint") == Point(b, "allyPoint");
        }

        // Both players' games run, half a second each in turn.
        static void Both(GameHost a, GameHost b, int halfSeconds)
        {
            // The games take turns rather than running at once, so halfSeconds 3 advances each
            // game by 1.5 seconds.
            for (int i = 0; i < halfSeconds; i++)
            {
                a.Do("wait 0.5");
                b.Do("wait 0.5");
            }
        }

        // Two new players (the first prepared as given) matched, through the first-move decision, into the battle, where both tap a number of times.
        static void Fight(string first, string second, int taps, System.Action<GameHost, GameHost> then, System.Action<GameHost> prepare = null)
        {
            // The nested usings dispose both hosts before the server process that they talk to.
            using (new ServerProcess())
            {
                using (GameHost a = NetworkTests.Login(first, "pw"))
                using (GameHost b = NetworkTests.Login(second, "pw"))
                {
                    // Preparation runs before Versus, so anything it gains, such as an equipped
                    // stone, is in place before matching.
                    if (prepare != null)
                        prepare(a);
                    Versus(a);
                    Versus(b);
                    a.Do("click " + Ready + "readyButton");
                    b.Do("click " + Ready + "readyButton");
                    // Seventeen seconds of both games running at once carry them from ready
                    // through matching and the first-move decision into the battle.
                    Together(a, b, 17);
                    for (int i = 0; i < taps; i++)
                        Tap(a, b);
                    then(a, b);
                }
            }
        }

        // Both games run at once (each wait lets real time pass while connected); the first does what is given meanwhile.
        static void Together(GameHost a, GameHost b, int seconds, System.Action first = null)
        {
            // The second game elapses on its own thread while this thread runs the first. When an
            // action is given, it replaces a.Elapse, so that action must advance the first game's
            // time itself.
            System.Threading.Thread other = new System.Threading.Thread(() => b.Elapse(seconds));
            other.Start();
            if (first != null)
                first();
            else
                a.Elapse(seconds);
            // Join makes the caller wait for the second game's full span, so no later Show reads
            // it mid-run.
            other.Join();
        }

        // Both games run until each shows its result screen (the battle ends at its time limit).
        static void UntilResult(GameHost a, GameHost b)
        {
            // This loop runs at most 15 rounds of 10 seconds, so 150 seconds, and stops once both
            // screens show the win/lose text.
            for (int i = 0; i < 15 && !(a.Show().Contains("Gameover_MultyWin_HudUI/WinNLose_text") && b.Show().Contains("Gameover_MultyWin_HudUI/WinNLose_text")); i++)
                Together(a, b, 10);
            // Three more seconds run after both results appear, before the tests read the result
            // screens.
            Together(a, b, 3);
        }

        // The first three story stages won on the server (the lobby's draws give no I-stone), the third giving the stone of wrath
        // (a hit with it armed takes four times the attack), which goes into the left I-stone slot; returns the gold the player has then.
        static int TakeTheWrathStone(GameHost game)
        {
            game.Do("click " + Top + "storyButton");
            foreach (string stage in new[] { "101", "102", "103" })
            {
                // WinStage wins each stage. The wait and the Lobby click bring the player back to
                // the story list for the next stage.
                SinglePlay.WinStage(game, stage);
                game.Do("wait 6");
                game.Do("click Gameover_Single_HudUI/Button_Lobby");
                game.Do("wait 2");
            }
            // This equips the first stone in the list into the left slot and confirms the popup,
            // so the left skill button fires it in battle.
            game.Do("click " + Top + "stoneButton");
            game.Do("click Content/StoneListUIItem");
            game.Do("click MainMenu_StonePhase_DetailUI/equipButton");
            game.Do("wait 0.5");
            game.Do("click MainMenu_EquipStonePhase_ListUI/Gauntlet_info/Left_Istone/Left_Istone_slot");
            game.Do("click Popup_CommonUI/AcceptButton");
            game.Do("wait 0.5");
            game.Do("click MainMenu_StonePhase_ListUI/closeButton");
            string screen = game.Show();
            // The gold is read after the three wins. The winner's test later expects exactly this
            // plus the 2000 match reward.
            return int.Parse(System.Text.RegularExpressions.Regex.Match(screen, Top + "goldList/Text \"(\\d+)\"").Groups[1].Value);
        }

        // A tap on the left of each screen: the attacker attacks, the defender guards.
        static void Tap(GameHost a, GameHost b)
        {
            // The touch at x=100 is on the left of the screen. Each game gets one touch, then one
            // Both round gives each half a second.
            foreach (GameHost game in new[] { a, b })
            {
                game.Do("touch 100 300 down");
                game.Do("touch 100 300 up");
            }
            Both(a, b, 1);
        }

        [Fact]
        public void RankingAndPlayerDetailsComeFromTheServer()
        {
            using (new ServerProcess())
            {
                using (GameHost first = NetworkTests.Login("ann", "pw"))
                using (GameHost second = NetworkTests.Login("ben", "pw"))
                {
                    // ann logged in first, and the board is expected to rank ann first and ben
                    // second.
                    Versus(second);
                    string board = second.Show();
                    Assert.Contains(Ready + "rankboard/rankboard_1/user_id \"ann\"", board);
                    Assert.Contains(Ready + "rankboard/rankboard_2/user_id \"ben\"", board);
                    Assert.Contains(Ready + "player_score/player_id \"ben\"", board);
                    Assert.Contains(Ready + "player_score/rank \"2\"", board);

                    // Clicking a row opens that player's detail screen.
                    second.Do("click " + Ready + "rankboard/rankboard_1");
                    second.Do("wait 0.5");
                    Assert.Contains("MainMenu_VersusPhase_DetailUI/name \"ann\"", second.Show());
                }
            }
        }

        [Fact]
        public void TwoReadyPlayersAreMatchedAndDecideTheFirstMove()
        {
            using (new ServerProcess())
            {
                using (GameHost a = NetworkTests.Login("cat", "pw"))
                using (GameHost b = NetworkTests.Login("dan", "pw"))
                {
                    Versus(a);
                    // A lone searcher gets the cancel button. Cancelling removes the search UI
                    // before the real match begins.
                    a.Do("click " + Ready + "readyButton");
                    a.Do("wait 0.5");
                    Assert.Contains("MainMenu_searchUI/cancelButton", a.Show());
                    a.Do("click MainMenu_searchUI/cancelButton");
                    a.Do("wait 0.5");
                    Assert.DoesNotContain("MainMenu_searchUI", a.Show());

                    Versus(b);
                    b.Do("click " + Ready + "readyButton");
                    // b readies first, so a's ready finds a waiting opponent.
                    a.Do("click " + Ready + "readyButton");
                    Both(a, b, 2);
                    string search = a.Show();
                    Assert.Contains("MainMenu_searchUI/matching_emb", search);
                    // Once matched, cancel is still shown but no longer interactable.
                    Assert.Contains("MainMenu_searchUI/cancelButton \"취소\" [button] [not interactable]", search);

                    Both(a, b, 3);
                    string wait = b.Show();
                    Assert.Contains("MainMenu_VersusPhase_WaitUI", wait);
                    Assert.Contains("\"cat\"", wait);
                    Assert.Contains("\"dan\"", wait);

                    // The decision shows until both have stopped and their points are in, then the battle begins.
                    string decisionA = "", decisionB = "";
                    // The loop allows at most 40 rounds, which is 20 seconds of each game, for
                    // both decision screens to settle into mirrored points.
                    for (int i = 0; i < 40 && !Decided(decisionA, decisionB); i++)
                    {
                        Both(a, b, 1);
                        decisionA = a.Show();
                        decisionB = b.Show();
                    }
                    // Each screen lists the other player as enemy 1.
                    Assert.Contains("OrderDecisionUI/scrollBarEnemy1/userName \"dan\"", decisionA);
                    Assert.Contains("OrderDecisionUI/scrollBarEnemy1/userName \"cat\"", decisionB);
                    Assert.DoesNotContain("MainMenu_TopCategoryUI", decisionA);
                    int allyA = Point(decisionA, "allyPoint"), enemyA = Point(decisionA, "enemyPoint");
                    Assert.True(allyA > 0 && enemyA > 0, decisionA);
                    Assert.Equal(allyA, Point(decisionB, "enemyPoint"));
                    Assert.Equal(enemyA, Point(decisionB, "allyPoint"));
                }
            }
        }
    
        [Fact]
        public void EachPlayerDrivesOneFighterAndBothScreensShowTheSameHp()
        {
            // Twelve taps run here, and in each one one side attacks and the other guards.
            Fight("eve", "fay", 12, (a, b) =>
            {
                Both(a, b, 14);
                string screenA = a.Show(), screenB = b.Show();
                // Each screen calls its own fighter Player1, so the hp values cross over between
                // the two screens.
                Assert.Equal(GameHost.Hp(screenA, "Player1"), GameHost.Hp(screenB, "Player2"));
                Assert.Equal(GameHost.Hp(screenA, "Player2"), GameHost.Hp(screenB, "Player1"));
                // Both fighters start at 6200 hp, as the rematch test shows, so a value below it
                // means at least one hit landed.
                Assert.True(GameHost.Hp(screenA, "Player1") < 6200 || GameHost.Hp(screenA, "Player2") < 6200, screenA);
            });
        }
    
        [Fact]
        public void AChatIconSentByOnePlayerShowsOnTheOthersScreen()
        {
            Fight("ida", "joe", 0, (a, b) =>
            {
                // This picks the third chat icon. The receive bubble only needs one Both round to
                // reach the other screen.
                a.Do("click ChatIcon/chatButton");
                a.Do("click ChatIcon/chatList/icon3");
                Assert.Matches("ChatIcon/sendBubble/icon \\[image\\] \\S*chat_icon_3", a.Show());
                Both(a, b, 1);
                Assert.Matches("ChatIcon/receiveBubble/icon \\[image\\] \\S*chat_icon_3", b.Show());
            });
        }

        [Fact]
        public void WhenOnlyOnePlayerLandsHitsHisSkillStoneShowsOnBothScreensTheResultShowsWinAndLossGoesToTheServerAndThePlayersLeaveForTheLobby()
        {
            // The winner's gauntlet holds the stone of wrath: a full gauge arms it, and the armed hit runs its cut-scene on both screens.
            int gold = 0;
            // The lambda for the gold runs in Fight's prepare step, before the battle callback
            // reads gold.
            Fight("gus", "hal", 0, (a, b) =>
            {
                // It is the last hit: after the cut-scene shows, the winner only waits, so no later hit's hp sync evens out the two screens.
                Together(a, b, 30, () =>
                {
                    // This runs 45 passes. While a cut-scene shows, a only waits 0.63 seconds;
                    // otherwise it arms the left skill when the first gauge bar is lit, then taps.
                    // Meanwhile b elapses 30 seconds on the other thread.
                    for (int i = 0; i < 45; i++)
                    {
                        string screen = a.Show();
                        if (screen.Contains("SkillEffect/SkillName"))
                        {
                            a.Do("wait 0.63");
                            continue;
                        }
                        if (screen.Contains(Skill + "Ignight_gage/ignight_bar_1/ignight_bar_0n_1"))
                            a.Do("click " + Skill + "ignight_button_L/ignight_button");
                        SinglePlay.Tap(a);
                    }
                });
                string skillA = a.Show(), skillB = b.Show();
                // The skill name is checked on b's screen, which shows that the cut-scene reached
                // the opponent.
                Assert.Contains("SkillMainHudUI/SkillEffect/SkillName \"분노의 이그나이트\"", skillB);
                // a's enemy hp equals b's own hp at the moment the cut-scene shows.
                Assert.Equal(GameHost.Hp(skillA, "Player2"), GameHost.Hp(skillB, "Player1"));
                UntilResult(a, b);
                string winner = a.Show(), loser = b.Show();
                Assert.Equal(GameHost.Hp(winner, "Player1"), GameHost.Hp(loser, "Player2"));
                Assert.Equal(GameHost.Hp(winner, "Player2"), GameHost.Hp(loser, "Player1"));
                Assert.Contains("Gameover_MultyWin_HudUI/WinNLose_text \"승리\"", winner);
                // The winner is expected to get 2000 gold and 510 rank points, and the loser 1500
                // gold and 495 points.
                Assert.Contains("Gameover_MultyWin_HudUI/Result_Gold/Text \"2000\"", winner);
                Assert.Contains("Gameover_MultyWin_HudUI/RankPoint/ColletcPoint \"510\"", winner);
                Assert.Matches("Gameover_MultyWin_HudUI/window/resultGrade/(SSS|SS|S|A|B|D) ", winner);
                Assert.Contains("Gameover_MultyWin_HudUI/WinNLose_text \"패배\"", loser);
                Assert.Contains("Gameover_MultyWin_HudUI/Result_Gold/Text \"1500\"", loser);
                Assert.Contains("Gameover_MultyWin_HudUI/RankPoint/ColletcPoint \"495\"", loser);

                // The loser goes home at once; the winner may pick a new match after 10 seconds.
                b.Do("click Gameover_MultyWin_HudUI/Button_Lobby");
                b.Do("wait 1");
                Assert.Contains("MainMenu_TopCategoryUI/goldList/Text \"3500\"", b.Show());
                a.Do("wait 10");
                a.Do("click Gameover_MultyWin_HudUI/Button_Nextstage");
                a.Do("wait 2");
                string search = a.Show();
                // After the Next button, the winner's top bar holds the pre-battle gold plus 2000,
                // and a new search has begun.
                Assert.Contains("MainMenu_TopCategoryUI/goldList/Text \"" + (gold + 2000) + "\"", search);
                Assert.Contains("MainMenu_searchUI/cancelButton", search);
                // The ready screen's score shows the 510 points just collected.
                Assert.Contains(Ready + "player_score/score \"510\"", search);
            }, a => gold = TakeTheWrathStone(a));
        }

        [Fact]
        public void RematchAfterADrawStartsANewGameForBoth()
        {
            // No hits: a draw, which counts as a loss on both screens, so each may ask for a rematch.
            Fight("ivy", "jon", 0, (a, b) =>
            {
                UntilResult(a, b);
                // Continue asks for a rematch, and the popup's accept confirms it.
                a.Do("click Gameover_MultyWin_HudUI/Button_Continue");
                a.Do("click Popup_CommonUI/AcceptButton");
                Together(a, b, 12);
                foreach (GameHost game in new[] { a, b })
                {
                    string screen = game.Show();
                    Assert.DoesNotContain("Gameover_MultyWin_HudUI", screen);
                    // On both screens the hp is back at its start of 6200, and the first-move
                    // decision is showing again.
                    Assert.Contains("BattleMainHudUI/Player1/hpText \"6200\"", screen);
                    Assert.Contains("OrderDecisionUI", screen);
                }
            });
        }

        [Fact]
        public void WhenTheOtherLeavesAsTheRematchStartsTheFirstMoveIsStillDecidedAndTheBattleBegins()
        {
            // After a draw the first asks for a rematch and is in the new game when the other's tap on Lobby (his game busy until then) comes.
            Fight("kim", "lee", 0, (a, b) =>
            {
                UntilResult(a, b);
                a.Do("click Gameover_MultyWin_HudUI/Button_Continue");
                a.Do("click Popup_CommonUI/AcceptButton");
                // Only a runs for these 12 seconds. b's game does not advance until its Lobby
                // click.
                a.Elapse(12);
                b.Do("click Gameover_MultyWin_HudUI/Button_Lobby");
                a.Do("wait 1");
                Assert.Contains("OrderDecisionUI/scrollBarEnemy1/userName \"lee\"", a.Show());
                // Ten more seconds of a alone end the decision screen, so the battle begins
                // without the other player.
                a.Elapse(10);
                Assert.DoesNotContain("OrderDecisionUI", a.Show());
            });
        }
    }
}
