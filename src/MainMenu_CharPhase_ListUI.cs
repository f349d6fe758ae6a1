/*
 * Lists every character table entry in a scroll view, rebuilt each time the panel opens and
 * cleared when it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_CharPhase_ListUI : UISingleBase
{
    private ScrollViewContent contentBase;

    protected override void Awake()
    {
        base.Awake();

        contentBase = GetUIComponent<ScrollViewContent>("scrollView/Viewport/Content");
    }

    public override void OpenUI()
    {
        base.OpenUI();

        RefreshList();
    }

    private void OnDisable()
    {
        contentBase.RemoveAll();
    }

    /// <summary>
    /// Clears the list, then adds one item per table row in index order, passing the row's key.
    /// </summary>
    public void RefreshList()
    {
        contentBase.RemoveAll();

        GTable characterListTable = GTableMng.Instance.GetTable<THCharacterListTable>();
        for (int i = 0; i < characterListTable.itemCount; ++i)
        {
            CharListUIItem item = contentBase.AddItem<CharListUIItem>();
            item.SetItem(characterListTable.Index2Key<int>(i));
        }
    }

    /// <summary>
    /// Refreshes the top category buttons before closing.
    /// </summary>
    public void OnButtonClose()
    {
        UIMng.Instance.FindUI<MainMenu_TopCategoryUI>().RefreshButtonState();

        CloseUI(0.0f);
    }
}
