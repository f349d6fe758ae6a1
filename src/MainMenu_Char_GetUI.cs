/*
 * Shows a character's name, description and thumbnail from the character table. It offers a close
 * button and a change button; the change button starts loading the lobby scene and records the
 * current stage and this character in UserInfoTF.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_Char_GetUI : UISingleBase
{
    private int charTableID;
    private Image backImage;
    private Text charName;
    private Text charScript;

    protected override void Awake()
    {
        base.Awake();
        this.backImage = this.GetUIComponent<Image>("icon_box/backImage");
        this.charName = this.GetUIComponent<Text>("name");
        this.charScript = this.GetUIComponent<Text>("script");
    }

    public void OpenUI(int charTableID)
    {
        base.OpenUI();

        this.charTableID = charTableID;

        THCharacterListTable charDB = Singleton<GTableMng>.Instance.Key2Item<int, THCharacterListTable>(charTableID);

        this.charName.text = Singleton<StringMng>.Instance.GetString(charDB.name);
        this.charScript.text = Singleton<StringMng>.Instance.GetString(charDB.scriptString);

        // Loads every sprite in the atlas and keeps the first one whose name matches, e.g.
        // actorTableID 7 gives "chr_thum_07". With no match, the previous sprite stays.
        Sprite[] sprites = Resources.LoadAll<Sprite>("-UITexture/starfall_ui_atlas");

        string imageName = string.Format("chr_thum_{0:D2}", charDB.actorTableID);

        foreach(Sprite sprite in sprites)
        {
            if( sprite.name == imageName )
            {
                this.backImage.sprite = sprite;
                break;
            }
        }
    }

    public void OnButtonClose()
    {
        this.CloseUI(0.0f);
    }

    public void OnButtonChange()
    {
        Singleton<TFMng>.Instance.GetTF<MatchingTF>().InitListUserInfo();
        SoundManager.Instance.ResetSound();
        // The lobby scene loads as a coroutine started by name on GameFrame. The lines after it
        // record the matching stage, a lobby step of 6 and this character's table ID in
        // UserInfoTF.
        GameFrame.Instance.StartCoroutine("StartLoadScene", "LobbyScene");
        Singleton<TFMng>.Instance.GetTF<UserInfoTF>().lastOpenStage = Singleton<TFMng>.Instance.GetTF<MatchingTF>().stageTableID;
        Singleton<TFMng>.Instance.GetTF<UserInfoTF>().lobbyUIStep = 6;
        Singleton<TFMng>.Instance.GetTF<UserInfoTF>().getCharacterTemp = charTableID;
    }
}
