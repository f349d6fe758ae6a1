/*
 * Shows two stones the player owns side by side, one outgoing and one incoming, before they are
 * swapped. Awake binds two identical widget sets under the "before" and "after" roots. OpenUI
 * looks up each stone by unique ID, then fills its name, description and background from the
 * stone's table row. It then picks a rank frame and a category marker, and both choices follow the
 * incoming stone's type on both panels. Confirming asks the equip list screen to finish the equip
 * and closes this screen; closing only dismisses it.
 */
using UnityEngine.UI;

public class MainMenu_StonePhase_Change_trade : UISingleBase
{
    private int equipSlot;

    /// <summary>
    /// Groups one panel's widgets so that the before and after panels are filled by the same steps;
    /// stoneUniqueID is the owned stone the panel shows.
    /// </summary>
    private class StoneChangeInfo
    {
        public long stoneUniqueID;
        public RawImage backImage;
        public Text stoneName;
        public Text stoneDesc;
        public Image backImageNstone;
        public Image backImageNstone_rare;
        public Image backImageNstone_epic;
        public Image backImageIstone;
        public Image Cate_Atk;
        public Image Cate_Def;
        public Image Cate_Util;
        public Image Cate_Igh;
    }

    private StoneChangeInfo beforeStone = new StoneChangeInfo();
    private StoneChangeInfo afterStone = new StoneChangeInfo();

    protected override void Awake()
    {
        base.Awake();

        // beforeStone.
        beforeStone.backImage = GetUIComponent<RawImage>("before/backImage");
        beforeStone.stoneName = GetUIComponent<Text>("before/name/text");
        beforeStone.stoneDesc = GetUIComponent<Text>("before/discription");
        beforeStone.backImageNstone = GetUIComponent<Image>("before/ImageBackNstone");
        beforeStone.backImageNstone_rare = GetUIComponent<Image>("before/ImageBackNstone_rare");
        beforeStone.backImageNstone_epic = GetUIComponent<Image>("before/ImageBackNstone_epic");
        beforeStone.backImageIstone = GetUIComponent<Image>("before/ImageBackIstone"); ;
        beforeStone.Cate_Atk = GetUIComponent<Image>("before/StoneCate/Cate_Atk");
        beforeStone.Cate_Def = GetUIComponent<Image>("before/StoneCate/Cate_Def");
        beforeStone.Cate_Util = GetUIComponent<Image>("before/StoneCate/Cate_Util");
        beforeStone.Cate_Igh = GetUIComponent<Image>("before/StoneCate/Cate_Igh");

        // afterStone
        afterStone.backImage = GetUIComponent<RawImage>("after/backImage");
        afterStone.stoneName = GetUIComponent<Text>("after/name/text");
        afterStone.stoneDesc = GetUIComponent<Text>("after/discription");
        afterStone.backImageNstone = GetUIComponent<Image>("after/ImageBackNstone");
        afterStone.backImageNstone_rare = GetUIComponent<Image>("after/ImageBackNstone_rare");
        afterStone.backImageNstone_epic = GetUIComponent<Image>("after/ImageBackNstone_epic");
        afterStone.backImageIstone = GetUIComponent<Image>("after/ImageBackIstone"); ;
        afterStone.Cate_Atk = GetUIComponent<Image>("after/StoneCate/Cate_Atk");
        afterStone.Cate_Def = GetUIComponent<Image>("after/StoneCate/Cate_Def");
        afterStone.Cate_Util = GetUIComponent<Image>("after/StoneCate/Cate_Util");
        afterStone.Cate_Igh = GetUIComponent<Image>("after/StoneCate/Cate_Igh");
    }

    public void OpenUI(long beforeStoneUniqueID, long afterStoneUniqueID, int equipSlot)
    {
        // All eight markers are hidden before opening so that one left on from a previous opening
        // does not stay visible; at most one per panel is turned back on below.
        beforeStone.Cate_Atk.gameObject.SetActive(false);
        beforeStone.Cate_Def.gameObject.SetActive(false);
        beforeStone.Cate_Util.gameObject.SetActive(false);
        beforeStone.Cate_Igh.gameObject.SetActive(false);
        afterStone.Cate_Atk.gameObject.SetActive(false);
        afterStone.Cate_Def.gameObject.SetActive(false);
        afterStone.Cate_Util.gameObject.SetActive(false);
        afterStone.Cate_Igh.gameObject.SetActive(false);
        base.OpenUI();

        beforeStone.stoneUniqueID = beforeStoneUniqueID;
        afterStone.stoneUniqueID = afterStoneUniqueID;
        this.equipSlot = equipSlot;

        // before
        Stone oldStone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(beforeStoneUniqueID);
        if (oldStone != null)
        {
            // tableID keys the static stone list table. Its row holds the background resource name
            // and the string IDs for name and description, which StringMng resolves to text.
            THStoneListTable stoneListTable = Singleton<GTableMng>.Instance.Key2Item<int, THStoneListTable>(oldStone.tableID);
            beforeStone.backImage.texture = SundriesFunc.LoadResource<UnityEngine.Texture>(stoneListTable.backImageName);
            beforeStone.stoneName.text = Singleton<StringMng>.Instance.GetString(stoneListTable.name);
            beforeStone.stoneDesc.text = Singleton<StringMng>.Instance.GetString(stoneListTable.skillDesc);
        }

        // after
        Stone newStone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(afterStoneUniqueID);
        if (newStone != null)
        {
            THStoneListTable stonePropertyListTable = Singleton<GTableMng>.Instance.Key2Item<int, THStoneListTable>(newStone.tableID);
            afterStone.backImage.texture = SundriesFunc.LoadResource<UnityEngine.Texture>(stonePropertyListTable.backImageName);
            afterStone.stoneName.text = Singleton<StringMng>.Instance.GetString(stonePropertyListTable.name);
            afterStone.stoneDesc.text = Singleton<StringMng>.Instance.GetString(stonePropertyListTable.skillDesc);
        }

        // oldStone and newStone are used from here on without a null check, so both IDs must name
        // stones the player owns. Types 1–3 get a rank frame per panel and a shared category
        // marker; type 4 takes the Istone frame and the Igh marker.
        if (newStone.type != 4)
        {
            // Every frame is cleared first so that at most one is enabled per panel. A rank
            // outside 1–3 leaves that panel with no frame. For example, old rank 2 and new rank 3
            // show the rare frame before and the epic frame after.
            beforeStone.backImageNstone.enabled = false;
            beforeStone.backImageNstone_rare.enabled = false;
            beforeStone.backImageNstone_epic.enabled = false;
            beforeStone.backImageIstone.enabled = false;
            afterStone.backImageNstone.enabled = false;
            afterStone.backImageNstone_rare.enabled = false;
            afterStone.backImageNstone_epic.enabled = false;
            afterStone.backImageIstone.enabled = false;
            if (oldStone.rank == 1)
            {
                beforeStone.backImageNstone.enabled = true;
            }
            else if (oldStone.rank == 2)
            {
                beforeStone.backImageNstone_rare.enabled = true;
            }
            else if (oldStone.rank == 3)
            {
                beforeStone.backImageNstone_epic.enabled = true;
            }

            if (newStone.rank == 1)
            {
                afterStone.backImageNstone.enabled = true;
            }
            else if (newStone.rank == 2)
            {
                afterStone.backImageNstone_rare.enabled = true;
            }
            else if (newStone.rank == 3)
            {
                afterStone.backImageNstone_epic.enabled = true;
            }

            // The category comes only from the incoming stone, so both panels show the same
            // marker; for example, type 2 lights Cate_Def on both sides. Any other type shows no
            // marker, because all were hidden at open.
            if (newStone.type == 1)
            {
                beforeStone.Cate_Atk.gameObject.SetActive(true);
                afterStone.Cate_Atk.gameObject.SetActive(true);
            }
            else if (newStone.type == 2)
            {
                beforeStone.Cate_Def.gameObject.SetActive(true);
                afterStone.Cate_Def.gameObject.SetActive(true);
            }

            else if (newStone.type == 3)
            {
                beforeStone.Cate_Util.gameObject.SetActive(true);
                afterStone.Cate_Util.gameObject.SetActive(true);
            }
        }
        else
        {
            // For a type 4 incoming stone, both panels show the Istone frame whatever either
            // stone's rank is.
            beforeStone.backImageNstone.enabled = false;
            beforeStone.backImageNstone_rare.enabled = false;
            beforeStone.backImageNstone_epic.enabled = false;
            beforeStone.backImageIstone.enabled = true;
            afterStone.backImageNstone.enabled = false;
            afterStone.backImageNstone_rare.enabled = false;
            afterStone.backImageNstone_epic.enabled = false;
            afterStone.backImageIstone.enabled = true;
            beforeStone.Cate_Igh.gameObject.SetActive(true);
            afterStone.Cate_Igh.gameObject.SetActive(true);
        }
    }

    public void OnButtonClose()
    {
        CloseUI();
    }

    public void OnButtonChange()
    {
        // The equip itself is carried out by the equip list screen; this screen only confirms it
        // and then closes.
        Singleton<UIMng>.Instance.FindUI<MainMenu_EquipStonePhase_ListUI>().OnFinishEquipByStone();
        CloseUI();
    }
}
