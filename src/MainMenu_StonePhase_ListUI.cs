/*
 * Lists the player's unequipped stones and lets them buy a random new one. OpenUI records the slot
 * the list serves, and RefreshList turns that slot into a type filter. RefreshList sorts stones by
 * rank from high to low and adds one item per stone that passes. The create button checks gold and
 * asks DivisionManager for a random stone. The AckGetRandomStone handler stores the stone, the
 * gold and a new-stone mark, then rebuilds the list and opens the get screen. Closing clears the
 * new-stone marks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using NetworkCommon;

public class MainMenu_StonePhase_ListUI : UISingleBase, NetworkCommon.IMessageListener
{
    /// <summary>
    /// Slots 1–3 take attack stones, 4–6 defence and 7–9 util; RefreshList sends slots at or above
    /// UserInfoTF.LEFT_ISTONE_SLOT to Istones first.
    /// </summary>
    public readonly static int MAX_ATTACK_SLOT = 3;
    public readonly static int MAX_DEFENCE_SLOT = 6;
    public readonly static int MAX_UTIL_SLOT = 9;
    ScrollViewContent contentBase;

	private int equipStoneSlot;
    Image createStoneFrame;

    private enum ShowType
    {
        All,
        attackStone,
        defenceStone,
        utilStone,
        Istone,
        allStone,
    }

    /// <summary>
    /// Created in Awake around this object; finalized and cleared in OnDestroy.
    /// </summary>
    public MessageListener Listener
    {
        get;
        private set;
    }

    private void OnDestroy()
    {
        base.OnDestroy();

        if (Listener != null)
        {
            Listener.Finalization();
            Listener = null;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        Listener = new MessageListener(this);

        contentBase = GetUIComponent<ScrollViewContent>("scrollView/Viewport/Content");

        createStoneFrame = GetUIComponent<Image>("creat_stone_frame");
    }

    /// <summary>
    /// Slot 0 is browse mode, with the create frame shown. A positive slot means a stone is being
    /// chosen for that slot, and creation is hidden.
    /// </summary>
    public void OpenUI(int equipStoneSlot = 0)
    {
        base.OpenUI();

        this.equipStoneSlot = equipStoneSlot;

        if (equipStoneSlot > 0)
        {
            createStoneFrame.gameObject.SetActive(false);
        }
        else
        {
            createStoneFrame.gameObject.SetActive(true);
        }

        RefreshList();
    }

    /// <summary>
    /// Items are dropped whenever the screen is disabled, so each opening rebuilds the list from
    /// current data.
    /// </summary>
    void OnDisable()
    {
        contentBase.RemoveAll();
    }

    public void RefreshList()
    {
        if (contentBase)
        {
            contentBase.RemoveAll();
        }

        // Stays 0 when there is no slot or the slot is empty. The table-row exclusion below then
        // drops only stones whose tableID is 0.
        int equipTableID = 0;

        if (equipStoneSlot > 0)
        {
            Stone uniqueStone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(equipStoneSlot);
            if (uniqueStone != null)
            {
                equipTableID = uniqueStone.tableID;
            }
        }

		// The checks run in order, so the Istone range wins. For example, slot 5 below
		// LEFT_ISTONE_SLOT is over 3 and at most 6, so it gives defenceStone. A slot equal to
		// MAX_EQUIP_NSTONE_SLOT gives allStone, and anything else, including 0, stays All.
		ShowType type = ShowType.All;
		if (equipStoneSlot > 0 && equipStoneSlot >= UserInfoTF.LEFT_ISTONE_SLOT)
		{
			type = ShowType.Istone;
		}
		else if (equipStoneSlot > 0 && equipStoneSlot <= MAX_ATTACK_SLOT)
		{
			type = ShowType.attackStone;
		}
		else if (equipStoneSlot > MAX_ATTACK_SLOT && equipStoneSlot <= MAX_DEFENCE_SLOT)
		{
			type = ShowType.defenceStone;
		}
		else if (equipStoneSlot > MAX_DEFENCE_SLOT && equipStoneSlot <= MAX_UTIL_SLOT)
		{
			type = ShowType.utilStone;
		}
        else if(equipStoneSlot == MainMenu_EquipStonePhase_ListUI.MAX_EQUIP_NSTONE_SLOT)
        {
            type = ShowType.allStone;
        }

        var stones = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStoneList().ToList();

        // The comparer sorts descending by rank. List.Sort is not stable, so the order among equal
        // ranks is not fixed.
        stones.Sort((pair1, pair2) => pair2.Value.rank.CompareTo(pair1.Value.rank));

        // All mode uses two passes so that type 4 stones come first and the rest follow, each
        // group still in rank order.
        if (type == ShowType.All)
        {
            foreach (var pair in stones)
            {
                if (pair.Value.type != 4)
                {
                    continue;
                }

                // A stone is listed only when it is on no gauntlet and is not the same table entry
                // as the slot's current stone.
                if (pair.Value.equipGauntletID == 0 && equipTableID != pair.Value.tableID)
                {
                    var item = contentBase.AddItem<StoneListUIItem>();
                    item.SetItem(pair.Key, pair.Value.stack, equipStoneSlot);
                }
            }

            foreach (var pair in stones)
            {
                if (pair.Value.type == 4)
                {
                    continue;
                }

                if (pair.Value.equipGauntletID == 0 && equipTableID != pair.Value.tableID)
                {
                    var item = contentBase.AddItem<StoneListUIItem>();
                    item.SetItem(pair.Key, pair.Value.stack, equipStoneSlot);
                }
            }
        }
        else
        {
            foreach (var pair in stones)
            {
                // allStone skips only type 4; each other filter skips every type but its own.
                if (type == ShowType.allStone && pair.Value.type == 4)
                {
                    continue;
                }
				if (type == ShowType.attackStone && pair.Value.type !=  1)
				{
					continue;
				}
				if (type == ShowType.defenceStone && pair.Value.type !=  2)
				{
					continue;
				}
				if (type == ShowType.utilStone && pair.Value.type !=  3)
				{
					continue;
				}
				if (type == ShowType.Istone && pair.Value.type !=  4)
				{
					continue;
				}

                if (pair.Value.equipGauntletID == 0 && equipTableID != pair.Value.tableID)
                {
                    var item = contentBase.AddItem<StoneListUIItem>();
                    item.SetItem(pair.Key, pair.Value.stack, equipStoneSlot);
                }
            }
        }

        // Refreshes the top bar's gold after every rebuild, including the one after a purchase.
        Singleton<UIMng>.Instance.FindUI<MainMenu_TopCategoryUI>().UpdateGold();
    }

    public void CloseUI()
    {
        // Clears the new-stone marks before the base close, so they are dropped whenever this list
        // closes.
        Singleton<TFMng>.Instance.GetTF<UserInfoTF>().ClearNewStoneIcon();
        base.CloseUI();
    }

    public void OnButtonClose()
    {
        if (equipStoneSlot == 0)
        {
            // The top category buttons are refreshed only when closing from browse mode.
            Singleton<UIMng>.Instance.FindUI<MainMenu_TopCategoryUI>().RefreshButtonState();
        }
        CloseUI();
    }

    public void OnButtonCreateStone()
    {
        // The check uses a price of 350 gold. If the player lacks it, popup string 700044 is shown
        // and no request is sent.
        if (Singleton<TFMng>.Instance.GetTF<UserInfoTF>().CheckGold(350) == false)
        {
            Popup_CommonUI popup = Singleton<UIMng>.Instance.FindUI<Popup_CommonUI>();
            popup.OpenUI(Singleton<StringMng>.Instance.GetString(700044), false);
            return;
        }

        Singleton<DivisionManager>.Instance.GetRandomStone(this);
    }

    [NetworkCommon.ProtocolMethod(NetworkCommon.eCommand.AckGetRandomStone, NetworkCommon.eMethodSequence.First)]
    public void OnRecvGetRandomStone(NetworkCommon.Pack_GetRandomStone randomStone)
    {
        // Marks the stone new, stores it, and sets gold to the server's value. It then rebuilds
        // the list so that the stone appears and shows it on the get screen.
        Singleton<TFMng>.Instance.GetTF<UserInfoTF>().AddNewStoneIcon(randomStone.stone.tableID);
        Singleton<ItemManager>.Instance.UpdateStoneServer(randomStone.stone);
        Singleton<TFMng>.Instance.GetTF<UserInfoTF>().UpdateGold(randomStone.gold);

        RefreshList();
        Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_GetUI>().OpenUI(randomStone.stone.tableID);
    }
}
