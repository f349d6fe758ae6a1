/*
 * Lists gauntlet grades in a scroll view: the equipped grade first, then the next grade as the one
 * to install, then every higher grade. The list is rebuilt on open, on reset and when other UIs
 * call RefreshList, and it is cleared when the object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_GauntletPhase_ListUI : UISingleBase
{
    public GridLayoutGroup grid;
    private ScrollViewContent contentBase;
	
    protected override void Awake()
    {
        base.Awake();

        this.contentBase = this.GetUIComponent<ScrollViewContent>("scrollView/Viewport/Content");
    }
    public override void OpenUI()
    {
        base.OpenUI();

        RefreshList();
    }
    void OnDisable()
    {
        this.contentBase.RemoveAll();
    }
    /// <summary>
    /// The current grade is used directly as the table row index. With five rows and grade 1, items
    /// for rows 1, 2, 3 and 4 give count 4. At the top grade only the equipped item is added, and
    /// count stays 1.
    /// </summary>
    public void RefreshList()
    {
        this.contentBase.RemoveAll();

        GTable gauntletTable = Singleton<GTableMng>.Instance.GetTable<THGauntletListTable>();
        int curGrade = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.grade;
        //장착중
        GauntletListUIItem listEquipItem = this.contentBase.AddItem<GauntletListUIItem>();
        listEquipItem.SetEquipItem(gauntletTable.Index2Key<int>(curGrade), true);
        int count = 1;        
        if (curGrade < gauntletTable.itemCount - 1)//최고 등급이 아니라면
        {
            //장착하기
            GauntletListUIItem listInstallItem = this.contentBase.AddItem<GauntletListUIItem>();
            listInstallItem.SetEquipItem(gauntletTable.Index2Key<int>(curGrade + 1), false);
            count++;
            for (int i = curGrade + 2; i < gauntletTable.itemCount; ++i)
            {
                GauntletListUIItem listItem = this.contentBase.AddItem<GauntletListUIItem>();
                listItem.SetItem(gauntletTable.Index2Key<int>(i));
                count++;
            }            
        }

        // The grid's constraint count is set to the number of items just added.
        this.grid.constraintCount = count;
    }
    public void OnButtonClose()
    {
        Singleton<UIMng>.Instance.FindUI<MainMenu_TopCategoryUI>().RefreshButtonState();
        this.CloseUI(0.0f);
    }
    public void OnButtonReset()
    {
        // Recreates the gauntlet through ItemManager, then rebuilds the list to match.
        Singleton<ItemManager>.Instance.CreateGauntlet(true);

        RefreshList();
    }
}
