using Xunit;

namespace Game.Tests
{
    [Collection("GameServer")]
    public class VersusTests
    {
        const string Ready = "Canvas/MainMenu_VersusPhase_ReadyUI/";

        static void Versus(GameHost game)
        {
            game.Do("click Canvas/MainMenu_TopCategoryUI/versusButton");
            game.Do("wait 0.5");
        }

        static int Point(string screen, string name)
        {
            return int.Parse(System.Text.RegularExpressions.Regex.Match(screen, "OrderDecisionUI/" + name + " \"(\\d+)\"").Groups[1].Value);
        }

        // Both players' games run, half a second each in turn.
        static void Both(GameHost a, GameHost b, int halfSeconds)
        {
            for (int i = 0; i < halfSeconds; i++)
            {
                a.Do("wait 0.5");
                b.Do("wait 0.5");
            }
        }

        [Fact]
        public void RankingAndPlayerDetailsComeFromTheServer()
        {
            using (new ServerProcess())
            {
                using (GameHost first = NetworkTests.Login("ann", "pw"))
                using (GameHost second = NetworkTests.Login("ben", "pw"))
                {
                    Versus(second);
                    string board = second.Show();
                    Assert.Contains(Ready + "rankboard/rankboard_1/user_id \"ann\"", board);
                    Assert.Contains(Ready + "rankboard/rankboard_2/user_id \"ben\"", board);
                    Assert.Contains(Ready + "player_score/player_id \"ben\"", board);
                    Assert.Contains(Ready + "player_score/rank \"2\"", board);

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
                    a.Do("click " + Ready + "readyButton");
                    a.Do("wait 0.5");
                    Assert.Contains("MainMenu_searchUI/cancelButton", a.Show());
                    a.Do("click MainMenu_searchUI/cancelButton");
                    a.Do("wait 0.5");
                    Assert.DoesNotContain("MainMenu_searchUI", a.Show());

                    Versus(b);
                    b.Do("click " + Ready + "readyButton");
                    a.Do("click " + Ready + "readyButton");
                    Both(a, b, 2);
                    string search = a.Show();
                    Assert.Contains("MainMenu_searchUI/matching_emb", search);
                    Assert.Contains("MainMenu_searchUI/cancelButton \"취소\" [button] [not interactable]", search);

                    Both(a, b, 3);
                    string wait = b.Show();
                    Assert.Contains("MainMenu_VersusPhase_WaitUI", wait);
                    Assert.Contains("\"cat\"", wait);
                    Assert.Contains("\"dan\"", wait);

                    Both(a, b, 16);
                    string decisionA = a.Show();
                    string decisionB = b.Show();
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
    }
}
