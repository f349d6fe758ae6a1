/*
 * Holds the local player's account state: the server-sent UserInfo record, the stone inventory
 * keyed by unique ID, the equipped gauntlet's stone slots, unlocked characters, new-stone markers
 * and rank figures. Server handlers for login, total info, stage clear and ranking replace or
 * update this state, while other code reads and changes it through the gold and stone methods.
 * Equip slots run 1 to MAX_EQUIP_STONE_SLOT for the gauntlet's stone array, plus the special
 * LEFT_ISTONE_SLOT and RIGHT_ISTONE_SLOT. GetBattleGauntletInfo turns that loadout into table IDs
 * for matching packets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using NetworkCommon;

public class UserInfoTF : MonoBehaviour, ITFBase<UserInfoTF>, IMessageListener
{
    /// <summary>
    /// Inventory keyed by each stone's uniqueID; one entry can hold several copies through its
    /// stack count.
    /// </summary>
    private Dictionary<long, Stone> itemStoneList = new Dictionary<long, Stone>();

    public MessageListener Listener { get; private set; }

    public UserInfo userInfo { get; private set; }

    private List<int> newStoneTableID = new List<int>();
    public List<int> openCharTableID = new List<int>();

    // 현재 건틀릿 장착 상태
    public Gauntlet equipGauntlet { get; set; }

    // 소울로드에서 클리어 후 새로 연 스테이지
    public int newStage { get; set; }

    public int nStoneCount { get; set; }

    public int lobbyUIStep { get; set; }

    public int lastOpenStage { get; set; }

    public readonly static int MAX_EQUIP_STONE_SLOT = 10;

    /// <summary>
    /// 해골이스톤을 특별 처리하기 위한 
    /// </summary>
    public readonly static int LEFT_ISTONE_SLOT = 99;
    /// <summary>
    /// Both special slot numbers lie outside 1..MAX_EQUIP_STONE_SLOT, so the equip methods test
    /// them before falling back to the array index.
    /// </summary>
    public readonly static int RIGHT_ISTONE_SLOT = 100;

    public int getClearStone;
    public int getStoneTemp;
    public int getCharacterTemp;

    public int rank;
    public int score;
    public int percent;

    public bool getIghStone;
    public bool showDefenceGuide;

    public int revengeMatch { get; set; }  // 01 : 대기꺼 기존 유저, 02 : 대기꺼 접은 유저, 03 : 신규 유저
    public int huntingGold;

    void Awake()
    {
        Listener = new MessageListener(this);

        userInfo = new UserInfo();
        userInfo.gold = 100000; // 게임 시작 100000 골드

        nStoneCount = 0;
        lobbyUIStep = 0;
        revengeMatch = 0;

        // nStoneCount is the number of stone-list table rows whose type is not 4, counted once on
        // Awake.
        GTable stoneListTable =  Singleton<GTableMng>.Instance.GetTable<THStoneListTable>();
        for (int i = 0; i < stoneListTable.itemCount; i++)
        {
            THStoneListTable stoneListTableData = Singleton<GTableMng>.Instance.Index2Item<THStoneListTable>(i);

            if(stoneListTableData.type != 4)
                nStoneCount += 1;
        }
    }

    void OnDestroy()
    {
        Listener.Finalization();
        Listener = null;
    }
    
    /// <summary>
    /// Server 과의 초기화에 호출.
    /// </summary>
    public void ClearAllData()
    {
        // Only gold and the stone inventory are reset; unlocked characters, new-stone markers and
        // rank figures stay.
        userInfo.gold = 0;
        itemStoneList.Clear();
    }
    
    public void SetUserInfo(UserInfo userInfo)
    {
        this.userInfo = userInfo;
    }

    // 골드가 subGold만큼 더 있는지 체크
    public bool CheckGold(int subGold)
    {
        // True when gold is at least subGold, so 500 gold passes a 500 check. SubGold subtracts
        // without this check.
        return userInfo.gold >= subGold;
    }

    // 돈을 더한다
    public void AddGold(int addGold)
    {
        userInfo.gold += addGold;
    }

    // 돈을 뺀다
    public void SubGold(int subGold)
    {
        userInfo.gold -= subGold;
    }

    // 골드를 갱신한다
    public void UpdateGold(int updateGold)
    {
        userInfo.gold = updateGold;
    }

    // 이스톤 리스트를 얻는다
    public Dictionary<long, Stone> GetStoneList()
    {
        return itemStoneList;
    }

    // 이스톤 개수를 얻는다
    public int GetStoneCount()
    {
        return itemStoneList.Count;
    }

    // uniqueID를 이용한 이스톤 구조체 포인터를 얻는다
    public Stone GetStone(long stoneUniqueID)
    {
        if (itemStoneList.ContainsKey(stoneUniqueID) == false)
        {
            return null;
        }
        return itemStoneList[stoneUniqueID];
    }

    public Stone GetStoneByTableID(int tableID)
    {
        foreach (var pair in itemStoneList)
        {
            // Only stones not mounted on a gauntlet (equipGauntletID 0) match, and the first found
            // in dictionary order is returned.
            if (pair.Value.tableID == tableID && pair.Value.equipGauntletID == 0)
            {
                return pair.Value;
            }
        }

        return null;
    }
    public void AddStoneStack(long stoneUniqueID)
    {
        if (itemStoneList.ContainsKey(stoneUniqueID))
        {
            itemStoneList[stoneUniqueID].stack++;
        }
    }


    // 이스톤을 추가한다
    public void AddStone(Stone stone)
    {
        // Dictionary.Add throws for a uniqueID already present; UpdateStone is the path that
        // accepts existing entries.
        itemStoneList.Add(stone.uniqueID, stone);
    }

    // 이스톤을 갱신한다(Server만 사용할것임)
    public void UpdateStone(Stone stone)
    {
        if (itemStoneList.ContainsKey(stone.uniqueID))
        {
            itemStoneList[stone.uniqueID] = stone;
        }
        else
        {
            AddStone(stone);
        }
    }

    /// <summary>
    /// Unique ID로 이스톤을 하나 지운다
    /// </summary>
    /// <param name="stoneUniqueID"></param>
    /// <returns></returns>
    public bool DeleteStone(long stoneUniqueID)
    {
        // A stacked entry loses one copy (stack 3 becomes 2); an entry at stack 1 or less is
        // removed. Returns false only for an unknown ID.
        if (itemStoneList.ContainsKey(stoneUniqueID) == true)
        {
            if (itemStoneList[stoneUniqueID].stack > 1)
            {
                itemStoneList[stoneUniqueID].stack -= 1;
            }
            else
            {
                itemStoneList.Remove(stoneUniqueID);
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// 인벤토리 슬롯에 안착하고 슬롯에 저장된 uniqueID와 stone type에 알맞은...
    /// </summary>
    /// <param name="stoneUniqueID"></param>
    public void MoveToInven(long stoneUniqueID)
    {
        if (itemStoneList.ContainsKey(stoneUniqueID) == true)
        {
            // Clears the stone's own slot and gauntlet ID; the gauntlet's slot fields are not
            // changed here.
            itemStoneList[stoneUniqueID].slot = 0;
            itemStoneList[stoneUniqueID].equipGauntletID = 0;
        }
    }
    
    /// <summary>
    /// 건틀릿이 장착완료되는 부분에서 건틀릿에 담겨진 이스톤UID정보 뿐만 아니라
    /// </summary>
    public void EquipStone(long stoneUniqueID, int slot)
    {
        // Slots 1..10 write index slot-1 of the gauntlet's array, so slot 1 goes to index 0. 99
        // and 100 write the left and right fields, and any other number is ignored.
        if (slot > 0 && slot <= MAX_EQUIP_STONE_SLOT)
        {
            equipGauntlet.equipStoneUniqueID[slot - 1] = stoneUniqueID;
        }
        else if (slot == LEFT_ISTONE_SLOT)
        {
            equipGauntlet.leftIstone = stoneUniqueID;
        }
        else if (slot == RIGHT_ISTONE_SLOT)
        {
            equipGauntlet.rightIstone = stoneUniqueID;
        }
    }

    /// <summary>
    /// 무기 건틀릿에 장착된 해당 슬롯의 이스톤의 Stone 구조체 리턴. 여기서 INVEN의 있으니
    /// GetEquipStone을 this.GetStone()으로 보내서 리턴.
    /// </summary>
    /// <returns></returns>
    public Stone GetEquipStoneInfo(int slot)
    {
        if(slot == LEFT_ISTONE_SLOT)
        {
            return equipGauntlet.leftIstone <= 0 || itemStoneList.ContainsKey(equipGauntlet.leftIstone) == false ? null : itemStoneList[equipGauntlet.leftIstone];
        }
        else if(slot == RIGHT_ISTONE_SLOT)
        {
            return equipGauntlet.rightIstone <= 0 || itemStoneList.ContainsKey(equipGauntlet.rightIstone) == false ? null : itemStoneList[equipGauntlet.rightIstone];
        }
        // Any slot other than 99 or 100 indexes the array at slot-1. An ID of 0 or below, or one
        // not in the inventory, gives null.
        return equipGauntlet.equipStoneUniqueID[slot - 1] <= 0 || itemStoneList.ContainsKey(equipGauntlet.equipStoneUniqueID[slot - 1]) == false ? null : itemStoneList[equipGauntlet.equipStoneUniqueID[slot - 1]];
    }

    /// <summary>
    /// 무기 건틀릿에 장착된 해당 슬롯의 이스톤의 Stone UIinfomation 리턴. 여기서 INVEN의 있으니
    /// GetEquipStone을 this.GetStone()으로 보내서 리턴.
    /// </summary>
    /// <returns></returns>
    public string GetEquipStoneUIInfomation(int slot)
    {
        if (slot == LEFT_ISTONE_SLOT)
        {
            return equipGauntlet.leftIstone <= 0 || itemStoneList.ContainsKey(equipGauntlet.leftIstone) == false ?
            null : Singleton<StringMng>.Instance.GetString(itemStoneList[equipGauntlet.leftIstone].stoneUIInfo);
        }
        else if (slot == RIGHT_ISTONE_SLOT)
        {
            return equipGauntlet.rightIstone <= 0 || itemStoneList.ContainsKey(equipGauntlet.rightIstone) == false ?
            null : Singleton<StringMng>.Instance.GetString(itemStoneList[equipGauntlet.rightIstone].stoneUIInfo);
        }
        // Same lookup as GetEquipStoneInfo, but returns the StringMng string for the stone's
        // stoneUIInfo.
        return equipGauntlet.equipStoneUniqueID[slot - 1] <= 0 || itemStoneList.ContainsKey(equipGauntlet.equipStoneUniqueID[slot - 1]) == false ?
            null : Singleton<StringMng>.Instance.GetString(itemStoneList[equipGauntlet.equipStoneUniqueID[slot - 1]].stoneUIInfo);
    }

    public void AddOpenChar(int tableID)
    {
        // Each character table ID is kept at most once.
        if (!openCharTableID.Contains(tableID))
        {
            openCharTableID.Add(tableID);
        }
    }

    public bool isOpenChar(int tableID)
    {
        if (openCharTableID.Contains(tableID))
        {
            return true;
        }

        return false;
    }

    public void AddNewStoneIcon(int tableID)
    {
        // Unlike openCharTableID, duplicates are kept here; isNewStoneIcon only checks presence.
        newStoneTableID.Add(tableID);
    }

    public bool isNewStoneIcon(int tableID)
    {
        return newStoneTableID.Contains(tableID);
    }

    public void ClearNewStoneIcon()
    {
        newStoneTableID.Clear();
    }

    public void SendClearStage(int clearStage)
    {
        // Only a stage past lastClearMap can open a new map, and only when no row exists for
        // clearStage + 1. Clearing 305 with no 306 sets newStage to 305 / 100 + 1 = 4.
        if (userInfo.lastClearMap < clearStage)
        {
            THStageTable nextstageTable = Singleton<GTableMng>.Instance.Key2Item<int, THStageTable>(clearStage + 1);
            if(nextstageTable == null)
            {
                newStage = (clearStage / 100) + 1;
            }
        }

        // 샹태만 서버로 보낸다

        DivisionManager.Instance.ClearStage(clearStage);
    }

    public void InitClearMap()
    {
        // Resets progress and the tutorial flag, sets a PlayerPrefs entry to 0 and saves through
        // ItemManager.
        userInfo.lastClearMap = 100;
        userInfo.tutorialClear = false;
        PlayerPrefs.SetInt("DovermannName", 0);
        Singleton<ItemManager>.Instance.SaveUserData();
    }

    public NetworkCommon.BattleGauntletInfo GetBattleGauntletInfo()
    {
        NetworkCommon.BattleGauntletInfo gauntletInfo = new NetworkCommon.BattleGauntletInfo();

        // Unique IDs become table IDs. A slot that is empty, or that holds a stone missing from
        // the inventory, keeps BattleGauntletInfo's default.
        gauntletInfo.gauntletID = equipGauntlet.tableID;

        if (equipGauntlet.leftIstone > 0)
        {
            Stone stoneInfo = GetStone(equipGauntlet.leftIstone);
            if (stoneInfo != null)
            {
                gauntletInfo.leftIstone = stoneInfo.tableID;
            }
        }

        if (equipGauntlet.rightIstone > 0)
        {
            Stone stoneInfo = GetStone(equipGauntlet.rightIstone);
            if (stoneInfo != null)
            {
                gauntletInfo.rightIstone = stoneInfo.tableID;
            }
        }

        // Index i is read as 1-based slot i + 1 through GetEquipStoneInfo.
        for (int i = 0; i < equipGauntlet.equipStoneUniqueID.Length; i++)
        {
            Stone stoneInfo = GetEquipStoneInfo(i + 1);
            if (stoneInfo != null)
            {
                gauntletInfo.stoneIDs[i] = stoneInfo.tableID;
            }
        }

        return gauntletInfo;
    }
    #region Network Function
    [ProtocolMethod(eCommand.AckLogin, eMethodSequence.First)]
    private void OnRecvLogin(Pack_Login login)
    {
        // Clearing drops the previous stones before the server's UserInfo replaces the record.
        ClearAllData();
        userInfo = login.userinfo;
    }

    [ProtocolMethod(eCommand.AckGetTotalInfo, eMethodSequence.First)]
    private void OnRecvGetTotalInfo(Pack_GetTotalInfo totalInfo)
    {
        Singleton<ItemManager>.Instance.LoadGauntletServer(totalInfo.gauntlets);
        Singleton<ItemManager>.Instance.LoadStoneServer(totalInfo.stones);
    }

    [ProtocolMethod(eCommand.AckClearMap, eMethodSequence.First)]
    public void OnRecvClearStage(Pack_ClearStage clearStageMap)
    {
        // 획득한 스투 게이트와
        // 획득한 돈을 설정한다
        // 현재 클리어한 스테이지를 설정한다

        if (clearStageMap.stone != null &&
            clearStageMap.stone.uniqueID > 0)
        {
            // Newness is decided before UpdateStoneServer, since after the update the table ID
            // would already be in the inventory.
            bool isNew = true;
            List<KeyValuePair<long, Stone>> stoneList = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStoneList().ToList();

            foreach (var item in stoneList)
            {
                if(item.Value.tableID == clearStageMap.stone.tableID)
                {
                    isNew = false;
                    break;
                }
            }

            Singleton<ItemManager>.Instance.UpdateStoneServer(clearStageMap.stone);
            if(isNew)
            {
                AddNewStoneIcon(clearStageMap.stone.tableID);
                Singleton<TFMng>.Instance.GetTF<UserInfoTF>().getClearStone = clearStageMap.stone.tableID;
            }
        }

        // Gold is set to the server's total, not increased by it.
        Singleton<TFMng>.Instance.GetTF<UserInfoTF>().UpdateGold(clearStageMap.gold);

        // A lastClearMap of 0 or below leaves local progress unchanged.
        if (clearStageMap.lastClearMap > 0)
        {
            userInfo.lastClearMap = clearStageMap.lastClearMap;
        }
    }

    [ProtocolMethod(eCommand.AckRankInfo, eMethodSequence.First)]
    public void OnRecvRankingInfo(Pack_RankingInfo rankingInfo)
    {
        rank = rankingInfo.myRank;
        score = rankingInfo.myPoint;
        // Whole-percent win rate, truncated: 3 wins and 1 loss give 75, 2 and 1 give 66, and no
        // games give 0 with no division.
        percent = rankingInfo.myWin + rankingInfo.myLose != 0 ? (int)((float)rankingInfo.myWin / (float)(rankingInfo.myWin + rankingInfo.myLose) * 100) : 0; 
    }
    #endregion
}
