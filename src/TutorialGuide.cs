/*
 * Runs an in-battle tutorial as a sequence of steps, each with text loaded from a Korean or
 * English tutorial table keyed by the step's enum value. OpenUI resets to the first step and shows
 * numbered guide panels one at a time, and tapping advances them until guide 5, when the step UI
 * appears and the missions start. CheckMission receives action data, counts successes for the
 * current step and, at the step's clear count, starts NextStap. NextStap loads the next row, runs
 * that step's setup in CheckStap and refreshes the text. In each step, a ten-second timer reveals
 * a skip button that moves straight to the next step through EnterSkip.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TeamLib;
using TeamLib.Table;

public class TutorialGuide : UISingleBase
{
    public MAInputController inputController;

    public Animator clearAnimator;

    /// <summary>
    /// Steps in play order. Each member's integer value is the key into the tutorial tables, and
    /// NextStap and EnterSkip advance by incrementing it, so reordering members changes both the
    /// play order and the rows that are read.
    /// </summary>
    public enum Stap
    {
        None = 0,
        stap1_1,
        stap1_2,
        stap1_3,
        stap2_1,
        stap2_2,
        stap2_3,
        stap3_1,
        stap4_1,
        stap5_1,
        stap5_2,
        stap5_3,
        stap6_1,
        stap7_1,
        stap8_1,
        stap9_1,
        stap10_1,

        /// <summary>
        /// Marker after the last step. NextStap stops loading rows once it reaches this value.
        /// </summary>
        stapEnd,
    }

    public Stap tutorialStap;

    /// <summary>
    /// Only one table/item pair is filled, chosen by the language preference in OpenUI. The other
    /// pair stays unset.
    /// </summary>
    GTable tutorialTable;
    THTutorialTable tutorialItem;

    GTable tutorialTableEnglish;
    THTutorialTableEnglish tutorialItemEnglish;

    public Text titleText;
    public Text tipText;
    public Text missionText;

    public GameObject blindLeft;
    public GameObject blindCenter;
    public GameObject blindRight;
    public GameObject blindBottom;
    public GameObject blindAtkIgh;
    public GameObject blindDefIgh;
    /// <summary>
    /// Each skill highlight is shown at most once, since nothing here clears these flags.
    /// </summary>
    bool showAtkIgh;
    bool showDefIgh;

    /// <summary>
    /// Progress toward missionClearCount for the current step. It is zeroed whenever a step is
    /// entered.
    /// </summary>
    public int missionCount;
    int missionClearCount;

    /// <summary>
    /// Delay between clearing a step and loading the next one. It is also the defence-state wait
    /// and the input-unlock delay in stap9_1.
    /// </summary>
    float nextStopWaitTime;

    public TimingResultUI.ResultType resultType;

    public GameObject buttonNext;
    public GameObject buttonSkip;

    public List<GameObject> UIGuide;
    public List<GameObject> UIStap;

    /// <summary>
    /// Number of the guide panel in play. GetGuide finds the panel whose name contains this number.
    /// </summary>
    int guideCount;

    /// <summary>
    /// Gate for ButtonNext. It becomes true once a guide panel has been activated.
    /// </summary>
    bool next;

    public GameObject touchButton;

    public bool CriticalTuto;

    public bool DefenceTuto;

    private float tutorialSkipTime;

    /// <summary>
    /// Indexed by SetTextColor with three combos of three entries each. Within a combo, each later
    /// entry highlights one more input, so index 4 highlights the first two inputs of R / L / R.
    /// </summary>
    private string[] comboMessage =
    {
        "[<color=#44ccffff>L</color> / R / R {0}]",
        "[<color=#44ccffff>L</color> / <color=#44ccffff>R</color> / R {0}]",
        "[<color=#44ccffff>L</color> / <color=#44ccffff>R</color> / <color=#44ccffff>R</color> {0}]",
        "[<color=#44ccffff>R</color> / L / R {0}]",
        "[<color=#44ccffff>R</color> / <color=#44ccffff>L</color> / R {0}]",
        "[<color=#44ccffff>R</color> / <color=#44ccffff>L</color> / <color=#44ccffff>R</color> {0}]",
        "[<color=#44ccffff>R</color> / L / L {0}]",
        "[<color=#44ccffff>R</color> / <color=#44ccffff>L</color> / L {0}]",
        "[<color=#44ccffff>R</color> / <color=#44ccffff>L</color> / <color=#44ccffff>L</color> {0}]",
    };

    /// <summary>
    /// Set by SetRageUI so the rage guide opens only once.
    /// </summary>
    bool showRageUI;

    string language;

    protected override void Awake()
    {
        base.Awake();

        nextStopWaitTime = 1.5f;
        // Starts as Bad, so the timing steps count nothing until SetResultType reports a result.
        resultType = TimingResultUI.ResultType.Bad;
    }

    public override void OpenUI()
    {
        base.OpenUI();

        guideCount = 1;
        next = false;
        tutorialStap = Stap.stap1_1;

        // Any language other than Korean uses the English table.
        language = PlayerPrefs.GetString("Language", "Korean");

        if (language.Equals("Korean"))
        {
            tutorialTable = Singleton<GTableMng>.Instance.GetTable<THTutorialTable>();
            tutorialItem = tutorialTable.Key2Item<int, THTutorialTable>((int)tutorialStap);
        }
        else
        {
            tutorialTableEnglish = Singleton<GTableMng>.Instance.GetTable<THTutorialTableEnglish>();
            tutorialItemEnglish = tutorialTableEnglish.Key2Item<int, THTutorialTableEnglish>((int)tutorialStap);
        }

        inputController = GameFrame.Instance.activeAlly.GetComponent<MAInputController>();

        // Step UI stays hidden during the opening guides. TutorialStapStart turns it on.
        for (int i = 0; i < UIStap.Count; i++)
        {
            UIStap[i].SetActive(false);
        }

        StartCoroutine(ShowGuideUI());
    }

    protected override void Update()
    {
        base.Update();

        // Only the final step watches for rage mode.
        if (tutorialStap != Stap.stap10_1)
            return;


        // When either fighter enters rage, the game pauses and the current guide opens. This works
        // because ShowGuideUI counts unscaled time, which still runs at time scale 0.
        if (GameFrame.Instance.activeAlly.modeRage || GameFrame.Instance.activeEnemy.modeRage)
        {
            if (!showRageUI)
            {
                Time.timeScale = 0.0f;
                StartCoroutine(ShowGuideUI());

                SetRageUI(GameFrame.Instance.activeAlly.modeRage);
            }
        }
    }

    void SetRageUI(bool ally)
    {
        // For an enemy rage, the blinds and guide inside the panel are shifted 1055 units along x.
        if(ally == false)
        {
            Transform[] blindTr = GetGuide(guideCount).transform.GetComponentsInChildren<Transform>(true);
            foreach (Transform tr in blindTr)
            {
                if (tr.name.Contains("blind_obj_3") || tr.name.Contains("blind_obj_4") || tr.name.Contains("guide"))
                {
                    tr.transform.localPosition += new Vector3(1055.0f, 0.0f, 0.0f);
                }
            }
        }

        showRageUI = true;
    }

    public IEnumerator ShowGuideUI()
    {
        // From guide 5 on, the Next button stays hidden and guides advance by tapping the screen.
        if (guideCount >= 5)
        {
            buttonNext.SetActive(false);
        }

        // Only counts below 8 show a panel. Higher counts show nothing.
        if (guideCount < 8)
        {
            // next blocks ButtonNext until the panel is active.
            next = false;
            GetGuide(guideCount).SetActive(true);
            next = true;

            if (guideCount >= 5)
            {
                // Waits one second of unscaled time, so it also runs while paused, then shows the
                // touch button for guides 5 and up.
                float delay = 1.0f;
                while (true)
                {
                    delay -= Time.unscaledDeltaTime;
                    if (delay < 0.0f)
                    {
                        ShowTouchButton();
                        yield break;
                    }
                    yield return null;
                }
            }
        }
    }

    public void ShowTouchButton()
    {
        touchButton.SetActive(true);
    }

    public void HideTouchButton()
    {
        touchButton.SetActive(false);
    }

    public void ButtonNext()
    {
        if (next == false)
            return;

        // The current panel is hidden in every case, including stap10_1, where the count does not
        // advance.
        GetGuide(guideCount).SetActive(false);

        if(tutorialStap == Stap.stap10_1)
        {
            return;
        }

        ++guideCount;
        

        // Guides 1 to 4 form the opening. Reaching 5 during stap1_1 starts the step missions after
        // a one-second wait instead of showing another guide.
        if (guideCount == 5 && tutorialStap == Stap.stap1_1)
        {
            buttonNext.SetActive(false);

            StartCoroutine(TutorialStapStart());
            return;
        }
        else if((guideCount == 6 && tutorialStap == Stap.stap3_1)
            || (guideCount == 7 && tutorialStap == Stap.stap6_1))
        {
            // For guide 6 in stap3_1 and guide 7 in stap6_1, the count advances but no panel is
            // shown from here. These are the same values EnterSkip sets for those steps.
            return;
        }
        else
        {
            StartCoroutine(ShowGuideUI());
        }
    }

    IEnumerator TutorialStapStart()
    {
        // Scaled wait, so it does not finish while time scale is 0.
        yield return new WaitForSeconds(1.0f);

        for (int i = 0; i < UIStap.Count; i++)
        {
            UIStap[i].SetActive(true);
        }

        CheckStap();
        SetMessage();
        // Started by name so that NextStap can stop it with StopCoroutine by name.
        StartCoroutine("CheckSkipButton");
    }

    public void OnClose()
    {
        CloseUI(0f);
    }

    GameObject GetGuide(int value)
    {
        // Returns the first panel whose name contains the number as text, or null if none does.
        return UIGuide.Find(x => x.name.Contains(value.ToString()));
    }

    void SetMessage()
    {
        // missionClearCount is copied from the row. A row with a positive count formats its
        // mission with the current and required counts, for example 2 and 3. Otherwise the mission
        // text is shown as is.
        if (language.Contains("Korean"))
        {
            missionClearCount = tutorialItem.missionClearCount;

            titleText.text = tutorialItem.title;
            tipText.text = tutorialItem.tip;

            if (tutorialItem.missionClearCount > 0)
            {
                missionText.text = string.Format(tutorialItem.mission, missionCount, missionClearCount);
            }
            else
            {
                missionText.text = tutorialItem.mission;
            }
        }
        else
        {
            missionClearCount = tutorialItemEnglish.missionClearCount;

            titleText.text = tutorialItemEnglish.title;
            tipText.text = tutorialItemEnglish.tip;

            if (tutorialItemEnglish.missionClearCount > 0)
            {
                missionText.text = string.Format(tutorialItemEnglish.mission, missionCount, missionClearCount);
            }
            else
            {
                missionText.text = tutorialItemEnglish.mission;
            }
        }
    }

    void SetMissionText(bool reset = false)
    {
        // reset zeroes progress without the success animation. Otherwise progress rises by one,
        // and the trigger is reset before being set so a quick repeat still fires.
        if (reset)
        {
            missionCount = 0;
        }
        else
        {
            clearAnimator.ResetTrigger("Success");
            missionCount++;
            clearAnimator.SetTrigger("Success");
        }

        if (language.Contains("Korean"))
        {
            if (tutorialItem.missionClearCount > 0)
            {
                missionText.text = string.Format(tutorialItem.mission, missionCount, missionClearCount);
            }
            else
            {
                missionText.text = tutorialItem.mission;
            }
        }
        else
        {
            if (tutorialItemEnglish.missionClearCount > 0)
            {
                missionText.text = string.Format(tutorialItemEnglish.mission, missionCount, missionClearCount);
            }
            else
            {
                missionText.text = tutorialItemEnglish.mission;
            }
        }
    }

    public void TapLeftScreen()
    {
        // The tap is passed to the battle input as a touch down and up before the tutorial
        // resumes. Input.GetTouch(0) needs a touch to be active.
        inputController.OnTouchDown(Input.GetTouch(0), true);
        inputController.OnTouchUp(Input.GetTouch(0));

        // Resumes time that was paused by ShowTouchButtonIgh or the rage guide.
        Time.timeScale = 1.0f;

        HideTouchButton();

        // In stap8_1 and stap9_1, a tap only closes the skill highlights and does not advance
        // guides.
        if(tutorialStap == Stap.stap8_1 || tutorialStap == Stap.stap9_1)
        {
            HideIghGuide();
        }
        else
        {
            ButtonNext();
        }
    }

    public void TapRightScreen()
    {
        inputController.OnTouchDown(Input.GetTouch(0), true);
        inputController.OnTouchUp(Input.GetTouch(0));

        Time.timeScale = 1.0f;

        HideTouchButton();

        if (tutorialStap == Stap.stap8_1 || tutorialStap == Stap.stap9_1)
        {
            HideIghGuide();
        }
        else
        {
            ButtonNext();
        }
    }

    public void TapCenterScreen()
    {
        // Centre taps are ignored during stap3_1.
        if (tutorialStap == Stap.stap3_1)
            return;

        inputController.OnTouchDown(Input.GetTouch(0), true);
        inputController.OnTouchUp(Input.GetTouch(0));

        Time.timeScale = 1.0f;

        HideTouchButton();

        if (tutorialStap == Stap.stap8_1 || tutorialStap == Stap.stap9_1)
        {
            HideIghGuide();
        }
        else
        {
            ButtonNext();
        }
    }

    void HideIghGuide()
    {
        blindAtkIgh.SetActive(false);
        blindDefIgh.SetActive(false);
    }

    public void SetResultType(TimingResultUI.ResultType result)
    {
        resultType = result;
    }

    void CheckStap()
    {
        // Setup run when a step is entered. The first three steps each show one blind, and the
        // play steps unlock input. The stamina steps drain a fighter until NextStap starts.
        // stap10_1 unlocks input and reports the tutorial clear.
        switch (tutorialStap)
        {
            case Stap.stap1_1:
                blindRight.SetActive(true);
                break;
            case Stap.stap1_2:
                blindLeft.SetActive(true);
                break;
            case Stap.stap1_3:
                blindCenter.SetActive(true);
                break;
            case Stap.stap2_1:
            case Stap.stap2_2:
            case Stap.stap2_3:
            case Stap.stap3_1:
            case Stap.stap5_1:
            case Stap.stap5_2:
            case Stap.stap5_3:
            case Stap.stap6_1:
                UnLockedInput();
                break;
            case Stap.stap4_1:
                StartCoroutine(DownStaminaGauge(GameFrame.Instance.activeAlly));
                break;
            case Stap.stap7_1:
                StartCoroutine(DownStaminaGauge(GameFrame.Instance.activeEnemy));
                break;
            case Stap.stap8_1:
                blindBottom.SetActive(true);

                Singleton<UIMng>.Instance.FindUI<SkillMainHudUI>().SetTutorialGauge();
                break;
            case Stap.stap9_1:
                // Input unlocks only after the same wait that is given to the defence state
                // change.
                GameFrame.Instance.ChangeBattleState(GameFrame.BattleState.Defence, false, nextStopWaitTime);
                Invoke("UnLockedInput", nextStopWaitTime);
                break;
            case Stap.stap10_1:
                UnLockedInput();
                GameFrame.Instance.TutorialClear();
                break;
        }
    }

    void SetTextColor(int value)
    {
        // Counts like SetMissionText, but replaces the mission text with a combo line showing the
        // inputs done so far.
        clearAnimator.ResetTrigger("Success");

        missionCount++;

        clearAnimator.SetTrigger("Success");

        missionText.text = string.Format(comboMessage[value], Singleton<StringMng>.Instance.GetString(600008));
    }

    IEnumerator DownStaminaGauge(SFActor actor)
    {
        while (true)
        {
            // Drains 300 stamina per second of scaled time, checked at each frame end, and starts
            // the next step once stamina reaches zero. For example, 600 stamina empties in about
            // two seconds.
            if (actor.stateBase.stamina <= 0.0f)
            {
                StartCoroutine("NextStap");
                break;
            }

            actor.stateBase.stamina -= Time.deltaTime * 300.0f;
            yield return new WaitForEndOfFrame();
        }
    }

    public void ShowSkillGuide(bool left)
    {
        if (left)
        {
            // Each highlight opens once. The touch button and pause follow 0.2 seconds later
            // through Invoke, which uses scaled time.
            if (!showAtkIgh)
            {
                blindAtkIgh.SetActive(true);
                showAtkIgh = true;

                Invoke("ShowTouchButtonIgh", 0.2f);
            }
        }
        else
        {
            if (!showDefIgh)
            {
                blindDefIgh.SetActive(true);
                showDefIgh = true;

                Invoke("ShowTouchButtonIgh", 0.2f);
            }
        }
    }

    void ShowTouchButtonIgh()
    {
        touchButton.SetActive(true);
        // Pauses the game until a Tap handler restores the time scale.
        Time.timeScale = 0.0f;
    }

    public void CheckMission(object[] data)
    {
        string actionName = string.Empty;
        int comboDepth = 0;

        bool isCinema = true;

        switch (tutorialStap)
        {
            case Stap.stap1_1:
                // Single-input steps count actions whose name contains the step's letter, up to
                // the clear count. The advance check runs on every call.
                actionName = data[0].ToString();

                if (actionName.Contains("R"))
                {
                    if (missionCount < missionClearCount)
                    {
                        SetMissionText();
                    }
                }

                if(missionCount >= missionClearCount)
                {
                    StartCoroutine("NextStap");
                }
                break;
            case Stap.stap1_2:
                actionName = data[0].ToString();

                if (actionName.Contains("L"))
                {
                    if (missionCount < missionClearCount)
                    {
                        SetMissionText();
                    }
                }

                if (missionCount >= missionClearCount)
                {
                    StartCoroutine("NextStap");
                }
                break;
            case Stap.stap1_3:
                actionName = data[0].ToString();

                if (actionName.Contains("M"))
                {
                    if (missionCount < missionClearCount)
                    {
                        SetMissionText();
                    }
                }

                if (missionCount >= missionClearCount)
                {
                    StartCoroutine("NextStap");
                }
                break;
            case Stap.stap2_1:
                actionName = data[0].ToString();
                
                // The combo depth comes from the second element when one is present, and is 0
                // otherwise.
                if(data.Length > 1)
                {
                    comboDepth = (int)data[1];
                }

                // Each input must arrive at its own depth, in order, and any other action resets
                // progress to zero. For example, L at depth 0 followed by L at depth 1 starts
                // over.
                if(missionCount == 0 && comboDepth == 0 && actionName.Contains("L"))
                {
                    SetTextColor(0);
                }
                else if (missionCount == 1 && comboDepth == 1 && actionName.Contains("R"))
                {
                    SetTextColor(1);
                }
                else if (missionCount == 2 && comboDepth == 2 && actionName.Contains("R"))
                {
                    SetTextColor(2);
                }
                else
                {
                    SetMissionText(true);
                }

                if (missionCount >= missionClearCount)
                {
                    StartCoroutine("NextStap");
                }
                break;
            case Stap.stap2_2:
                actionName = data[0].ToString();

                if (data.Length > 1)
                {
                    comboDepth = (int)data[1];
                }
                
                if (missionCount == 0 && comboDepth == 0 && actionName.Contains("R"))
                {
                    SetTextColor(3);
                }
                else if (missionCount == 1 && comboDepth == 1 && actionName.Contains("L"))
                {
                    SetTextColor(4);
                }
                else if (missionCount == 2 && comboDepth == 2 && actionName.Contains("R"))
                {
                    SetTextColor(5);
                }
                else
                {
                    SetMissionText(true);
                }

                if (missionCount >= missionClearCount)
                {
                    StartCoroutine("NextStap");
                }
                break;
            case Stap.stap2_3:
                actionName = data[0].ToString();
                
                if (data.Length > 1)
                {
                    comboDepth = (int)data[1];
                }

                if (missionCount == 0 && comboDepth == 0 && actionName.Contains("R"))
                {
                    SetTextColor(6);
                }
                else if (missionCount == 1 && comboDepth == 1 && actionName.Contains("L"))
                {
                    SetTextColor(7);
                }
                else if (missionCount == 2 && comboDepth == 2 && actionName.Contains("L"))
                {
                    SetTextColor(8);
                }
                else
                {
                    SetMissionText(true);
                }

                if (missionCount >= missionClearCount)
                {
                    StartCoroutine("NextStap");
                }
                break;
            case Stap.stap3_1:
                // Counted only when the last result from SetResultType is Perfect. resultType is
                // not cleared between calls.
                if(resultType == TimingResultUI.ResultType.Perfect)
                {
                    SetMissionText();
                }

                if(missionCount >= missionClearCount)
                {
                    StartCoroutine("NextStap");
                }
                break;
            case Stap.stap4_1:
                
                break;
            case Stap.stap5_1:
            case Stap.stap5_2:
            case Stap.stap5_3:
                // The third element must be a bool, and only non-cinema actions count.
                isCinema = (bool)data[2];

                if (!isCinema)
                {
                    SetMissionText();
                }

                if (missionCount >= missionClearCount)
                {
                    StartCoroutine("NextStap");
                }
                break;
            case Stap.stap6_1:
                if (resultType == TimingResultUI.ResultType.Perfect)
                {
                    SetMissionText();
                }

                if (missionCount >= missionClearCount)
                {
                    StartCoroutine("NextStap");
                }
                break;
            case Stap.stap7_1:
                
                break;
            case Stap.stap8_1:
                actionName = data[0].ToString();

                // Any action whose name contains "skillTutorial" ends the step.
                if (actionName.Contains("skillTutorial"))
                {
                    StartCoroutine(NextStap());
                }
                break;
            case Stap.stap9_1:
                actionName = data[0].ToString();

                if(actionName.Contains("skillTutorial"))
                {
                    StartCoroutine(NextStap());
                }
                else
                {
                    // Any other action in stap9_1 calls SetTutorialGauge again.
                    Singleton<UIMng>.Instance.FindUI<SkillMainHudUI>().SetTutorialGauge();
                }
                
                break;
            case Stap.stap10_1:
                break;
            case Stap.stapEnd:
                break;
        }
    }

    public void UnLockedInput()
    {
        GameFrame.Instance.tutorialInput = true;
    }
    
    IEnumerator NextStap()
    {
        // Stopping by name halts only coroutines that were started by name, which is how
        // CheckSkipButton is started everywhere here.
        StopCoroutine("CheckSkipButton");
        buttonSkip.SetActive(false);

        Singleton<UIMng>.Instance.FindUI<BattleStateAlarmUI>().OpenUI(null, 1.5f, true);

        // Input locks during the transition. The next step's CheckStap unlocks it again where that
        // step needs it.
        GameFrame.Instance.tutorialInput = false;
        yield return new WaitForSeconds(nextStopWaitTime);
        // Advancing past stap10_1 reaches stapEnd, where no row is loaded and no skip timer
        // starts.
        tutorialStap++;
        
        if (tutorialStap != Stap.stapEnd)
        {
            if (language.Contains("Korean"))
            {
                tutorialItem = tutorialTable.Key2Item<int, THTutorialTable>((int)tutorialStap);
            }
            else
            {
                tutorialItemEnglish = tutorialTableEnglish.Key2Item<int, THTutorialTableEnglish>((int)tutorialStap);
            }

            missionCount = 0;
            CheckStap();
            SetMessage();
            StartCoroutine("CheckSkipButton");
        }
    }

    public void EnterSkip()
    {
        // Skipping a timing step sets guideCount to the value ButtonNext stops at for that step.
        if(tutorialStap == Stap.stap3_1)
        {
            guideCount = 6;
        }
        else if (tutorialStap == Stap.stap6_1)
        {
            guideCount = 7;
        }

        // Unlike NextStap, this advances at once, with no alarm and no wait.
        GameFrame.Instance.tutorialInput = false;
        tutorialStap++;

        if (language.Contains("Korean"))
        {
            tutorialItem = tutorialTable.Key2Item<int, THTutorialTable>((int)tutorialStap);
        }
        else
        {
            tutorialItemEnglish = tutorialTableEnglish.Key2Item<int, THTutorialTableEnglish>((int)tutorialStap);
        }

        missionCount = 0;
        CheckStap();
        SetMessage();

        StartCoroutine("CheckSkipButton");
    }

    void ResetTutorialSkipTime()
    {
        tutorialSkipTime = 0.0f;
    }

    IEnumerator CheckSkipButton()
    {
        // Hides the skip button, then shows it again after ten seconds of scaled time in the step.
        // The timer is not started in stap10_1.
        buttonSkip.SetActive(false);

        if (tutorialStap == Stap.stap10_1)
            yield break;

        ResetTutorialSkipTime();

        while(true)
        {
            yield return new WaitForEndOfFrame();

            tutorialSkipTime += Time.deltaTime;

            if(tutorialSkipTime >= 10.0f)
            {
                ResetTutorialSkipTime();

                buttonSkip.SetActive(true);

                yield break;
            }
        }
    }

    /// <summary>
    /// True only while input is unlocked and the given step is the current one.
    /// </summary>
    public bool GetGoingStap(Stap stap)
    {
        if (GameFrame.Instance.tutorialInput == false)
            return false;

        if (stap == tutorialStap)
            return true;

        return false;
    }

    /// <summary>
    /// Returns the expected attack letter for the steps that need one, and null for every other
    /// step.
    /// </summary>
    public string GetAttackType()
    {
        switch(tutorialStap)
        {
            case Stap.stap5_1:
            case Stap.stap6_1:
            case Stap.stap9_1:
                return "L";
            case Stap.stap5_2:
                return "R";
            case Stap.stap5_3:
                return "M";
        }

        return null;
    }

}
