/*
 * Displays the equipped gauntlet's stats, its ten numbered stone slots, two Istone slots and a
 * summary of equipped stones grouped into up to five rows, and handles equipping stones into those
 * slots. OpenUI stores the gauntlet, the selected stone and the open mode, then SetStoneIcon draws
 * slot states and SetStoneInfo rebuilds the summary, both reading UserInfoTF. In mode 1 a chosen
 * stone is being placed: valid slots get a notice marker, and clicking an empty valid slot sends
 * an equip request through DivisionManager. In mode 2 a click opens the stone list or the stone
 * detail for that slot. The server acknowledgement updates inventory and equipped state in
 * UserInfoTF, then reopens a UI so the view is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_EquipStonePhase_ListUI : UISingleBase, NetworkCommon.IMessageListener
{
    public static readonly int MAX_EQUIP_NSTONE_SLOT = 10;
    public static readonly int MAX_STONE_INFO_LIST = 5;
    /// <summary>
    /// Slots are numbered 1 to MAX_EQUIP_NSTONE_SLOT. These limits are the highest slot numbers of
    /// the type-1 range (1–3), the type-2 range (4–6) and the type-3 range (7–9). Slot 10 accepts
    /// any stone whose type isn't 4.
    /// </summary>
    public static readonly int MAX_ATTACK_SLOT = 3;
    public static readonly int MAX_DEFENCE_SLOT = 6;
    public static readonly int MAX_UTIL_SLOT = 9;
    public int gauntletTableID;
    public long stoneUniqueID;
    /// <summary>
    /// 1 when opened with a stone (stoneUniqueID) to place, 2 when opened to inspect the equipped
    /// gauntlet. Other values skip both branches in OnButtonEquip.
    /// </summary>
    public int openType;
    /// <summary>
    /// One-based slot chosen in OnButtonEquip. OnFinishEquipByStone reads it later, when the
    /// confirm popup's OK fires.
    /// </summary>
    public int selectSlot;

    private IStoneInfo leftIstoneInfo;
    private IStoneInfo rightIstoneInfo;

    private Text gauntletName;
    private Text attackValue;
    private Text defenceValue;
    private Text hpValue;

    /// <summary>
    /// Created in Awake so acknowledgements such as AckEquipStone reach the ProtocolMethod handler
    /// below. It is finalized and cleared in OnDestroy.
    /// </summary>
    public NetworkCommon.MessageListener Listener { get; private set; }

    /// <summary>
    /// Zero-based slot indices in the order SetStoneInfo visits them: slots 1, 4, 7, 10, then 2, 5,
    /// 8, then 3, 6, 9.
    /// </summary>
    public int[] stonePriority = new int[] { 0, 3, 6, 9, 1, 4, 7, 2, 5, 8 };

    private StoneSlotInfo[] nStoneSlotInfo = new StoneSlotInfo[MAX_EQUIP_NSTONE_SLOT];


    /// <summary>
    /// One entry per summary row. equipStoneID holds the table ID of the first stone placed in the
    /// row, or -1 for an unused row. stoneValue holds the sum of the values of the stones merged
    /// into that row.
    /// </summary>
    private RawImage[] stoneImage = new RawImage[MAX_STONE_INFO_LIST];
    private float[] stoneValue = new float[MAX_STONE_INFO_LIST];
    private Text[] stoneCount = new Text[MAX_STONE_INFO_LIST];
    private Text[] stoneName = new Text[MAX_STONE_INFO_LIST];
    private Text[] stoneInfo = new Text[MAX_STONE_INFO_LIST];
    private int[] equipStoneID = new int[MAX_STONE_INFO_LIST];

    /// <summary>
    /// Widgets of one numbered stone slot, filled from Gauntlet_back/stone_slotN in Awake.
    /// </summary>
    private class StoneSlotInfo
    {
        public Image slot_empty;
        public Image slot_lock;
        public Image slot_equip;
        public Image slot_notice;
        public RawImage stone_image;
    }
    /// <summary>
    /// Widgets of the left or right Istone slot, which shows a name and a description as well as
    /// the icon.
    /// </summary>
    private class IStoneInfo
    {
        public Text stone_name;
        public Text stone_desc;
        public Image slot_equip;
        public RawImage stone_image;
        public Image stone_notice;
    }

    void OnDestroy()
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
        Listener = new NetworkCommon.MessageListener(this);

        // Builds the paths stone_slot1 to stone_slot10, so index i holds slot number i + 1.
        for (int i = 0; i < MAX_EQUIP_NSTONE_SLOT; ++i)
        {
            string slotName = "Gauntlet_back/stone_slot" + (i + 1).ToString();
            nStoneSlotInfo[i] = new StoneSlotInfo();
            nStoneSlotInfo[i].slot_empty = this.GetUIComponent<Image>(slotName + "/stone_slot_equip/stone_slot_empty");
            nStoneSlotInfo[i].slot_lock = this.GetUIComponent<Image>(slotName + "/stone_slot_lock");
            nStoneSlotInfo[i].slot_equip = this.GetUIComponent<Image>(slotName + "/stone_slot_equip/stone_slot_equip");
            nStoneSlotInfo[i].slot_notice = this.GetUIComponent<Image>(slotName + "/stone_slot_notice");
            nStoneSlotInfo[i].stone_image = this.GetUIComponent<RawImage>(slotName + "/stone_image");
        }
        this.leftIstoneInfo = new IStoneInfo();
        this.leftIstoneInfo.slot_equip = this.GetUIComponent<Image>("Gauntlet_info/Left_Istone/Left_Istone_slot/stone_slot_equip/stone_slot_equip");
        this.leftIstoneInfo.stone_image = this.GetUIComponent<RawImage>("Gauntlet_info/Left_Istone/Left_Istone_slot/stone_image");
        this.leftIstoneInfo.stone_name = this.GetUIComponent<Text>("Gauntlet_info/Left_Istone/Left_Istone_title");
        this.leftIstoneInfo.stone_desc = this.GetUIComponent<Text>("Gauntlet_info/Left_Istone/Left_Istone_title/stone_skill");
        this.leftIstoneInfo.stone_notice = this.GetUIComponent<Image>("Gauntlet_info/Left_Istone/Left_Istone_slot/stone_slot_notice");

        this.rightIstoneInfo = new IStoneInfo();
        this.rightIstoneInfo.slot_equip = this.GetUIComponent<Image>("Gauntlet_info/Right_Istone/Right_Istone_slot/stone_slot_equip/stone_slot_equip");
        this.rightIstoneInfo.stone_image = this.GetUIComponent<RawImage>("Gauntlet_info/Right_Istone/Right_Istone_slot/stone_image");
        this.rightIstoneInfo.stone_name = this.GetUIComponent<Text>("Gauntlet_info/Right_Istone/Right_Istone_title");
        this.rightIstoneInfo.stone_desc = this.GetUIComponent<Text>("Gauntlet_info/Right_Istone/Right_Istone_title/stone_skill");
        this.rightIstoneInfo.stone_notice = this.GetUIComponent<Image>("Gauntlet_info/Right_Istone/Right_Istone_slot/stone_slot_notice");
        

        this.gauntletName = this.GetUIComponent<Text>("Gauntlet_info/status/name");
        this.attackValue = this.GetUIComponent<Text>("Gauntlet_info/atk_title/atk_stats");
        this.defenceValue = this.GetUIComponent<Text>("Gauntlet_info/def_title/def_stats");
        this.hpValue = this.GetUIComponent<Text>("Gauntlet_info/hp_title/hp_stats");

        // Summary rows start empty (ID -1, value 0) so the first SetStoneInfo finds them free.
        for (int i = 0; i < MAX_STONE_INFO_LIST; ++i)
        {
            this.stoneImage[i] = this.GetUIComponent<RawImage>("Gauntlet_info/skill_info/skill_info" + (i + 1).ToString() + "/stone_image");
            this.stoneCount[i] = this.GetUIComponent<Text>("Gauntlet_info/skill_info/skill_info" + (i + 1).ToString() + "/stone_count");
            this.stoneName[i] = this.GetUIComponent<Text>("Gauntlet_info/skill_info/skill_info" + (i + 1).ToString() + "/stone_name");
            this.stoneInfo[i] = this.GetUIComponent<Text>("Gauntlet_info/skill_info/skill_info" + (i + 1).ToString() + "/stone_skill");

            stoneValue[i] = 0.0f;
            equipStoneID[i] = -1;
        }
    }
    /// <summary>
    /// Called with openType 1 and a stone to place, or with openType 2 and stoneUniqueID 0, as
    /// OnRecvEquipStone does. Mode and stone ID are stored before SetStoneIcon runs because it
    /// reads both to decide the notice markers.
    /// </summary>
    public void OpenUI(int gauntletTableID, long stoneUniqueID, int openType)
    {
        base.OpenUI();

        this.gauntletTableID = gauntletTableID;
        this.stoneUniqueID = stoneUniqueID;
        this.openType = openType;

        THGauntletListTable gauntlet = Singleton<GTableMng>.Instance.Key2Item<int, THGauntletListTable>(gauntletTableID);
        this.gauntletName.text = Singleton<StringMng>.Instance.GetString(gauntlet.name);
        this.attackValue.text = gauntlet.attackValue.ToString();
        this.defenceValue.text = gauntlet.defenceValue.ToString();
        this.hpValue.text = gauntlet.hpValue.ToString();

        SetStoneIcon();
        SetStoneInfo();
    }

    /// <summary>
    /// Clears every summary row. SetStoneInfo depends on this because it treats ID -1 as free and
    /// parses the existing count text.
    /// </summary>
    private void RefreshStoneInfo()
    {
        for (int i = 0; i < MAX_STONE_INFO_LIST; ++i)
        {
            equipStoneID[i] = -1;
            this.stoneImage[i].enabled = false;
            this.stoneName[i].text = string.Empty;
            this.stoneCount[i].text = string.Empty;
            this.stoneInfo[i].text = string.Empty;
            this.stoneValue[i] = 0.0f;
        }
    }

    private void OnEnable()
    {

    }

    /// <summary>
    /// For each filled slot in stonePriority order, the stone goes into the first free row or the
    /// first row whose table ID matches modulo 100, whichever comes first. Rows fill from 0 upward
    /// without gaps, so a matching row is always reached before the first free one. When all five
    /// rows hold other groups, the stone isn't listed.
    /// </summary>
    private void SetStoneInfo()
    {
        RefreshStoneInfo();

        for (int i = 0; i < MAX_EQUIP_NSTONE_SLOT; ++i)
        {
            int index = this.stonePriority[i];

            // GetEquipStoneInfo takes the one-based slot number, hence index + 1. A null result
            // means the slot is empty.
            if (Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(index + 1) != null)
            {
                int count = 0;

                for (int j = 0; j < MAX_STONE_INFO_LIST; ++j)
                {
                    if (equipStoneID[j] == -1)
                    {
                        this.stoneImage[j].enabled = true;
                        this.stoneImage[j].texture = SundriesFunc.LoadResource<Texture>(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(index+1).backImageName);
                        equipStoneID[j] = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(index + 1).tableID;
                        this.stoneName[j].text = Singleton<StringMng>.Instance.GetString(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(index + 1).name);

                        // The count lives only in the label text, as "(NN)". Substring(1, 2) reads
                        // the two digits back, e.g. "(03)" gives 3 and the label becomes "(04)". A
                        // fresh row has empty text, so it starts at "(01)".
                        if (this.stoneCount[j].text != string.Empty)
                        {
                            count = int.Parse(this.stoneCount[j].text.Substring(1, 2));
                        }
                        else
                        {
                            count = 0;
                        }

                        this.stoneValue[j] += Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(index + 1).value;
                        this.stoneCount[j].text = "(" + string.Format("{0:00}", count + 1) + ")";
                        this.stoneInfo[j].text = this.SetStoneUIInfomation(index, this.stoneValue[j]);
                        break;
                    }
                    else if (equipStoneID[j] % 100 == Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(index + 1).tableID % 100)
                    {
                        if (this.stoneCount[j].text != string.Empty)
                        {
                            count = int.Parse(this.stoneCount[j].text.Substring(1, 2));
                        }
                        else
                        {
                            count = 0;
                        }

                        this.stoneValue[j] += Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(index + 1).value;
                        this.stoneCount[j].text = "(" + string.Format("{0:00}", count + 1) + ")";
                        this.stoneInfo[j].text = this.SetStoneUIInfomation(index, this.stoneValue[j]);
                        break;
                    }

                }
            }
        }
    }
    /// <summary>
    /// Formats the description string UserInfoTF gives for the one-based slot slot + 1, passing
    /// value as argument {0}.
    /// </summary>
    private string SetStoneUIInfomation(int slot, float value)
    {
        return string.Format(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneUIInfomation(slot + 1), value);
    }

    /// <summary>
    /// Redraws each numbered slot as locked, empty or equipped, and in mode 1 marks with a notice
    /// the slots that can take the stone being placed. It then does the same for the two Istone
    /// slots.
    /// </summary>
    public void SetStoneIcon()
    {
        for (int i = 0; i < MAX_EQUIP_NSTONE_SLOT; ++i)
        {
            this.nStoneSlotInfo[i].slot_notice.enabled = false;
            // A gauntlet of grade g has g + 1 open slots. With grade 2, slots 1 to 3 are open, and
            // index 3 (slot 4) onward is locked and its icons hidden.
            if (Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.grade + 1 < i + 1)
            {
                this.nStoneSlotInfo[i].slot_lock.enabled = true;
                this.nStoneSlotInfo[i].slot_empty.enabled = false;
                this.nStoneSlotInfo[i].slot_equip.enabled = false;
                this.nStoneSlotInfo[i].stone_image.enabled = false;
                continue;
            }
            else
            {
                this.nStoneSlotInfo[i].slot_lock.enabled = false;

                // A unique ID of 0 or less means the slot is empty. Otherwise the stone's
                // backImageName is loaded as the icon.
                long stoneUniqueId = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.equipStoneUniqueID[i];
                if (stoneUniqueId > 0)
                {
                    Stone stone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(stoneUniqueId);
                    this.nStoneSlotInfo[i].slot_empty.enabled = true;
                    this.nStoneSlotInfo[i].slot_equip.enabled = true;
                    this.nStoneSlotInfo[i].stone_image.enabled = true;
                    this.nStoneSlotInfo[i].stone_image.texture = SundriesFunc.LoadResource<Texture>(stone.backImageName);
                }
                else
                {
                    this.nStoneSlotInfo[i].slot_empty.enabled = true;
                    this.nStoneSlotInfo[i].slot_equip.enabled = false;
                    this.nStoneSlotInfo[i].stone_image.enabled = false;
                }
                // In mode 1 the selected stone's type picks the lit range: type 1 lights slots
                // 1–3, type 2 slots 4–6, type 3 slots 7–9, and slot 10 lights for every type
                // except 4. Occupied slots are lit as well, which lets OnButtonEquip offer a
                // trade. OnButtonEquip checks these markers.
                if (this.openType == 1)
                {
                    Stone select = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(this.stoneUniqueID);
                    if (select.type == 1 && (i + 1) <= MAX_ATTACK_SLOT && this.nStoneSlotInfo[i].slot_lock.enabled == false)
                    {
                        this.nStoneSlotInfo[i].slot_notice.enabled = true;
                    }
                    else if (select.type == 2 && (i + 1) > MAX_ATTACK_SLOT && (i + 1) <= MAX_DEFENCE_SLOT && this.nStoneSlotInfo[i].slot_lock.enabled == false)
                    {
                        this.nStoneSlotInfo[i].slot_notice.enabled = true;
                    }
                    else if (select.type == 3 && (i + 1) > MAX_DEFENCE_SLOT && (i + 1) <= MAX_UTIL_SLOT && this.nStoneSlotInfo[i].slot_lock.enabled == false)
                    {
                        this.nStoneSlotInfo[i].slot_notice.enabled = true;
                    }

                    if (select.type != 4 && (i + 1) == MAX_EQUIP_NSTONE_SLOT && this.nStoneSlotInfo[i].slot_lock.enabled == false)
                    {
                        this.nStoneSlotInfo[i].slot_notice.enabled = true;
                    }
                }
            }
        }

        // Istone slots are filled from equipGauntlet.leftIstone and rightIstone. An equipped
        // Istone shows its name, description and icon. An empty one is cleared and, in mode 1,
        // gets a notice only when the selected stone has type 4.
        long leftIstoneUniqueId = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.leftIstone;
        if (leftIstoneUniqueId > 0)
        {
            Stone stone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(leftIstoneUniqueId);
            this.leftIstoneInfo.stone_name.text = Singleton<StringMng>.Instance.GetString(stone.name);
            this.leftIstoneInfo.stone_desc.text = Singleton<StringMng>.Instance.GetString(stone.stoneUIInfo);
            this.leftIstoneInfo.slot_equip.enabled = true;
            this.leftIstoneInfo.stone_image.enabled = true;
            this.leftIstoneInfo.stone_image.texture = SundriesFunc.LoadResource<Texture>(stone.backImageName);
            this.leftIstoneInfo.stone_notice.enabled = false;
        }
        else
        {
            this.leftIstoneInfo.slot_equip.enabled = false;
            this.leftIstoneInfo.stone_image.enabled = false;
            this.leftIstoneInfo.stone_name.text = string.Empty;
            this.leftIstoneInfo.stone_desc.text = string.Empty;
            this.leftIstoneInfo.stone_notice.enabled = false;

            if (this.openType == 1)
            {
                Stone stone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(this.stoneUniqueID);
                if (stone.type == 4)
                {
                    this.leftIstoneInfo.stone_notice.enabled = true;
                }
            }
        }

        long rightIstoneUniqueId = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.rightIstone;
        if (rightIstoneUniqueId > 0)
        {
            Stone stone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(rightIstoneUniqueId);
            this.rightIstoneInfo.stone_name.text = Singleton<StringMng>.Instance.GetString(stone.name);
            this.rightIstoneInfo.stone_desc.text = Singleton<StringMng>.Instance.GetString(stone.stoneUIInfo);
            this.rightIstoneInfo.slot_equip.enabled = true;
            this.rightIstoneInfo.stone_image.enabled = true;
            this.rightIstoneInfo.stone_image.texture = SundriesFunc.LoadResource<Texture>(stone.backImageName);
            this.rightIstoneInfo.stone_notice.enabled = false;
        }
        else
        {
            this.rightIstoneInfo.slot_equip.enabled = false;
            this.rightIstoneInfo.stone_image.enabled = false;
            this.rightIstoneInfo.stone_name.text = string.Empty;
            this.rightIstoneInfo.stone_desc.text = string.Empty;
            this.rightIstoneInfo.stone_notice.enabled = false;

            if (this.openType == 1)
            {
                Stone stone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(this.stoneUniqueID);
                if (stone.type == 4)
                {
                    this.rightIstoneInfo.stone_notice.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the gauntlet list first if it is showing, then closes this UI. In mode 1 it
    /// returns to the stone list with argument 0.
    /// </summary>
    public void OnButtonClose()
    {
        if(Singleton<UIMng>.Instance.FindUI<MainMenu_GauntletPhase_ListUI>().gameObject.activeSelf)
        {
            Singleton<UIMng>.Instance.FindUI<MainMenu_GauntletPhase_ListUI>().RefreshList();
        }

        CloseUI(0.0f);

        if (this.openType == 1)
        {
            Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_ListUI>().OpenUI(0);
        }
    }
    /// <summary>
    /// slot is one-based. Numbers from UserInfoTF.LEFT_ISTONE_SLOT upward are Istone slots and skip
    /// the grade check. For numbered slots, a click past the open range does nothing, e.g. grade 2
    /// ignores slot 4.
    /// </summary>
    public void OnButtonEquip(int slot)
    {
        if(slot < UserInfoTF.LEFT_ISTONE_SLOT && Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.grade + 1 < slot)
        {
            return;
        }
        this.selectSlot = slot;
        // In mode 1, a numbered slot must carry the notice set by SetStoneIcon and an Istone slot
        // needs a type-4 stone; otherwise a message popup opens. An empty valid slot asks for
        // confirmation and equips on OK. An occupied one opens the trade UI with the current and
        // the new stone.
        if (this.openType == 1)
        {
            Stone stone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(this.stoneUniqueID);
            bool canEquip = true;
            if( slot >= UserInfoTF.LEFT_ISTONE_SLOT )
            {
                if(stone.type != 4)
                {
                    canEquip = false;
                }
            }
            else if( this.nStoneSlotInfo[slot-1].slot_notice.enabled == false )
            {
                canEquip = false;
            }

            if( canEquip == false)
            {
                Popup_CommonUI popup = Singleton<UIMng>.Instance.FindUI<Popup_CommonUI>();
                popup.OpenUI(Singleton<StringMng>.Instance.GetString(700043), false);
            }
            else
            {
                Stone equipStone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(slot);
                if (equipStone == null)
                {
                    Popup_CommonUI popup = Singleton<UIMng>.Instance.FindUI<Popup_CommonUI>();
                    popup.OpenUI(Singleton<StringMng>.Instance.GetString(700033), true);
                    popup.OnOK = this.OnFinishEquipByStone;
                }
                else
                {
                    Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_Change_trade>().OpenUI(equipStone.uniqueID, this.stoneUniqueID, slot);
                }
            }
        }
        else if (this.openType == 2)
        {
            Stone equipStone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(slot);
            if (equipStone == null)
            {
                Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_ListUI>().OpenUI(slot);
            }
            else
            {
                Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_DetailUI>().OpenUI(equipStone.uniqueID, slot);
            }
        }
    }

    /// <summary>
    /// Sends the equip request, then unlocks the equip-stone achievement only if every numbered and
    /// Istone slot is either shown as equipped or is the slot being filled now. The check reads the
    /// widgets drawn by SetStoneIcon, before the server reply arrives.
    /// </summary>
    public void OnFinishEquipByStone()
    {
        Singleton<DivisionManager>.Instance.SetEquipStone(this, Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.uniqueID, this.stoneUniqueID, this.selectSlot);

        for (int i = 0; i < MAX_EQUIP_NSTONE_SLOT; ++i)
        {
            if (!this.nStoneSlotInfo[i].slot_equip.enabled && i + 1 != this.selectSlot)
            {
                return;
            }
        }

        if ((!this.leftIstoneInfo.slot_equip.enabled && this.selectSlot != UserInfoTF.LEFT_ISTONE_SLOT) || (!this.rightIstoneInfo.slot_equip.enabled && this.selectSlot != UserInfoTF.RIGHT_ISTONE_SLOT))
        {
            return;
        }

        Singleton<AchievementsMng>.Instance.UnlockAchievement(Singleton<AchievementsMng>.Instance.EquipStone);
    }

    /// <summary>
    /// Handles AckEquipStone. It removes the stone the server reports as deleted, returns any
    /// replaced stone to inventory, applies the server's copy of the equipped stone and records it
    /// in its slot. It then reopens a UI so the slot views are rebuilt.
    /// </summary>
    [NetworkCommon.ProtocolMethod(NetworkCommon.eCommand.AckEquipStone, NetworkCommon.eMethodSequence.First)]
    public void OnRecvEquipStone(NetworkCommon.Pack_EquipStone equipStone)
    {
        if (equipStone.deleteUniqueID > 0)
        {
            Singleton<TFMng>.Instance.GetTF<UserInfoTF>().DeleteStone(equipStone.deleteUniqueID);
        }

        if (equipStone.overwriteUniqueID > 0)
        {
            // A replaced Istone goes back to inventory as it is. A replaced numbered-slot stone is
            // stacked onto an inventory stone with the same table ID and then deleted, or it is
            // moved to inventory if no such stone exists.
            if (equipStone.stone.slot >= UserInfoTF.LEFT_ISTONE_SLOT)
            {
                Singleton<TFMng>.Instance.GetTF<UserInfoTF>().MoveToInven(equipStone.overwriteUniqueID);
            }
            else
            {
                Stone overwriteStone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(equipStone.overwriteUniqueID);
                Stone invenStone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStoneByTableID(overwriteStone.tableID);
                if( invenStone != null )
                {
                    Singleton<TFMng>.Instance.GetTF<UserInfoTF>().AddStoneStack(invenStone.uniqueID);
                    Singleton<TFMng>.Instance.GetTF<UserInfoTF>().DeleteStone(equipStone.overwriteUniqueID);
                }
                else
                {
                    Singleton<TFMng>.Instance.GetTF<UserInfoTF>().MoveToInven(equipStone.overwriteUniqueID);
                }
            }
        }

        Singleton<ItemManager>.Instance.UpdateStoneServer(equipStone.stone);

        Singleton<TFMng>.Instance.GetTF<UserInfoTF>().EquipStone(equipStone.stone.uniqueID, equipStone.stone.slot);

        // Mode 1 closes this UI and returns to the stone list. Otherwise the stone list is closed
        // and this UI is reopened in mode 2 for the equipped gauntlet, which redraws the slots and
        // the summary.
        if (this.openType == 1)
        {
            this.CloseUI(0.0f);
            Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_ListUI>().OpenUI(0);
        }
        else
        {
            Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_ListUI>().CloseUI();
            Singleton<UIMng>.Instance.FindUI<MainMenu_EquipStonePhase_ListUI>().OpenUI(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.tableID, 0, 2);
        }
    }
}
