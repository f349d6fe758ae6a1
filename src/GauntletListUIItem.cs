/*
 * Shows one gauntlet row in two modes. SetItem draws a faded preview with both buttons hidden,
 * while SetEquipItem draws the equipped gauntlet at full colour with either the stone-equip or the
 * upgrade button and the matching tutorial hint. Both look up the table entry by ID into tableItem
 * and pick a sprite from an atlas by grade. OnClickButton then uses tableItem and the setStone
 * flag left by the last SetEquipItem call to open either the upgrade screen or the stone list.
 */
using UnityEngine;
using UnityEngine.UI;
using TeamLib;
using TeamLib.Table;

public class GauntletListUIItem : UIItemBase
{

    /// <summary>
    /// Prefix for child paths under the row's image object. The background itself is found at
    /// "Image", without the trailing slash.
    /// </summary>
    string rootName = "Image/";

    Image background;
    Image gauntletImage;
    Text itemName;
    Text level;
    Text attackValue;
    Text defenceValue;
    Text stoneCount;

    Button btnUpgrade;
    Button btnEquipStone;

    int GauntletListTableID;
    /// <summary>
    /// Written by SetEquipItem and read by OnClickButton. SetItem leaves it untouched, so a row
    /// that was last set in equip mode keeps that value.
    /// </summary>
    bool setStone;

    THGauntletListTable tableItem;

    public GameObject tutorialStoneEquip;
    public GameObject tutorialGauntUp;

    protected override void Awake()
    {
        base.Awake();

        background = this.GetUIComponent<Image>("Image", true);
        gauntletImage = this.GetUIComponent<Image>(rootName + "gauntletImage", true);
        itemName = this.GetUIComponent<Text>(rootName + "Text", true);
        level = this.GetUIComponent<Text>(rootName + "level", true);
        attackValue = this.GetUIComponent<Text>(rootName + "atk_stat_txt", true);
        defenceValue = this.GetUIComponent<Text>(rootName + "def_stat_txt", true);
        stoneCount = this.GetUIComponent<Text>(rootName + "stone_count", true);

        btnUpgrade = this.GetUIComponent<Button>(rootName + "equipButton/upgradeButton", true);
        btnEquipStone = this.GetUIComponent<Button>(rootName + "equipButton/equipButton", true);
    }

    public bool SetItem(int gauntletListTableID)
    {
        GauntletListTableID = gauntletListTableID;

        tableItem = Singleton<GTableMng>.Instance.Key2Item<int, THGauntletListTable>(gauntletListTableID);

        // Alpha 0.3 fades the preview row. SetEquipItem sets it back to opaque white.
        background.color = new Color(1, 1, 1, 0.3f);

        btnEquipStone.gameObject.SetActive(false);
        btnUpgrade.gameObject.SetActive(false);

        itemName.text = Singleton<StringMng>.Instance.GetString(tableItem.name);
        // Grades are zero-based, so grade 0 shows as level 1.
        level.text = "level " + (tableItem.grade + 1).ToString();
        attackValue.text = tableItem.attackValue.ToString();
        defenceValue.text = tableItem.defenceValue.ToString();

        // Stone capacity is grade + 1, and preview rows always show zero stones. For example,
        // grade 2 gives "0 / 3".
        stoneCount.text = "0" + " / " + (tableItem.grade + 1);

        // Every sprite in the atlas is loaded on each call, and the first one whose name matches
        // is used. If none matches, the previous sprite stays.
        Sprite[] imgs = UnityEngine.Resources.LoadAll<Sprite>("-UITexture/guntlet_atlas");
        // D2 pads to two digits, so grade 0 looks for "guntlet_image_01" and grade 9 for
        // "guntlet_image_10".
        string imageName = string.Format("guntlet_image_{0:D2}", tableItem.grade + 1);
        foreach (Sprite img in imgs)
        {
            if (img.name == imageName)
            {
                gauntletImage.sprite = img;
                break;
            }
        }


        return true;
    }
    
    public bool SetEquipItem(int gauntletListTableID, bool stone = false)
    {
        GauntletListTableID = gauntletListTableID;

        tableItem = Singleton<GTableMng>.Instance.Key2Item<int, THGauntletListTable>(gauntletListTableID);

        setStone = stone;

        background.color = Color.white;

        itemName.text = Singleton<StringMng>.Instance.GetString(tableItem.name);
        level.text = "level " + (tableItem.grade + 1).ToString();
        attackValue.text = tableItem.attackValue.ToString();
        defenceValue.text = tableItem.defenceValue.ToString();

        int count = 0;

        // Counts the non-zero entries in the equipped gauntlet's stone ID array, treating 0 as an
        // empty slot. For example, IDs {5, 0, 7} give 2.
        for(int i = 0; i < Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.equipStoneUniqueID.Length; i++)
        {
            if(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.equipStoneUniqueID[i] != 0)
            {
                count++;
            }
        }

        stoneCount.text = count.ToString() + " / " + (tableItem.grade + 1);

        if (setStone)
        {
            btnEquipStone.gameObject.SetActive(true);
            btnUpgrade.gameObject.SetActive(false);
        }
        else
        {
            btnUpgrade.gameObject.SetActive(true);
            btnEquipStone.gameObject.SetActive(false);
            // In upgrade mode the counted value is overwritten, so this label always reads zero
            // stones.
            stoneCount.text = 0 + " / " + (tableItem.grade + 1);
        }

        // Grade 0 shows the stone hint only in stone mode, and grade 1 shows the upgrade hint only
        // in upgrade mode. Any other grade leaves both hints as they were.
        if(tableItem.grade == 0)
        {
            if(setStone)
            {
                tutorialStoneEquip.SetActive(true);
                tutorialGauntUp.SetActive(false);
            }
            else
            {
                tutorialStoneEquip.SetActive(false);
                tutorialGauntUp.SetActive(false);
            }
        }
        else if(tableItem.grade == 1)
        {
            if (!setStone)
            {
                tutorialGauntUp.SetActive(true);
                tutorialStoneEquip.SetActive(false);
            }
            else
            {
                tutorialGauntUp.SetActive(false);
                tutorialStoneEquip.SetActive(false);
            }
        }

        Sprite[] imgs = UnityEngine.Resources.LoadAll<Sprite>("-UITexture/guntlet_atlas");
        string imageName = string.Format("guntlet_image_{0:D2}", tableItem.grade + 1);
        foreach (Sprite img in imgs)
        {
            if (img.name == imageName)
            {
                gauntletImage.sprite = img;
                break;
            }
        }

        return true;
    }

    public void OnClickButton()
    {
        if (!setStone)
        {
            Singleton<UIMng>.Instance.FindUI<MainMenu_GauntletPhase_UpgradeUI>().OpenUI(tableItem);
        }
        else
        {
            // The stone list opens for the user's equipped gauntlet table ID, not for this row's
            // entry.
            int gauntletTableID = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.tableID;

            Singleton<UIMng>.Instance.FindUI<MainMenu_EquipStonePhase_ListUI>().OpenUI(gauntletTableID, 0L, 2);
        }
    }
}
