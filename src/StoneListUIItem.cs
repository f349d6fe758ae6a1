/*
 * One row of a stone list: SetItem fills the image, name, stack count and new icon from
 * UserInfoTF, and stores the id and slot that OnClickButton later uses to choose which UI opens.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 보석 목록의 한 줄. 누르면 보석 상세를 연다.
/// </summary>
public class StoneListUIItem : UIItemBase
{
    RawImage stoneImage;
    Text stoneName;
    Text stackCount;
    RectTransform newIcon;

    long stoneUniqueID;
    int equipSlot;

    protected override void Awake()
    {
        base.Awake();

        stoneImage = this.GetUIComponent<RawImage>("stoneImage", true);
        stoneName = this.GetUIComponent<Text>("stoneName", true);
        stackCount = this.GetUIComponent<Text>("stackCount", true);
        newIcon = this.GetUIComponent<RectTransform>("newIcon", true);
    }

    public void SetItem(long stoneUniqueID, int stack, int equipSlot)
    {
        this.stoneUniqueID = stoneUniqueID;
        this.equipSlot = equipSlot;

        UserInfoTF userInfoTF = Singleton<TFMng>.Instance.GetTF<UserInfoTF>();
        // The id must resolve to a stone in UserInfoTF; its image name, name id and tableID feed
        // the row.
        Stone stone = userInfoTF.GetStone(stoneUniqueID);

        stoneImage.texture = SundriesFunc.LoadResource<Texture>(stone.backImageName);
        stoneName.text = Singleton<StringMng>.Instance.GetString(stone.name);
        // A count shows only above one, e.g. 3 gives "x3" and 1 gives an empty label.
        stackCount.text = (stack > 1) ? string.Format("x{0}", stack) : string.Empty;
        newIcon.gameObject.SetActive(userInfoTF.isNewStoneIcon(stone.tableID));
    }

    public void OnClickButton()
    {
        // 슬롯에 넣을 보석을 고르는 목록이면 장착 화면에 넘긴다. 이미 찬 슬롯은 교체 화면으로.
        if (equipSlot > 0)
        {
            // The equip list UI receives the chosen id and slot in both branches, before the code
            // decides which view opens.
            MainMenu_EquipStonePhase_ListUI equipUI = Singleton<UIMng>.Instance.FindUI<MainMenu_EquipStonePhase_ListUI>();
            equipUI.stoneUniqueID = stoneUniqueID;
            equipUI.selectSlot = equipSlot;

            Stone equipStone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(equipSlot);
            if (equipStone != null)
            {
                Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_Change_trade>().OpenUI(equipStone.uniqueID, stoneUniqueID, equipSlot);
                return;
            }
        }

        // Reached for a slot of 0 or below and for an empty slot; the detail view gets the same id
        // and slot.
        Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_DetailUI>().OpenUI(stoneUniqueID, equipSlot);
    }
}
