/*
 * Drives the stone screens of single play through GameHost: each test writes its save files into a
 * new data directory, starts the game on them, clicks through the list, detail, draw and sell
 * screens, and checks both the screen dump and the Base64 save files the game writes back. A path
 * ending in "#n" names the n-th object with that path in the dump, so the list's first row has no
 * suffix and its fourth is "#4".
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class StoneTests
    {
        const string Top = "Canvas/MainMenu_TopCategoryUI/";
        const string Row = "Content/StoneListUIItem";
        const string Detail = "Canvas/MainMenu_StonePhase_DetailUI/";

        static void SaveGold(string dataDir, int gold)
        {
            SinglePlay.SaveUser(dataDir, gold, 100, 1, false);
        }

        // uniqueID 1: Stone of Might x2, 2: Stone of the Wall (rank 3), 3: an I-stone, 4: Stone of Combos (rank 2)
        static void SaveStones(string dataDir)
        {
            // Four distinct uniqueIDs and tableIDs; only the first has stack 2, which the list
            // shows as "x2".
            SinglePlay.Save(dataDir, "stoneData.txt", "{\"Stone\":[" +
                "{\"uniqueID\":1,\"tableID\":101,\"equipGauntletID\":0,\"slot\":0,\"stack\":2}," +
                "{\"uniqueID\":2,\"tableID\":313,\"equipGauntletID\":0,\"slot\":0,\"stack\":1}," +
                "{\"uniqueID\":3,\"tableID\":1000,\"equipGauntletID\":0,\"slot\":0,\"stack\":1}," +
                "{\"uniqueID\":4,\"tableID\":203,\"equipGauntletID\":0,\"slot\":0,\"stack\":1}]}");
        }

        [Fact]
        public void StoneListShowsIStonesFirstThenHighestRankWithStacks()
        {
            string dataDir = GameHost.NewDataDir();
            SaveStones(dataDir);
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                game.Do("click " + Top + "stoneButton");
                string list = game.Show();
                // IndexOf returns -1 for a missing name, so the istone >= 0 check with the chain
                // of < also fails when any row is absent or out of order; the dump is passed as
                // the failure message.
                int istone = list.IndexOf("stoneName \"파괴의 이그나이트\"");
                int rank3 = list.IndexOf("stoneName#2 \"철벽의 돌\"");
                int rank2 = list.IndexOf("stoneName#3 \"연격의 돌\"");
                int rank1 = list.IndexOf("stoneName#4 \"힘의 돌\"");
                Assert.True(istone >= 0 && istone < rank3 && rank3 < rank2 && rank2 < rank1, list);
                Assert.Contains(Row + "/stackCount#4 \"x2\"", list);
                // Stones read from a save show no new marker; a freshly drawn one does, as
                // DrawingAStoneCosts350GoldAndIsSaved checks.
                Assert.DoesNotContain("newIcon", list);
            }
        }

        [Fact]
        public void StoneDetailsShowSellOnlyForOrdinaryStones()
        {
            string dataDir = GameHost.NewDataDir();
            SaveStones(dataDir);
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                game.Do("click " + Top + "stoneButton");
                // Row #4 is the rank-one Stone of Might, an ordinary stone, so its detail offers
                // selling.
                game.Do("click " + Row + "#4");
                string detail = game.Show();
                Assert.Contains(Detail + "name \"힘의 돌\"", detail);
                Assert.Contains(Detail + "explain \"장착하면 기본 공격력이 오른다.\"", detail);
                Assert.Contains(Detail + "script \"작지만 단단한 힘이 깃든 돌.\"", detail);
                Assert.Contains(Detail + "ImageBackNstone [image]", detail);
                Assert.Contains(Detail + "StoneCateText/text \"공격\"", detail);
                Assert.Contains(Detail + "sellButton", detail);
                game.Do("click " + Detail + "closeButton");
                game.Do("wait 0.5");

                game.Do("click " + Row);
                detail = game.Show();
                Assert.Contains(Detail + "name \"파괴의 이그나이트\"", detail);
                Assert.Contains(Detail + "ImageBackIstone [image]", detail);
                Assert.DoesNotContain("sellButton", detail);
            }
        }

        [Fact]
        public void DrawingAStoneCosts350GoldAndIsSaved()
        {
            // A fresh data directory with no user save: the gold goes 2000 - 350 = 1650.
            using (GameHost game = SinglePlay.Start())
            {
                game.Do("click " + Top + "stoneButton");
                game.Do("click creat_stone_frame/createButton");
                string screen = game.Show();
                Assert.Contains(Top + "goldList/Text \"1650\"", screen);
                Assert.Contains(Row + "/newIcon [image]", screen);
                Assert.Contains("MainMenu_StonePhase_GetUI/name", screen);
                // Load decodes the Base64 save, so the new gold and the drawn stone must already
                // be on disk while the game still runs.
                Assert.Contains("\"gold\":1650", SinglePlay.Load(game.DataDir, "userData.txt"));
                Assert.Contains("\"stack\":1", SinglePlay.Load(game.DataDir, "stoneData.txt"));
            }
        }

        [Fact]
        public void DrawingWithoutEnoughGoldOnlyShowsTheMessage()
        {
            string dataDir = GameHost.NewDataDir();
            // 300 is below the 350 a draw costs.
            SaveGold(dataDir, 300);
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                game.Do("click " + Top + "stoneButton");
                game.Do("click creat_stone_frame/createButton");
                string screen = game.Show();
                Assert.Contains("Popup_CommonUI/caution \"골드가 부족합니다.\"", screen);
                Assert.Contains(Top + "goldList/Text \"300\"", screen);
                Assert.DoesNotContain("StoneListUIItem", screen);
                // Nothing was drawn, so no stone save is written at all.
                Assert.False(File.Exists(Path.Combine(dataDir, "stoneData.txt")));
            }
        }

        [Fact]
        public void ARankThreeStoneUnlocksItsAchievement()
        {
            string dataDir = GameHost.NewDataDir();
            // 100000 gold covers all 60 draws (60 x 350 = 21000).
            SaveGold(dataDir, 100000);
            string achievements = Path.Combine(dataDir, "achievements.txt");
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                game.Do("click " + Top + "stoneButton");
                // Draws until the achievement file appears; if 60 draws bring no rank-three stone,
                // ReadAllText below throws on the missing file and the test fails.
                for (int i = 0; i < 60 && !File.Exists(achievements); i++)
                {
                    game.Do("click creat_stone_frame/createButton");
                    string got = game.Show();
                    bool rank3 = got.Contains("GetUI/name \"철벽의 돌\"") || got.Contains("GetUI/name \"" + "집중의 돌\"");
                    // The file must exist exactly when the stone just shown has one of the two
                    // rank-three names, so it is written by the draw that gets one and not before.
                    Assert.Equal(rank3, File.Exists(achievements));
                    game.Do("click MainMenu_StonePhase_GetUI/closeButton");
                    game.Do("wait 0.5");
                }
                Assert.Equal("achievement_get_stone", File.ReadAllText(achievements).Trim());
            }
        }

        [Fact]
        public void SellingTakesOneFromTheStackAndTheLastStoneStaysSold()
        {
            string dataDir = GameHost.NewDataDir();
            // A single Stone of Might with stack 2, so two sales are needed to empty it.
            SinglePlay.Save(dataDir, "stoneData.txt", "{\"Stone\":[{\"uniqueID\":1,\"tableID\":101,\"equipGauntletID\":0,\"slot\":0,\"stack\":2}]}");
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                game.Do("click " + Top + "stoneButton");
                game.Do("click " + Row);
                game.Do("click " + Detail + "sellButton");
                Assert.Contains("MainMenu_StonePhase_SellUI/stone_price/text \"50\"", game.Show());
                game.Do("click MainMenu_StonePhase_SellUI/sellButton");
                game.Do("wait 0.5");
                string screen = game.Show();
                // 2000 + 50 from one sale; the stack of two drops to one, whose counter is empty.
                Assert.Contains(Top + "goldList/Text \"2050\"", screen);
                Assert.Contains(Row + "/stackCount \"\"", screen);
                Assert.DoesNotContain("MainMenu_StonePhase_SellUI", screen);
                Assert.DoesNotContain("MainMenu_StonePhase_DetailUI", screen);

                game.Do("click " + Row);
                game.Do("click " + Detail + "sellButton");
                game.Do("click MainMenu_StonePhase_SellUI/sellButton");
                game.Do("wait 0.5");
                screen = game.Show();
                // The second sale brings 2100 and removes the row, since the stack is gone.
                Assert.Contains(Top + "goldList/Text \"2100\"", screen);
                Assert.DoesNotContain("StoneListUIItem", screen);
            }
            // A new session on the same directory, so the gold and the empty list can only come
            // from what the first session saved.
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                game.Do("click " + Top + "stoneButton");
                string screen = game.Show();
                Assert.Contains(Top + "goldList/Text \"2100\"", screen);
                Assert.DoesNotContain("StoneListUIItem", screen);
            }
        }
    }
}
