/*
 * Shows one character's profile and stats, and handles choosing it. Awake creates a message
 * listener that OnDestroy finalizes. OpenUI loads the character table row, fills the texts, scales
 * each stat gauge against a fixed maximum, and disables selection for the character already in
 * use. OnClickSelectChar rejects disabled or locked characters with a popup and otherwise asks
 * DivisionManager to select the character. The acknowledgement comes back through
 * OnRecvSelectChar, which stores the new actor ID and closes the panel.
 */
using NetworkCommon;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_CharPhase_DetailUI : UISingleBase, IMessageListener
{
    public NetworkCommon.MessageListener Listener
    {
        get;
        private set;
    }

    /// <summary>
    /// Set by OpenUI and read again by OnClickSelectChar, so a selection always refers to the last
    /// character opened.
    /// </summary>
    private int characterListTableID = 0;
    private RawImage backImage;
    private Text charName;
    private Text subName;
    private Text scriptText;
    private Text passiveText;
    private Button selectCharButton;

    private Image attackGauge { get; set; }
    private Image defenceGauge { get; set; }
    private Image hpGauge { get; set; }
    private Text attackState;
    private Text defenceState;
    private Text hpState;

    /// <summary>
    /// Caps used to scale the gauges. A stat at or above its cap shows a full bar.
    /// </summary>
    private readonly float MAX_STATE_ATTACK = 300f;
    private readonly float MAX_STATE_DEFENCE = 100f;
    private readonly float MAX_STATE_HP = 9000f;

    private void OnDestroy()
    {
        base.OnDestroy();

        // The listener is finalized and cleared only once, even if this runs again.
        if (Listener != null)
        {
            Listener.Finalization();
            Listener = null;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        Listener = new MessageListener(this);

        MatchingUIComponent<RawImage>("backImage");
        charName = GetUIComponent<Text>("profile/name");
        subName = GetUIComponent<Text>("profile/sub_name");
        scriptText = GetUIComponent<Text>("profile/text");
        passiveText = GetUIComponent<Text>("status/passive/script");
        selectCharButton = GetUIComponent<Button>("status/accept");
        attackState = GetUIComponent<Text>("status/atk/atk");
        defenceState = GetUIComponent<Text>("status/def/def");
        hpState = GetUIComponent<Text>("status/hp/hp");
        attackGauge = GetUIComponent<Image>("status/atk/frame/guage");
        defenceGauge = GetUIComponent<Image>("status/def/frame/guage");
        hpGauge = GetUIComponent<Image>("status/hp/frame/guage");
    }

    public void OpenUI(int characterListTableID)
    {
        base.OpenUI();
        this.characterListTableID = characterListTableID;

        THCharacterListTable charInfo = GTableMng.Instance.Key2Item<int, THCharacterListTable>(characterListTableID);
        backImage.texture = SundriesFunc.LoadResource<Texture>(charInfo.backImageName);
        charName.text = StringMng.Instance.GetString(charInfo.name);
        subName.text = StringMng.Instance.GetString(charInfo.subNameString);
        scriptText.text = StringMng.Instance.GetString(charInfo.scriptString);
        passiveText.text = StringMng.Instance.GetString(charInfo.passiveString);

        THStateTable state = GTableMng.Instance.Key2Item<int, THStateTable>(charInfo.actorTableID);
        // Without a state row, the stat texts and gauges keep whatever values the previous
        // character left.
        if (state != null)
        {
            attackState.text = state.attackAbs.ToString();
            defenceState.text = state.defenceAbs.ToString();
            hpState.text = state.hpAbs.ToString();

            // For example, attackAbs 150 over 300 fills half the attack bar. Values above 300
            // clamp to 1.
            float attackGaugeFill = state.attackAbs / MAX_STATE_ATTACK;
            attackGauge.fillAmount = Mathf.Clamp(attackGaugeFill, 0, 1);
            float defenceGaugeFill = state.defenceAbs / MAX_STATE_DEFENCE;
            defenceGauge.fillAmount = Mathf.Clamp(defenceGaugeFill, 0, 1);
            float hpGaugeFill = state.hpAbs / MAX_STATE_HP;
            hpGauge.fillAmount = Mathf.Clamp(hpGaugeFill, 0, 1);
        }

        // Choosing the character already in use is blocked by disabling the Button component,
        // which stops its clicks.
        if (TFMng.Instance.GetTF<UserInfoTF>().userInfo.actorTableID == charInfo.actorTableID)
        {
            selectCharButton.enabled = false;
        }
        else
        {
            selectCharButton.enabled = true;
        }
    }

    public void OnButtonClose()
    {
        CloseUI(0.0f);

        LobbyFrame.Instance.pmFsm.SendEvent("Back");
    }

    public void OnClickSelectChar()
    {
        THCharacterListTable charInfo =
            GTableMng.Instance.Key2Item<int, THCharacterListTable>(characterListTableID);

        if (charInfo != null)
        {
            if (charInfo.enable == false)
            {
                Popup_CommonUI popupUI = UIMng.Instance.FindUI<Popup_CommonUI>();
                popupUI.OpenUI(StringMng.Instance.GetString(700072));
            }
            else if
            (
                 MainFrame.Instance.isSinglePlay
                 && charInfo.actorTableID > 1
                 && !TFMng.Instance.GetTF<UserInfoTF>().isOpenChar(charInfo.actorTableID)
            )
            {
                Popup_CommonUI popupUI = UIMng.Instance.FindUI<Popup_CommonUI>();
                popupUI.OpenUI(StringMng.Instance.GetString(700074));
            }
            else
            {
                // The user's actor ID is not changed here. OnRecvSelectChar sets it when the
                // acknowledgement arrives.
                DivisionManager.Instance.SetSelectChar(this, charInfo.actorTableID);
                LobbyFrame.Instance.selectChatacter.SetSelectedCharacter(charInfo.actorTableID);
            }
        }
    }

    /// <summary>
    /// The attribute routes AckSelectChar packets to this method through the listener created in
    /// Awake.
    /// </summary>
    [ProtocolMethod(eCommand.AckSelectChar, eMethodSequence.First)]
    public void OnRecvSelectChar(Pack_SelectChar selectChar)
    {
        TFMng.Instance.GetTF<UserInfoTF>().userInfo.actorTableID = selectChar.actorTableID;
        CloseUI(0.0f);

        UIMng.Instance.FindUI<MainMenu_TopCategoryUI>().ToggleOff();
    }
}
