/*
 * Options window that reads and writes settings in PlayerPrefs: language under "Language" (default
 * Korean), quality level under "Graphics" (default 2), and BGM and effect mute flags under keys
 * taken from SoundManager. OpenUI sets every toggle from the stored values, and the toggle
 * handlers write changes back and apply them. The window also opens the staff credits and a
 * support mail with device details. It also opens the terms and privacy pages, plus a confirmed
 * reset of cleared maps.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_Option : UISingleBase
{
    // 언어
    string Language = "Language";
    // 화질
    string Graphics = "Graphics";

    string LANGUAGE_KOREA = "Korean";
    string LANGUAGE_ENGLISH = "English";

    /// <summary>
    /// These values go straight to QualitySettings.SetQualityLevel, so they must match the
    /// project's quality level order.
    /// </summary>
    int GRAPHIC_HIGH = 2;
    int GRAPHIC_MIDDLE = 1;
    int GRAPHIC_LOW = 0;

    bool muteBGM = false;
    bool muteEffect = false;

    Toggle KoreanButton;
    Toggle EnglishButton;

    Toggle GraphicButton_1;
    Toggle GraphicButton_2;
    Toggle GraphicButton_3;

    Toggle SoundButton_1;
    Toggle SoundButton_2;

    Button Staff;

    Button OkButton;
    Button CloseButton;
    Button ClauseButton;
    Text MailTo;

	string URL_Policy_QA = "https://qa-cs.publisher.example/policy/terms?companyCd=PUBLISHER&gameCd=STARFALL";	// 약관
	string URL_Privacy_QA = "https://qa-cs.publisher.example/policy/privacy?companyCd=PUBLISHER&gameCd=STARFALL";	// 개인 정보 처리 방침

	string URL_Policy_Real = "https://cs.publisher.example/policy/terms?companyCd=PUBLISHER&gameCd=STARFALL";	// 약관
	string URL_Privacy_Real = "https://cs.publisher.example/policy/privacy?companyCd=PUBLISHER&gameCd=STARFALL";	// 개인 정보 처리 방침

	void Awake()
    {
		base.Awake();

        MatchingUIComponent<Toggle>("GraphicButton_1");
        MatchingUIComponent<Toggle>("GraphicButton_2");
        MatchingUIComponent<Toggle>("GraphicButton_3");

        MatchingUIComponent<Toggle>("SoundButton_1");
        MatchingUIComponent<Toggle>("SoundButton_2");

        MatchingUIComponent<Button>("Staff");
        MatchingUIComponent<Button>("OkButton");
        MatchingUIComponent<Button>("CloseButton");
        MatchingUIComponent<Button>("ClauseButton");
        MatchingUIComponent<Toggle>("KoreanButton");
        MatchingUIComponent<Toggle>("EnglishButton");
        MailTo = GetUIComponent<Text>("Option_UI/Support/Mailto/Text");
    }

    public override void OpenUI()
    {
		base.OpenUI();

        // With nothing saved yet, the high level is used.
        int graphicLevel = PlayerPrefs.GetInt(Graphics, GRAPHIC_HIGH);

        // 언어 설정
        ResetLanguage();

        // 화질 설정
		GraphicButton_1.isOn = (graphicLevel == GRAPHIC_HIGH ? true : false);
        // Numbering is reversed: button 1 is high and button 3 is low; a stored value outside 0..2
        // leaves all three off.
        GraphicButton_2.isOn = (graphicLevel == GRAPHIC_MIDDLE ? true : false);
		GraphicButton_3.isOn = (graphicLevel == GRAPHIC_LOW ? true : false);

        // 사운드 설정
        bool bgm = (PlayerPrefs.GetInt(SoundManager.Instance.isMuteBGM, 0) == 0 ? true : false);   // 음소거 여부
        // A stored 0 means not muted, so a toggle that is on means the sound plays.
        bool effect = (PlayerPrefs.GetInt(SoundManager.Instance.isMuteEffect, 0) == 0 ? true : false); // 음소거 여부
        SoundButton_1.isOn = bgm;
        SoundButton_2.isOn = effect;
    }

    // 언어 설정
    public void ResetLanguage()
    {
        // A missing preference counts as Korean; any stored value other than the two names leaves
        // both toggles off.
        KoreanButton.isOn = (!PlayerPrefs.GetString(Language, LANGUAGE_KOREA).Equals(LANGUAGE_KOREA) ? false : true);
        EnglishButton.isOn = (!PlayerPrefs.GetString(Language, LANGUAGE_KOREA).Equals(LANGUAGE_ENGLISH) ? false : true);
    }

    // 언어 설정 / 변경
    public void SetLanguage(string lang)
    {
        // The comparison must run before saving, otherwise the stored value would always equal
        // lang and the confirmation would never open.
        if (PlayerPrefs.GetString(Language, LANGUAGE_KOREA) != lang)
        {
            Singleton<UIMng>.Instance.FindUI<MainMenu_Language>().OpenUI();
        }

        PlayerPrefs.SetString(Language, lang);
    }

    // 화질 설정
    public void SetGraphics(int level)
    {
        // The level is saved and also applied at once.
        PlayerPrefs.SetInt(Graphics, level);
        QualitySettings.SetQualityLevel(level);
    }

    // 배경음 끄고/ 켜기
    public void ShowBGM()
    {
        // OpenUI 가 저장된 값으로 토글을 맞출 때는 바꾸지 않는다
        if (SoundButton_1.isOn == (PlayerPrefs.GetInt(SoundManager.Instance.isMuteBGM, 0) == 0))
            return;
        // Example: stored 0 (playing) and the toggle switched off gives false == true, so
        // SetMuteBGM runs; a toggle already matching the stored flag returns early.
        SoundManager.Instance.SetMuteBGM();
    }

    // 효과음 끄고/ 켜기
    public void ShowEffect()
    {
        // Same comparison as ShowBGM, against the effect mute key.
        if (SoundButton_2.isOn == (PlayerPrefs.GetInt(SoundManager.Instance.isMuteEffect, 0) == 0))
            return;
        SoundManager.Instance.SetMuteEffect();
    }

    // 제작진
    public void ShowStaff()
    {
        Singleton<UIMng>.Instance.FindUI<EndingScript>().OpenUI();
        // The effect player's game object is deactivated while the credits open.
        SoundManager.Instance.Effect.gameObject.SetActive(false);
    }
    // Window close
    public void OnButtonClose()
    {
        // The top bar buttons are refreshed before this window closes.
        Singleton<UIMng>.Instance.FindUI<MainMenu_TopCategoryUI>().RefreshButtonState();
        CloseUI(0f);
    }

    // Init Play
    public void OnButtonInitPlay()
    {
		// 팝업창
		Popup_CommonUI commonPopupUI = Singleton<UIMng>.Instance.FindUI<Popup_CommonUI>();
		commonPopupUI.OpenUI(Singleton<StringMng>.Instance.GetString(700075), true);
        // Moving the popup to last sibling draws it above this window; OK then calls OnInitPlay.
        commonPopupUI.transform.SetAsLastSibling();

		// yes 누를 경우
		commonPopupUI.OnOK = OnInitPlay;
    }

    // Yes 목록 컨텐츠만 초기화
    public void OnInitPlay()
    {
        // Clears the map clear data, then closes through OnButtonClose so the top bar refreshes
        // too.
        Singleton<TFMng>.Instance.GetTF<UserInfoTF>().InitClearMap();

        OnButtonClose();
    }

    // Send Mail !!
    // ==> 디바이스 정보 / 건의 사항 
    public void SenderMail()
    {
        // The recipient address is read from the support label shown in the window.
        string mailaddress = MailTo.text;
        string subject = EscapeURL(Singleton<StringMng>.Instance.GetString(100030));
        // EscapeDataString turns spaces into %20 and encodes '&', so the text cannot break the
        // mailto query.
        string body = EscapeURL(Singleton<StringMng>.Instance.GetString(700079) + "  Device Model : " + SystemInfo.deviceModel + "  /  Device OS : " + SystemInfo.operatingSystem);
		Application.OpenURL("mailto:" + mailaddress + "?subject=" + subject + "&body=" + body);
    }

    private string EscapeURL(string url)
    {
        return System.Uri.EscapeDataString(url);
    }

	public void EnterClause()
	{
		// Both links open the production addresses.
		Application.OpenURL(URL_Policy_Real);
	}

	public void EnterPrivacy()
	{
		Application.OpenURL(URL_Privacy_Real);
	}
}
