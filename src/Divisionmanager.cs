/*
 * Routes each player action to one of two places, chosen by MainFrame.Instance.isSinglePlay. The
 * actions are selling, drawing and socketing stones, upgrading the gauntlet, clearing a stage and
 * choosing a character. In single play, FakeServer builds a reply pack and it goes straight back
 * to the calling UI, or to UserInfoTF for a stage clear. The affected local files are then
 * rewritten through ItemManager. Online, only the request goes out through NetworkFrame, with
 * prices and rewards read from local state or tables, and the reply is not handled in this class.
 */
using UnityEngine;

public class DivisionManager : Singleton<DivisionManager>
{
	protected DivisionManager()
	{
	}

	public void Initialization()
	{
		base.Initialization();
	}
	public override void Finalization()
	{
		base.Finalization();
	}

	public void SellStone( MainMenu_StonePhase_SellUI caller, long stoneUniqueID)
	{
		if(MainFrame.Instance.isSinglePlay)
		{
			NetworkCommon.Pack_SellStone pack = Singleton<FakeServer>.Instance.SendSellStone(stoneUniqueID);
			caller.OnRecvSellStone(pack);
			// Saving comes after the caller's OnRecv handler, so the files hold whatever state
			// that handler leaves in UserInfoTF.
			Singleton<ItemManager>.Instance.SaveUserData();
			Singleton<ItemManager>.Instance.SaveStoneData();
		}
		else
		{
			Stone sellstone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(stoneUniqueID);
			// Online, the price sent is the sellPrice of the locally held Stone with that unique
			// ID.
			NetworkFrame.Instance.SendSellStone(stoneUniqueID, sellstone.sellPrice);
		}
	}

	//랜덤 돌 뽑기
	public void GetRandomStone(MainMenu_StonePhase_ListUI caller)
	{
		if(MainFrame.Instance.isSinglePlay)
		{
			NetworkCommon.Pack_GetRandomStone pack = Singleton<FakeServer>.Instance.SendGetRandomStone();
			caller.OnRecvGetRandomStone(pack);
			Singleton<ItemManager>.Instance.SaveUserData();
			Singleton<ItemManager>.Instance.SaveStoneData();
		}
		else
		{
			// 350 is the same draw cost that FakeServer.SendGetRandomStone deducts in single play,
			// and nStoneCount bounds the random table index there.
			NetworkFrame.Instance.SendGetRandomStone(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().nStoneCount, 350);
		}
	}

	//돌 끼우기
	public void SetEquipStone(MainMenu_EquipStonePhase_ListUI caller , long gauntletUniqueID, long srcStoneUniqueID, int slot)
	{
		if(MainFrame.Instance.isSinglePlay)
		{
			NetworkCommon.Pack_EquipStone pack = Singleton<FakeServer>.Instance.SendEquipStone(gauntletUniqueID, srcStoneUniqueID, slot); 
			caller.OnRecvEquipStone(pack);
			// Equipping writes only the stone file; the user and gauntlet files are left as they
			// are.
			Singleton<ItemManager>.Instance.SaveStoneData();
		}
		else
		{
			NetworkFrame.Instance.SendEquipStone(gauntletUniqueID, srcStoneUniqueID, slot);
		}
	}

	public void UpgradeGauntlet(MainMenu_GauntletPhase_UpgradeUI caller, long gauntletUniqueID, int tableID)
	{
		if(MainFrame.Instance.isSinglePlay)
		{
			NetworkCommon.Pack_UpgradeGauntlet pack = Singleton<FakeServer>.Instance.SendUpgradeGauntlet(gauntletUniqueID, tableID);

			// Table IDs of 10 or more unlock the upgrade achievement, and only in single play; the
			// online branch unlocks nothing here.
			if(tableID >= 10)
				Singleton<AchievementsMng>.Instance.UnlockAchievement(Singleton<AchievementsMng>.Instance.UpgradeGauntlet);

			caller.OnRecvUpgradeGauntlet(pack);

			Singleton<ItemManager>.Instance.SaveUserData();
			Singleton<ItemManager>.Instance.SaveEquipGauntletData();
		}
		else
		{
			THGauntletListTable table = Singleton<GTableMng>.Instance.Key2Item<int, THGauntletListTable>(tableID);
			// Online, the upgrade price is read from the row of the target tableID.
			NetworkFrame.Instance.SendUpgradeGauntlet(gauntletUniqueID, tableID, table.upgradePrice);
		}
	}

	//스테이지 클리어
	public void ClearStage(int clearStage)
	{
		if(MainFrame.Instance.isSinglePlay)
		{
			// getIghStone is set on every single-play clear before the pack is built, whatever the
			// stage number.
			Singleton<TFMng>.Instance.GetTF<UserInfoTF>().getIghStone = true;

			NetworkCommon.Pack_ClearStage pack = Singleton<FakeServer>.Instance.SendClearStage(clearStage);
			// SendClearStage returns null for a stage ID with no table row, and that null is
			// passed to OnRecvClearStage as is.
			Singleton<TFMng>.Instance.GetTF<UserInfoTF>().OnRecvClearStage(pack);
			Singleton<ItemManager>.Instance.SaveUserData();
			Singleton<ItemManager>.Instance.SaveStoneData();
		}
		else
		{
			THStageTable stageTable = Singleton<GTableMng>.Instance.Key2Item<int, THStageTable>(clearStage);

			// Online, the gold and stone rewards come from the stage table row and travel with the
			// request.
			NetworkFrame.Instance.SendClearStage(clearStage, stageTable.rewardGold, stageTable.rewardStone);
		}
	}

	//캐릭터 선택
	public void SetSelectChar(MainMenu_CharPhase_DetailUI caller, int actorTableID)
	{
		if(MainFrame.Instance.isSinglePlay)
		{
			NetworkCommon.Pack_SelectChar pack = Singleton<FakeServer>.Instance.SendSelectChar(actorTableID);
			caller.OnRecvSelectChar(pack);
			Singleton<ItemManager>.Instance.SaveUserData();
		}
		else
		{
			NetworkFrame.Instance.SendSelectChar(actorTableID);
		}
	}



}
