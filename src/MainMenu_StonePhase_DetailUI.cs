/*
 * Shows the details of one owned stone and routes its sell and equip buttons. OpenUI fills name,
 * description, script and background from the stone's table row, then chooses a rank frame and a
 * category marker with its label. It sets the sell button and the equip caption according to
 * whether the screen was opened for an equip slot. OnButtonEquip branches on the same slot value:
 * with a slot it either reopens the stone list for that slot or finishes the equip. Without a slot
 * it opens the equip screen for the current gauntlet with this stone.
 */
using UnityEngine.UI;

public class MainMenu_StonePhase_DetailUI : UISingleBase
{
    private long stoneUniqueID;
    private RawImage backImage;
    private Text stoneName;
    private Text stonExplain;
    private Text stonScript;
	private int equipSlot;
    private Button sellButton;
    private Text equipButtonText;
    private Image backImageNstone;
    private Image backImageNstone_rare;
    private Image backImageNstone_epic;
    private Image backImageIstone;
    private Image Cate_Atk;
    private Image Cate_Def;
    private Image Cate_Util;
    private Image Cate_Igh;
    private Text stoneCateText;

    protected override void Awake()
    {
        base.Awake();
        
        // Nothing else in this class assigns backImage or sellButton, which OpenUI uses; these
        // calls take the same names.
        MatchingUIComponent<RawImage>("backImage");
        MatchingUIComponent<Button>("sellButton");

        stoneName = GetUIComponent<Text>("name");
        stonExplain = GetUIComponent<Text>("explain");
        stonScript = GetUIComponent<Text>("script");
        equipButtonText = GetUIComponent<Text>("equipButton/Text");

        // backImage
        backImageNstone = GetUIComponent<Image>("ImageBackNstone");
        backImageNstone_rare = GetUIComponent<Image>("ImageBackNstone_rare");
        backImageNstone_epic = GetUIComponent<Image>("ImageBackNstone_epic");
        backImageIstone = GetUIComponent<Image>("ImageBackIstone");
        Cate_Atk = GetUIComponent<Image>("StoneCate/Cate_Atk");
        Cate_Def = GetUIComponent<Image>("StoneCate/Cate_Def");
        Cate_Util = GetUIComponent<Image>("StoneCate/Cate_Util");
        Cate_Igh = GetUIComponent<Image>("StoneCate/Cate_Igh");
        stoneCateText = GetUIComponent<Text>("StoneCateText/text");
    }

    public void OpenUI(long stoneUniqueID, int equipSlot)
    {
        // Hiding every marker first leaves only the one chosen below visible.
        Cate_Atk.gameObject.SetActive(false);
        Cate_Def.gameObject.SetActive(false);
        Cate_Util.gameObject.SetActive(false);
        Cate_Igh.gameObject.SetActive(false);
        base.OpenUI();

        this.stoneUniqueID = stoneUniqueID;
		this.equipSlot = equipSlot;
        Stone stone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(stoneUniqueID);
        
        if (stone != null)
        {
            THStoneListTable stoneListTable = Singleton<GTableMng>.Instance.Key2Item<int, THStoneListTable>(stone.tableID);
            backImage.texture = SundriesFunc.LoadResource<UnityEngine.Texture>(stoneListTable.backImageName);
            stoneName.text = Singleton<StringMng>.Instance.GetString(stoneListTable.name);
            stonExplain.text = Singleton<StringMng>.Instance.GetString(stoneListTable.skillDesc);
            stonScript.text = Singleton<StringMng>.Instance.GetString(stoneListTable.skillScript);


            // A positive equipSlot hides selling. The caption is string 100019 if that slot
            // already holds a stone and 100015 if it is empty. With no slot, type 4 stones cannot
            // be sold from here, while other types can.
            if (equipSlot > 0)
            {
                sellButton.gameObject.SetActive(false);
				Stone uniqueStone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(equipSlot);
                if (uniqueStone != null)
                {
                    equipButtonText.text = Singleton<StringMng>.Instance.GetString(100019);
                }
                else
                {
                    equipButtonText.text = Singleton<StringMng>.Instance.GetString(100015);
                }
            }
			
			else
			{
                if (stone.type == 4)
                    sellButton.gameObject.SetActive(false);
                else
                    sellButton.gameObject.SetActive(true);
				equipButtonText.text = Singleton<StringMng>.Instance.GetString(100015);
			}

            // The frame branch tests the table row's type, but the marker branches test the
            // stone's own type. Type 4 shows the Istone frame and the Igh marker with label
            // 100026. A rank outside 1–3 shows no frame.
            if (stoneListTable.type != 4)
            {
                backImageNstone.enabled = false;
                backImageNstone_rare.enabled = false;
                backImageNstone_epic.enabled = false;
                backImageIstone.enabled = false;
                if (stone.rank == 1)
                {
                    backImageNstone.enabled = true;
                }
                else if (stone.rank == 2)
                {
                    backImageNstone_rare.enabled = true;
                }
                else if (stone.rank == 3)
                {
                    backImageNstone_epic.enabled = true;
                }

                // Each of types 1–3 shows its marker with its own label (100023, 100024, 100025).
                // Any other type leaves the label text from the previous opening.
                if (stone.type == 1)
                {
                    Cate_Atk.gameObject.SetActive(true);
                    stoneCateText.text = Singleton<StringMng>.Instance.GetString(100023);
                }
                else if (stone.type == 2)
                {
                    Cate_Def.gameObject.SetActive(true);
                    stoneCateText.text = Singleton<StringMng>.Instance.GetString(100024);
                }

                else if (stone.type == 3)
                {
                    Cate_Util.gameObject.SetActive(true);
                    stoneCateText.text = Singleton<StringMng>.Instance.GetString(100025);
                }
            }
            else
            {
                Cate_Igh.gameObject.SetActive(true);
                stoneCateText.text = Singleton<StringMng>.Instance.GetString(100026);
                backImageNstone.enabled = false;
                backImageNstone_rare.enabled = false;
                backImageNstone_epic.enabled = false;
                backImageIstone.enabled = true;
            }
        }
    }

    public void OnButtonClose()
    {
		CloseUI();
    }

    public void OnButtonSell()
    {
        // Passes this stone's unique ID to the sell screen; the detail screen is not closed here.
        Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_SellUI>().OpenUI(stoneUniqueID);
    }

    public void OnButtonEquip()
    {
        // An occupied slot reopens the stone list filtered for that slot so that a replacement can
        // be picked. An empty slot finishes the equip through the equip list screen. Without a
        // slot, the equip screen opens for the equipped gauntlet with this stone and the stone
        // list closes. In every case this screen closes at the end.
        if(equipSlot > 0)
        {
            Stone uniqueStone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(equipSlot);
            if(uniqueStone != null)
            {
                Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_ListUI>().OpenUI(equipSlot);
            }
            else
            {
                Singleton<UIMng>.Instance.FindUI<MainMenu_EquipStonePhase_ListUI>().OnFinishEquipByStone();
            }
        }
        else
        {
            Singleton<UIMng>.Instance.FindUI<MainMenu_EquipStonePhase_ListUI>().OpenUI(
            Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.tableID, stoneUniqueID, 1);
            Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_ListUI>().CloseUI();
        }
        CloseUI();
    }
}
