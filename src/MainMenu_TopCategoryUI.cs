/*
 * Drives the lobby's always-open top bar: five category toggles, the gold display and the lobby
 * character's script line. Most handlers follow one pattern. If the target panel is already active
 * it is closed. Otherwise UIMng closes every UI and then the target opens, so at most one category
 * panel stays open. The button handlers in the region also set their own toggle on. Some also send
 * an event to the lobby state machine. ToggleOff clears all toggles and sends "Back" only when one
 * of them was on. UpdateGold copies the user's gold from UserInfoTF into the text.
 */
using UnityEngine;
using UnityEngine.UI;

//======================================================================================
//
//		중앙 UI (항상 열려있는 UI 컨트롤 )
//
//======================================================================================
public class MainMenu_TopCategoryUI : UISingleBase
{
    Toggle charButton;
    Toggle storyButton;
    Toggle gauntletButton;
    Toggle stoneButton;
    Toggle versusButton;
    CanvasGroup groupBase;

    // UI_Text
    Text gold;
    Text lobby_script;

    protected override void Awake()
    {
        base.Awake();

        MatchingUIComponent<Toggle>("charButton");
        MatchingUIComponent<Toggle>("storyButton");
        MatchingUIComponent<Toggle>("gauntletButton");
        MatchingUIComponent<Toggle>("stoneButton");
        MatchingUIComponent<Toggle>("versusButton");
        MatchingUIComponent<Text>("lobby_script");

        gold = GetUIComponent<Text>("goldList/Text");
        groupBase = SundriesFunc.GetComponent<CanvasGroup>(gameObject);
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void OpenUI()
    {
        base.OpenUI();
    }

    /// <summary>
    /// Looks up the character row by tableID and shows its localized script string in the lobby
    /// text.
    /// </summary>
    public void SetCharacterScript(int tableID)
    {
        THCharacterListTable table = Singleton<GTableMng>.Instance.Key2Item<int, THCharacterListTable>(tableID);
        lobby_script.text = Singleton<StringMng>.Instance.GetString(table.scriptString);
    }

    // 캐릭터정보 버튼 버튼
    public void OnToggleCharButton()
    {
        // Clicking the same toggle again closes its panel. Otherwise every other UI is closed
        // first, so the list opens alone.
        if( Singleton<UIMng>.Instance.FindUI<MainMenu_CharPhase_ListUI>().isActiveAndEnabled )
            Singleton<UIMng>.Instance.FindUI<MainMenu_CharPhase_ListUI>().CloseUI();
        else
        {
            Singleton<UIMng>.Instance.CloseAllUI();
            Singleton<UIMng>.Instance.FindUI<MainMenu_CharPhase_ListUI>().OpenUI();
        }
    }

    // 결투장 버튼
    public void OnToggleGauntletButton()
    {
        if (Singleton<UIMng>.Instance.FindUI<MainMenu_GauntletPhase_ListUI>().isActiveAndEnabled)
            Singleton<UIMng>.Instance.FindUI<MainMenu_GauntletPhase_ListUI>().CloseUI();
        else
        {
            Singleton<UIMng>.Instance.CloseAllUI();        
            Singleton<UIMng>.Instance.FindUI<MainMenu_GauntletPhase_ListUI>().OpenUI();
        }
    }

    // 보석함 버튼
    public void OnToggleStoneButton()
    {
        if (Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_ListUI>().isActiveAndEnabled)
            Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_ListUI>().CloseUI();
        else
        {
            Singleton<UIMng>.Instance.CloseAllUI();        
            // The stone list takes an argument here, and this handler passes 0.
            Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_ListUI>().OpenUI(0);
        }
    }

    // 대전 버튼
    public void OnToggleVersusButton()
    {
        if (Singleton<UIMng>.Instance.FindUI<MainMenu_VersusPhase_ReadyUI>().isActiveAndEnabled)
            Singleton<UIMng>.Instance.FindUI<MainMenu_VersusPhase_ReadyUI>().CloseUI();
        else
        {
            Singleton<UIMng>.Instance.CloseAllUI();
            // The versus panel is not opened through OpenUI here; GetRanking on the ready panel is
            // called instead.
            Singleton<UIMng>.Instance.FindUI<MainMenu_VersusPhase_ReadyUI>().GetRanking();
        }
    }

    public void EnterOption()
    {
        Singleton<UIMng>.Instance.FindUI<MainMenu_Option>().OpenUI();
    }

    public void EnterAchivement()
    {
        Singleton<AchievementsMng>.Instance.ShowAchievementList();
    }

    public void RefreshButtonState()
    {
        // Setting isOn on a Unity Toggle fires its onValueChanged event for each toggle whose
        // value actually changes.
        storyButton.isOn = false;
        gauntletButton.isOn = false;
        stoneButton.isOn = false;
        charButton.isOn = false;
        versusButton.isOn = false;
    }

    public void ToggleOff()
    {
        // The guard keeps "Back" from reaching the state machine when nothing was selected.
        // Toggles are cleared here and then cleared again by RefreshButtonState.
        if (charButton.isOn || gauntletButton.isOn || stoneButton.isOn || storyButton.isOn || versusButton.isOn)
        {
            charButton.isOn = false;
            gauntletButton.isOn = false;
            stoneButton.isOn = false;
            storyButton.isOn = false;
            versusButton.isOn = false;

            RefreshButtonState();

            LobbyFrame.Instance.pmFsm.SendEvent("Back");
        }
    }

    #region local resource edit
    /// <summary>
    /// 스토리 버튼
    /// </summary>
    public void OnButtonStory()
    {          
        if (Singleton<UIMng>.Instance.FindUI<Worldmap_Board>().isActiveAndEnabled)
            Singleton<UIMng>.Instance.FindUI<Worldmap_Board>().CloseUI();
        else
        {
            Singleton<UIMng>.Instance.CloseAllUI();            
            // Unlike the toggle handlers above, these button handlers switch their own toggle on
            // so the bar matches the panel just opened.
            storyButton.isOn = true;
            Singleton<UIMng>.Instance.FindUI<Worldmap_Board>().OpenUI();
        }
    }

    /// <summary>
    /// 결투장 버튼
    /// </summary>
    public void OnButtonGauntlet()
    {
        if (Singleton<UIMng>.Instance.FindUI<MainMenu_GauntletPhase_ListUI>().isActiveAndEnabled)
            Singleton<UIMng>.Instance.FindUI<MainMenu_GauntletPhase_ListUI>().CloseUI();
        else
        {
            Singleton<UIMng>.Instance.CloseAllUI();
            gauntletButton.isOn = true;
            Singleton<UIMng>.Instance.FindUI<MainMenu_GauntletPhase_ListUI>().OpenUI();
        }        
    }

    /// <summary>
    /// 보석장착 버튼
    /// </summary>
    public void OnButtonStoneEquip()
    {
        if (Singleton<UIMng>.Instance.FindUI<MainMenu_EquipStonePhase_ListUI>().isActiveAndEnabled)
            Singleton<UIMng>.Instance.FindUI<MainMenu_EquipStonePhase_ListUI>().CloseUI();
        else
        {
            Singleton<UIMng>.Instance.CloseAllUI();

            stoneButton.isOn = true;
            // The stone to equip is found from getStoneTemp by table ID. Its uniqueID goes to the
            // equip list together with the equipped gauntlet's tableID and the value 1. The stone
            // list is then closed so only the equip list stays open.
            Stone stone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStoneByTableID(
                Singleton<TFMng>.Instance.GetTF<UserInfoTF>().getStoneTemp
            );
            Singleton<UIMng>.Instance.FindUI<MainMenu_EquipStonePhase_ListUI>().OpenUI(
                Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.tableID,
                stone.uniqueID,
                1
            );
            Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_ListUI>().CloseUI();
             
        }        
    }

    /// <summary>
    /// 캐릭터 체인지 버튼
    /// </summary>
    public void OnButtonCharacterChange()
    {
        if (Singleton<UIMng>.Instance.FindUI<MainMenu_CharPhase_DetailUI>().isActiveAndEnabled)
            Singleton<UIMng>.Instance.FindUI<MainMenu_CharPhase_DetailUI>().CloseUI();
        else
        {
            Singleton<UIMng>.Instance.CloseAllUI();            
            charButton.isOn = true;
            // The lobby state machine is moved to "CharInfoPhase" before the detail panel opens
            // for getCharacterTemp.
            LobbyFrame.Instance.pmFsm.SendEvent("CharInfoPhase");
            Singleton<UIMng>.Instance.FindUI<MainMenu_CharPhase_DetailUI>().OpenUI(
                Singleton<TFMng>.Instance.GetTF<UserInfoTF>().getCharacterTemp
            );
        }
    }

    public void UpdateGold()
    {
        // When UserInfoTF is not available, the text falls back to "0" instead of reading
        // userInfo.
        if (Singleton<TFMng>.Instance.GetTF<UserInfoTF>() != null)
        {
            gold.text = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.gold.ToString();
        }
        else
        {
            gold.text = "0";
        }
    }

    #endregion
}
