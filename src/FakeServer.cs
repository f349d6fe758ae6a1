/*
 * Builds the reply packs a server would send, from the local UserInfoTF state and the game tables,
 * so single play can feed the same OnRecv handlers as online play. Gold in every pack is the new
 * total (current gold plus or minus the change), not a delta. CreateStone is shared by the draw,
 * equip and stage-clear replies. It either stacks onto an owned stone or mints a new unique ID.
 * The packs are applied to UserInfoTF by their callers, not here.
 */
using UnityEngine;

public class FakeServer : Singleton<FakeServer> {

	protected FakeServer()
	{
	}
	public override void Initialization()
	{
		base.Initialization();
	}
	
	public override void Finalization()
	{
		base.Finalization();
	}

	/// <summary>
	/// If the player already owns a stone of this table and Equip is false, the reply reuses its
	/// unique ID with the stack raised by one, e.g. stack 2 becomes 3. Otherwise a fresh ID from
	/// 400000 to 499998 is drawn (Unity's int Random.Range excludes the max), redrawn while
	/// GetStone finds it taken, and the stack starts at 1.
	/// </summary>
	public NetworkCommon.StoneInfo CreateStone(int tableID, bool Equip)
	{
		NetworkCommon.StoneInfo stoneInfo = new NetworkCommon.StoneInfo();
		stoneInfo.tableID = tableID;

		Stone ownedStone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStoneByTableID(tableID);

		if (ownedStone != null && !Equip)
		{
			stoneInfo.uniqueID = ownedStone.uniqueID;
			stoneInfo.stack = ownedStone.stack;
			stoneInfo.stack++;
			return stoneInfo;
		}

		int uniqueID = Random.Range(400000, 499999);

		bool complete = false;
		while (!complete)
		{
			complete = true;

			if (Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(uniqueID) != null)
			{
				complete = false;
				uniqueID = Random.Range(400000, 499999);
			}
		}

		stoneInfo.uniqueID = uniqueID;
		stoneInfo.stack = 1;

		return stoneInfo;
	}

	
	public NetworkCommon.Pack_GetRandomStone SendGetRandomStone()
	{
		GTable stonetable = Singleton<GTableMng>.Instance.GetTable<THStoneListTable>();
		// The random index runs from 0 to nStoneCount - 1 and is mapped by position to a stone
		// table key, so nStoneCount must not exceed the table's row count.
		int tableID = stonetable.Index2Key<int>(Random.Range(0, Singleton<TFMng>.Instance.GetTF<UserInfoTF>().nStoneCount));

		NetworkCommon.Pack_GetRandomStone pack = new NetworkCommon.Pack_GetRandomStone();
		pack.stone = CreateStone(tableID, false);
		// Gold after the draw is current gold minus 350, e.g. 2000 becomes 1650.
		pack.gold = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.gold - 350;

		return pack;
	}
	

	public NetworkCommon.Pack_SellStone SendSellStone(long stoneUniqueID)
	{
		Stone sellstoneInfo = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(stoneUniqueID);

		NetworkCommon.Pack_SellStone pack = new NetworkCommon.Pack_SellStone();

		// An unknown stone ID yields a pack left at its default field values.
		if (sellstoneInfo != null)
		{
			pack.deleteUniqueID = stoneUniqueID;
			pack.gold = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.gold + sellstoneInfo.sellPrice;
		}

		return pack;
	}

	public NetworkCommon.Pack_EquipStone SendEquipStone(long gauntletUniqueID, long srcStoneUniqueID, int slot)
	{
		Stone srcStone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(srcStoneUniqueID);

		NetworkCommon.Pack_EquipStone pack = new NetworkCommon.Pack_EquipStone();

		if (srcStone != null)
		{
			Stone equipedStone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(slot);
			// overwriteUniqueID tells the receiver which stone currently occupies the target slot.
			if (equipedStone != null)
			{
				//기존에 장착 돌 지우기 메세지 사인처리에 사용
				pack.overwriteUniqueID = equipedStone.uniqueID;
			}

			Stone srcStoneInfo = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(srcStoneUniqueID);
			// With a stack above 1, the pack carries the source ID in deleteUniqueID plus a
			// freshly minted single stone (Equip true forces a new ID). A lone stone is sent with
			// its own info.
			if (srcStoneInfo != null && srcStoneInfo.stack > 1)
			{
				pack.deleteUniqueID = srcStoneUniqueID;
				pack.stone = CreateStone(srcStoneInfo.tableID, true);
			}
			else
			{
				pack.stone = srcStoneInfo.GetStoneInfo();
			}

			pack.stone.equipGauntletID = gauntletUniqueID;
			pack.stone.slot = slot;
		}

		return pack;
	}

	public NetworkCommon.Pack_UpgradeGauntlet SendUpgradeGauntlet(long gauntletUniqueID, int tableID)
	{
		// The price is read from the row one past the equipped gauntlet's table ID, not from the
		// tableID argument. For example, equipped 5 charges row 6's upgradePrice. tableID only
		// becomes the new gauntlet's table ID.
		THGauntletListTable table = Singleton<GTableMng>.Instance.Key2Item<int, THGauntletListTable>(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.tableID + 1);

		NetworkCommon.Pack_UpgradeGauntlet pack = new NetworkCommon.Pack_UpgradeGauntlet();
		
		pack.gauntlet = new NetworkCommon.GauntletInfo();
		pack.gauntlet.uniqueID = gauntletUniqueID;
		pack.gauntlet.tableID = tableID;
		pack.gold = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.gold - table.upgradePrice;
		
		return pack;
	}
	
	//스테이지 클리어 
	public NetworkCommon.Pack_ClearStage SendClearStage(int lastClearMap)
	{
		THStageTable stageTable = Singleton<GTableMng>.Instance.Key2Item<int, THStageTable>(lastClearMap);

		if(stageTable == null)
		{
			return null;
		}
		
		NetworkCommon.Pack_ClearStage pack = new NetworkCommon.Pack_ClearStage();
		// The new total is current gold plus GetRewardGold(rewardGold) plus huntingGold, and it is
		// added on first clears and repeats alike.
		pack.gold = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.gold + GameFrame.Instance.GetRewardGold(stageTable.rewardGold) + Singleton<TFMng>.Instance.GetTF<UserInfoTF>().huntingGold;

		// Only a stage beyond lastClearMap advances it and grants the stage's stone. A repeat
		// sends lastClearMap 0 and no stone.
		if (Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.lastClearMap < lastClearMap)
		{
			pack.lastClearMap = lastClearMap;
			if(stageTable.rewardStone > 0)		pack.stone = CreateStone(stageTable.rewardStone, false);
		}
		else
		{
			pack.lastClearMap = 0;
		}
		
		return pack;
	}

	//Hero 선택
	public NetworkCommon.Pack_SelectChar SendSelectChar(int actorTableID)
	{
		NetworkCommon.Pack_SelectChar pack = new NetworkCommon.Pack_SelectChar();
		pack.actorTableID = actorTableID;
		return pack;
	}
}
