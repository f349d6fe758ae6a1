/*
 * Fills one character-list row from a character table entry and sends its click to the character
 * detail screen. Awake caches the row's labels, buttons and lock image once, and SetItem must run
 * before OnClickButton, because the click passes on the table ID that SetItem stores.
 */
using UnityEngine;
using UnityEngine.UI;
using TeamLib;
using TeamLib.Table;

public class CharListUIItem : UIItemBase
{
    RawImage backImage;
    Text playerNameNormal;
    Text playerNameSelected;
    Button selectButton;
    Button normalButton;

    /// <summary>
    /// Key stored by SetItem and passed to the detail UI on click. It stays 0 until SetItem runs.
    /// </summary>
    int characterListTableID;

    RectTransform lockImage;

    public GameObject tutorialChar;

    protected override void Awake()
    {
        base.Awake();

        this.MatchingUIComponent<RawImage>("backImage", true);
        playerNameNormal = this.GetUIComponent<Text>("nomal_button/buttonText", true);
        playerNameSelected = this.GetUIComponent<Text>("selected_button/buttonText", true);

        normalButton = this.GetUIComponent<Button>("nomal_button", true);
        selectButton = this.GetUIComponent<Button>("selected_button", true);

        lockImage = this.GetUIComponent<RectTransform>("lock", true);
    }

    public void OnClickButton()
    {
        LobbyFrame.Instance.pmFsm.SendEvent("CharInfoPhase");
        Singleton<UIMng>.Instance.FindUI<MainMenu_CharPhase_DetailUI>().OpenUI(characterListTableID);
    }

    public bool SetItem(int characterListTableID)
    {
        this.characterListTableID = characterListTableID;

        THCharacterListTable characterListTable = Singleton<GTableMng>.Instance.Key2Item<int, THCharacterListTable>(characterListTableID);

        backImage.texture = SundriesFunc.LoadResource<Texture>(characterListTable.backImageName);

        // The row for the user's current actor shows the selected button and writes the name
        // there. Every other row hides that button and writes the name on the normal button, so
        // each call fills only one of the two labels.
        if (Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.actorTableID == characterListTable.actorTableID)
        {
            selectButton.gameObject.SetActive(true);
            playerNameSelected.text = Singleton<StringMng>.Instance.GetString(characterListTable.name);
        }
        else
        {
            selectButton.gameObject.SetActive(false);
            playerNameNormal.text = Singleton<StringMng>.Instance.GetString(characterListTable.name);
        }

        // The lock shows only in single play, for an actor whose table ID is above 1 and that the
        // user has not opened. Actor IDs of 1 or below are never locked here.
        if (MainFrame.Instance.isSinglePlay && characterListTable.actorTableID > 1 && !Singleton<TFMng>.Instance.GetTF<UserInfoTF>().isOpenChar(characterListTable.actorTableID))
        {
            lockImage.gameObject.SetActive(true);
        }
        else
        {
            lockImage.gameObject.SetActive(false);
        }

        Debug.Log("tableitem name : " + characterListTable.name);

        // The tutorial marker is matched against the entry's name string ID, not its table key.
        if (characterListTable.name == 200016)
        {
            tutorialChar.SetActive(true);
        }
        else
        {
            tutorialChar.SetActive(false);
        }

        return true;
    }
}
