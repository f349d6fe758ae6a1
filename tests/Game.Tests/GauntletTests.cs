/*
 * Checks the lobby's gauntlet and stone screens against the save files. SaveGame writes a user
 * with the given gold and one gauntlet, uniqueID 77, which the stone records point to through
 * equipGauntletID. Each test then starts the game on that folder, clicks through the menus and
 * reads both the screen and the files the game writes back. Some tests start a second host on the
 * same folder to see that changes were kept. Achievement checks read achievements.txt in the data
 * folder, where Social.ReportProgress appends each achievement ID once.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class GauntletTests
    {
        const string Top = "Canvas/MainMenu_TopCategoryUI/";
        const string Item = "Content/GauntletListUIItem/Image/";
        const string Equip = "MainMenu_EquipStonePhase_ListUI/";
        /// <summary>
        /// A "#n" after a name picks the n-th object on that path and the bare name picks the
        /// first, as Row + "#3" and stackCount#3 below do.
        /// </summary>
        const string Row = "Content/StoneListUIItem";

        /// <summary>
        /// A second call before a new host starts gives that host new gold and a new grade, as the
        /// gold test does with its second run.
        /// </summary>
        static void SaveGame(string dataDir, int gold, int gauntlet)
        {
            SinglePlay.SaveUser(dataDir, gold, 100, 1, false);
            SinglePlay.Save(dataDir, "gauntletData.txt", "{\"Gauntlet\":[{\"uniqueID\":77,\"tableID\":" + gauntlet + ",\"equipCharacter\":1}]}");
        }

        [Fact]
        public void GauntletListShowsTheCurrentAndNextGrade()
        {
            // With no folder given, the game is new and has 2000 gold, as LobbyTests shows.
            using (GameHost game = SinglePlay.Start())
            {
                game.Do("click " + Top + "gauntletButton");
                string list = game.Show();
                Assert.Contains(Item + "Text \"낡은 건틀릿\"", list);
                Assert.Contains(Item + "level \"level 1\"", list);
                Assert.Contains(Item + "atk_stat_txt \"10\"", list);
                Assert.Contains(Item + "equipButton/equipButton \"Equip Stones\" [button]", list);
                // The second row is the next grade. Each button appears once with no "#2" copy, so
                // only one row carries them.
                Assert.Contains(Item + "level#2 \"level 2\"", list);
                Assert.Contains(Item + "equipButton/upgradeButton \"Upgrade\" [button]", list);
                Assert.DoesNotContain("upgradeButton#2", list);
                Assert.DoesNotContain("equipButton/equipButton#2", list);
            }
        }

        [Fact]
        public void UpgradeTakesThePriceAndRaisesTheGrade()
        {
            using (GameHost game = SinglePlay.Start())
            {
                game.Do("click " + Top + "gauntletButton");
                game.Do("click " + Item + "equipButton/upgradeButton");
                // The detail shows the 500-gold price before the upgrade is confirmed.
                Assert.Contains("GauntletPhase_DetailUI/goldinfo/text \"500\"", game.Show());
                game.Do("click MainMenu_GauntletPhase_UpgradeUI/GauntletPhase_DetailUI/upgradeButton");
                game.Do("wait 0.5");
                string screen = game.Show();
                // 2000 - 500 = 1500, and grade 1 becomes grade 2.
                Assert.Contains(Top + "goldList/Text \"1500\"", screen);
                Assert.Contains("MainMenu_GauntletPhase_UpSuccesUI/GauntletPhase_DetailUI/name \"청동 건틀릿\"", screen);
                Assert.Contains(Item + "level \"level 2\"", screen);
                // Both files are already written while the game runs, not only when it quits.
                Assert.Contains("\"tableID\":2", SinglePlay.Load(game.DataDir, "gauntletData.txt"));
                Assert.Contains("\"gold\":1500", SinglePlay.Load(game.DataDir, "userData.txt"));
            }
        }

        [Fact]
        public void UpgradeWithoutGoldShowsTheMessageAndTheTopGradeUnlocksItsAchievement()
        {
            string dataDir = GameHost.NewDataDir();
            // 100 gold is below the 500 price, so the game shows a caution and the gold and level
            // stay as they were.
            SaveGame(dataDir, 100, 1);
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                game.Do("click " + Top + "gauntletButton");
                game.Do("click " + Item + "equipButton/upgradeButton");
                game.Do("click MainMenu_GauntletPhase_UpgradeUI/GauntletPhase_DetailUI/upgradeButton");
                string screen = game.Show();
                Assert.Contains("Popup_CommonUI/caution \"골드가 부족합니다.\"", screen);
                Assert.Contains(Top + "goldList/Text \"100\"", screen);
                Assert.Contains(Item + "level \"level 1\"", screen);
            }
            // Same folder, now with 20000 gold and grade 9. The last upgrade costs 13000, leaving
            // 7000. Equal after Trim means the file holds this one ID and no other achievement.
            SaveGame(dataDir, 20000, 9);
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                game.Do("click " + Top + "gauntletButton");
                game.Do("click " + Item + "equipButton/upgradeButton");
                game.Do("click MainMenu_GauntletPhase_UpgradeUI/GauntletPhase_DetailUI/upgradeButton");
                Assert.Contains(Top + "goldList/Text \"7000\"", game.Show());
                Assert.Equal("achievement_upgrade_gauntlet", File.ReadAllText(Path.Combine(dataDir, "achievements.txt")).Trim());
            }
        }

        [Fact]
        public void ResetGivesANewFirstGradeGauntlet()
        {
            string dataDir = GameHost.NewDataDir();
            // Grade 5 in this save is shown as level 5.
            SaveGame(dataDir, 2000, 5);
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                game.Do("click " + Top + "gauntletButton");
                Assert.Contains(Item + "level \"level 5\"", game.Show());
                game.Do("click MainMenu_GauntletPhase_ListUI/resetButton");
                Assert.Contains(Item + "level \"level 1\"", game.Show());
                string saved = SinglePlay.Load(dataDir, "gauntletData.txt");
                Assert.Contains("\"tableID\":1", saved);
                // The reset writes a new gauntlet record instead of changing record 77.
                Assert.DoesNotContain("\"uniqueID\":77", saved);
            }
        }

        [Fact]
        public void EquippingStonesFromTheirDetails()
        {
            string dataDir = GameHost.NewDataDir();
            SaveGame(dataDir, 2000, 6);
            // 1: Stone of Might x3 (attack), 2: an I-stone, 3: Stone of Patience (defence), 4: Stone of Combos (attack)
            SinglePlay.Save(dataDir, "stoneData.txt", "{\"Stone\":[" +
                "{\"uniqueID\":1,\"tableID\":101,\"equipGauntletID\":0,\"slot\":0,\"stack\":3}," +
                "{\"uniqueID\":2,\"tableID\":1000,\"equipGauntletID\":0,\"slot\":0,\"stack\":1}," +
                "{\"uniqueID\":3,\"tableID\":107,\"equipGauntletID\":0,\"slot\":0,\"stack\":1}," +
                "{\"uniqueID\":4,\"tableID\":203,\"equipGauntletID\":0,\"slot\":0,\"stack\":1}]}");
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                game.Do("click " + Top + "stoneButton");
                // The list order differs from the file order: row 3 is the stack of three, which
                // later drops to x2.
                game.Do("click " + Row + "#3");
                game.Do("click MainMenu_StonePhase_DetailUI/equipButton");
                game.Do("wait 0.5");
                string slots = game.Show();
                // With that stone chosen, a notice marks slot 1 as a fit but not slot 4, and slot
                // 7 shows a lock on this grade-6 gauntlet.
                Assert.Contains(Equip + "Gauntlet_back/stone_slot1/stone_slot_notice [image]", slots);
                Assert.DoesNotContain("stone_slot4/stone_slot_notice", slots);
                Assert.Contains(Equip + "Gauntlet_back/stone_slot7/stone_slot_lock [image]", slots);

                // An unfitting slot and the I-stone slot both give the same caution, and
                // AcceptButton closes it before the next click.
                game.Do("click " + Equip + "Gauntlet_back/stone_slot4");
                Assert.Contains("Popup_CommonUI/caution \"이 슬롯에는 장착할 수 없는 보석입니다.\"", game.Show());
                game.Do("click Popup_CommonUI/AcceptButton");
                game.Do("click " + Equip + "Gauntlet_info/Left_Istone/Left_Istone_slot");
                Assert.Contains("Popup_CommonUI/caution \"이 슬롯에는 장착할 수 없는 보석입니다.\"", game.Show());
                game.Do("click Popup_CommonUI/AcceptButton");

                // An empty fitting slot asks for confirmation before equipping.
                game.Do("click " + Equip + "Gauntlet_back/stone_slot1");
                Assert.Contains("Popup_CommonUI/caution \"이 슬롯에 보석을 장착하시겠습니까?\"", game.Show());
                game.Do("click Popup_CommonUI/AcceptButton");
                game.Do("wait 0.5");
                // One stone of the three is equipped, so the stack shows x2.
                Assert.Contains(Row + "/stackCount#3 \"x2\"", game.Show());

                game.Do("click " + Row + "#2");
                game.Do("click MainMenu_StonePhase_DetailUI/equipButton");
                game.Do("wait 0.5");
                // Slot 1 is taken now, so this opens the trade screen, with the equipped stone as
                // before and row 2's stone as after.
                game.Do("click " + Equip + "Gauntlet_back/stone_slot1");
                string trade = game.Show();
                Assert.Contains("MainMenu_StonePhase_Change_trade/before/name/text \"힘의 돌\"", trade);
                Assert.Contains("MainMenu_StonePhase_Change_trade/after/name/text \"연격의 돌\"", trade);
                game.Do("click MainMenu_StonePhase_Change_trade/changeButton");
                game.Do("wait 0.5");
                string list = game.Show();
                // The swapped-out stone rejoins its stack at x3 and the newly equipped one leaves
                // the list, so the list shows only stones that are not equipped.
                Assert.Contains(Row + "/stoneName#2 \"힘의 돌\"", list);
                Assert.Contains(Row + "/stackCount#2 \"x3\"", list);
                Assert.DoesNotContain("\"연격의 돌\"", list);

                // The first row is the I-stone, which goes into the left I-stone slot; the file
                // saves it as slot 99.
                game.Do("click " + Row);
                game.Do("click MainMenu_StonePhase_DetailUI/equipButton");
                game.Do("wait 0.5");
                game.Do("click " + Equip + "Gauntlet_info/Left_Istone/Left_Istone_slot");
                game.Do("click Popup_CommonUI/AcceptButton");
                game.Do("wait 0.5");
                game.Do("click MainMenu_StonePhase_ListUI/closeButton");
            }
            // The file is read after the host has quit, so it holds what the game wrote by then.
            string saved = SinglePlay.Load(dataDir, "stoneData.txt");
            // Stone 4 now sits in slot 1 of gauntlet 77.
            Assert.Contains("\"uniqueID\":4,\"tableID\":203,\"equipGauntletID\":77,\"slot\":1", saved);
            Assert.Contains("\"tableID\":1000,\"equipGauntletID\":77,\"slot\":99", saved);
            // A new host on the folder loads the equipment back into the slot view.
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                game.Do("click " + Top + "gauntletButton");
                game.Do("click " + Item + "equipButton/equipButton");
                game.Do("wait 0.5");
                string slots = game.Show();
                Assert.Contains(Equip + "Gauntlet_info/skill_info/skill_info1/stone_name \"연격의 돌\"", slots);
                Assert.Contains(Equip + "Gauntlet_info/Left_Istone/Left_Istone_title \"파괴의 이그나이트\"", slots);
            }
        }

        [Fact]
        public void FillingEverySlotUnlocksItsAchievement()
        {
            string dataDir = GameHost.NewDataDir();
            // Grade 10 is the top grade.
            SaveGame(dataDir, 2000, 10);
            // every slot of the top gauntlet filled but slot 10; Stone of Focus (309) waits in the inventory
            string stones = "";
            // These are the table IDs for slots 1 to 9 in order, and each stone's uniqueID equals
            // its slot.
            int[] tableIDs = { 101, 203, 101, 107, 208, 313, 116, 112, 114 };
            for (int slot = 1; slot <= 9; slot++)
                stones += "{\"uniqueID\":" + slot + ",\"tableID\":" + tableIDs[slot - 1] + ",\"equipGauntletID\":77,\"slot\":" + slot + ",\"stack\":1},";
            // I-stones fill slots 99 and 100, and stone 30 is the only stone not equipped.
            SinglePlay.Save(dataDir, "stoneData.txt", "{\"Stone\":[" + stones +
                "{\"uniqueID\":20,\"tableID\":1000,\"equipGauntletID\":77,\"slot\":99,\"stack\":1}," +
                "{\"uniqueID\":21,\"tableID\":1001,\"equipGauntletID\":77,\"slot\":100,\"stack\":1}," +
                "{\"uniqueID\":30,\"tableID\":309,\"equipGauntletID\":0,\"slot\":0,\"stack\":1}]}");
            string achievements = Path.Combine(dataDir, "achievements.txt");
            using (GameHost game = SinglePlay.Start(dataDir))
            {
                game.Do("click " + Top + "gauntletButton");
                game.Do("click " + Item + "equipButton/equipButton");
                game.Do("wait 0.5");
                // The order is: choose empty slot 10, then the first list row, then equip from
                // that stone's detail.
                game.Do("click " + Equip + "Gauntlet_back/stone_slot10");
                game.Do("click " + Row);
                // No file exists yet, because nothing unlocked an achievement before the last slot
                // was filled.
                Assert.False(File.Exists(achievements));
                game.Do("click MainMenu_StonePhase_DetailUI/equipButton");
                // Filling slot 10 leaves no slot empty and reports exactly this one ID.
                Assert.Equal("achievement_equip_stone", File.ReadAllText(achievements).Trim());
            }
        }
    }
}
