/*
 * Shows the matchmaking search screen with a cancel button. OpenUI shows the searching emblem and
 * status text. BeginCountdown switches to the matched emblem, disables cancel and starts a
 * two-second count. Update ticks the count down while MainMenu_VersusPhase_WaitUI is inactive; at
 * zero it closes this screen and opens the wait screen with its own countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_searchUI : UISingleBase
{
    private Text statusText;
    private Button cancelButton;

    private RectTransform searching_emb;
    private RectTransform matching_emb;

    private bool beginCountdown;
    private float countdownDelta;

    protected override void Awake()
    {
        base.Awake();

        statusText = GetUIComponent<Text>("status",true);
        cancelButton = GetUIComponent<Button>("cancelButton",true);

        searching_emb = GetUIComponent<RectTransform>("searching_emb",true);
        matching_emb = GetUIComponent<RectTransform>("matching_emb",true);
    }
    public virtual void OpenUI()
    {
        base.OpenUI();

        beginCountdown = false;
        countdownDelta = 0.0f;

        searching_emb.gameObject.SetActive(true);
        matching_emb.gameObject.SetActive(false);

        statusText.text = StringMng.Instance.GetString(700069);
    }
    protected override void Update()
    {
        base.Update();

        // The count pauses while the wait screen is already active.
        if (beginCountdown && !UIMng.Instance.FindUI<MainMenu_VersusPhase_WaitUI>().isActiveAndEnabled)
        {
            countdownDelta -= Time.deltaTime;
            countdownDelta = Mathf.Max(0.0f, countdownDelta);
            statusText.text = string.Format(StringMng.Instance.GetString(700070) + "{0}", Mathf.Ceil(countdownDelta));

            // countdownDelta is clamped at 0, so this becomes true exactly when time has run out;
            // 0.3 seconds left still shows 1.
            if(Mathf.Ceil(countdownDelta) == 0f)
            {
                CloseUI();
                UIMng.Instance.FindUI<MainMenu_VersusPhase_WaitUI>().OpenUI();
                UIMng.Instance.FindUI<MainMenu_VersusPhase_WaitUI>().BeginCountdown();
            }
        }
    }

    public void OnButtonCancel()
    {
        // Cancels the matching request made from the ready screen, then closes.
        TFMng.Instance.GetTF<MatchingTF>().RequestCancelMatching();
        CloseUI();
    }

    public void BeginCountdown()
    {
        cancelButton.interactable = false;
        this.beginCountdown = true;
        this.countdownDelta = 2.0f;

        searching_emb.gameObject.SetActive(false);
        matching_emb.gameObject.SetActive(true);
    }
}
