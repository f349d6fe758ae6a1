/*
 * Pause panel for a battle: ShowPause toggles pause by setting Time.timeScale to 0 or 1 and
 * showing the background, SetInit matches the sound toggles to the saved mute flags, and the
 * toggle handlers flip a mute state only when its toggle disagrees with that flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseUI : UISingleBase
{
    Text remainTime;
    Toggle SoundButton_1;
    Toggle SoundButton_2;
    Button OutButton;
    Button OKButton;
    Image background;

    private bool pause;

    protected override void Awake()
    {
        base.Awake();
        MatchingUIComponent<Text>("remainTime");

        MatchingUIComponent<Toggle>("SoundButton_1");
        MatchingUIComponent<Toggle>("SoundButton_2");
        MatchingUIComponent<Button>("OutButton");
        MatchingUIComponent<Button>("OKButton");
        MatchingUIComponent<Image>("background");
    }

    public void ShowPause()
    {
        // Pausing is refused when either active side has 10 stamina or less, or the tutorial is
        // not cleared; a pause that is already on is lifted instead.
        if( GameFrame.Instance.activeAlly.stateBase.stamina <= 10.0f || GameFrame.Instance.activeEnemy.stateBase.stamina <= 10.0f || GameFrame.Instance.tutorialClear == false )
        {
            if (pause == true)
            {
                pause = !pause;
                background.gameObject.SetActive(pause);
                Time.timeScale = 1.0f;
            }

            return;
        }
        
        pause = !pause;
        background.gameObject.SetActive(pause);

        SetInit();
		
        if (pause)
        {
            Time.timeScale = 0.0f;

        }
        else
        {
            Time.timeScale = 1.0f;
        }
    }

    void SetInit()
    {
        // A saved 0 or a missing key means not muted, so the toggle shows on.
        bool IsOnBGM = (PlayerPrefs.GetInt(SoundManager.Instance.isMuteBGM, 0) == 0);
        bool IsOnEffeck = (PlayerPrefs.GetInt(SoundManager.Instance.isMuteEffect, 0) == 0);

        SoundButton_1.isOn = IsOnBGM;
        SoundButton_2.isOn = IsOnEffeck;
    }

    protected override void Update()
    {
        base.Update();
        remainTime.text = string.Format("{0:0}", GameFrame.Instance.remainTime);
    }

    public void ShowBGM ()
    {
        // SetInit 이 저장된 값으로 토글을 맞출 때는 바꾸지 않는다
        if (SoundButton_1.isOn == (PlayerPrefs.GetInt(SoundManager.Instance.isMuteBGM, 0) == 0))
            return;
        SoundManager.Instance.SetMuteBGM();
    }

    public void ShowEffect()
    {
        if (SoundButton_2.isOn == (PlayerPrefs.GetInt(SoundManager.Instance.isMuteEffect, 0) == 0))
            return;
        SoundManager.Instance.SetMuteEffect();
    }

    public void ButtonOutGame()
    {
        // Restore normal time first, since ShowPause may have left it at 0, then switch to
        // DrawResult and load the lobby.
        Time.timeScale = 1.0f;
        GameFrame.Instance.ChangeBattleState(GameFrame.BattleState.DrawResult);
        GameFrame.Instance.StartCoroutine("StartLoadScene", "LobbyScene");
    }
}
