/*
 * Grades attack or defence timing and shows the grade as a sprite, a message and an animation,
 * tallying each grade in GameFrame.battleTimingClass. The float OpenUI classifies a ratio against
 * thresholds that Awake reads from the global settings table; the other OpenUI shows a grade
 * already decided. Reset sets up the display and starts openDelta; when it ends in Update it
 * starts closeDelta, whose end calls CloseUI. While the tutorial is not cleared, nothing is shown
 * or counted.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimingResultUI : UISingleBase
{
    public enum ResultType
    {
        Perfect = 1,
        Good,
        Bad,
        Miss
    }
    public enum TimingType
    {
        Attack,
        Defence,
    }
    Text resultText;
    Text scaleText;

    private DeltaImp openDelta = DeltaImp.zero;
    private DeltaImp closeDelta = DeltaImp.zero;

    private MUTweenPosition tweenPos;

    float attackPerfectRatio;
    float attackGoodRatio;
    float defencePerfectRatio;
    float defenceGoodRatio;

    public Sprite[] timingImg;
    private Image mesg_grade;
    private Text massege;
    private Animation battle_input_massge;

    protected override void Awake()
    {
        base.Awake();
        this.MatchingUIComponent<Text>("resultText", true);
        this.MatchingUIComponent<Text>("scaleText", true);
        this.MatchingUIComponent<Image>("mesg_grade", true);
        this.MatchingUIComponent<Text>("massege", true);
        this.MatchingUIComponent<Animation>("battle_input_massge", true);
        tweenPos = SundriesFunc.GetComponent<MUTweenPosition>(gameObject);
        // Four threshold ratios, a perfect one and a good one for each timing type, read once here
        // and reused for every grade.
        attackPerfectRatio = Singleton<GTableMng>.Instance.Key2Item<string, THGlobalSettingTable>("attackTimingPerfectRatio").value;
        attackGoodRatio = Singleton<GTableMng>.Instance.Key2Item<string, THGlobalSettingTable>("attackTimingGoodRatio").value;
        defencePerfectRatio = Singleton<GTableMng>.Instance.Key2Item<string, THGlobalSettingTable>("defenceTimingPerfectRatio").value;
        defenceGoodRatio = Singleton<GTableMng>.Instance.Key2Item<string, THGlobalSettingTable>("defenceTimingGoodRatio").value;
    }

    /// <summary>
    /// Returns the grade even when the tutorial skips the display. Classification yields only
    /// Perfect, Good or Bad; Miss can only come in through the other overload.
    /// </summary>
    public ResultType OpenUI(TimingType timingType, float value)
    {
        base.OpenUI();
        ResultType resultType = ResultType.Bad;
        switch (timingType)
        {
            case TimingType.Attack:
                resultType = CalculateAttackTimingResult(value);
                break;
            case TimingType.Defence:
                resultType = CalculateDefenceTimingResult(value);
                break;
        }

        if (!GameFrame.Instance.tutorialClear)
        {
            CloseUI(0f);
            return resultType;
        }

        Reset(resultType, timingType);
        return resultType;
    }

    public void OpenUI(ResultType resultType, TimingType type)
    {
        base.OpenUI();

        if (!GameFrame.Instance.tutorialClear)
        {
            CloseUI(0.0f);
            return;
        }
            
        Reset(resultType, type);
    }

    void ShowMessage()
    {
    }

    void Reset(ResultType resultType, TimingType type)
    {
        openDelta.Reset(0.3f, DeltaImp.VariationType.Decrease, true);
        closeDelta.Reset(0.0f);

        // Sprite and counter indexes run opposite to the enum: Miss 0, Bad 1, Good 2, Perfect 3,
        // so timingImg needs at least four sprites.
        switch (resultType)
        {
            case ResultType.Miss:
                mesg_grade.sprite = timingImg[0];
                GameFrame.Instance.battleTimingClass[0]++;
                break;
            case ResultType.Bad:
                mesg_grade.sprite = timingImg[1];
                GameFrame.Instance.battleTimingClass[1]++;
                break;
            case ResultType.Good:
                mesg_grade.sprite = timingImg[2];
                GameFrame.Instance.battleTimingClass[2]++;
                break;
            case ResultType.Perfect:
                mesg_grade.sprite = timingImg[3];
                GameFrame.Instance.battleTimingClass[3]++;
                break;
        }
        massege.text = GetTimingMessage(resultType, type);

        // Rewinding a playing clip restarts it for a quick second result instead of letting it run
        // on.
        if (battle_input_massge.isPlaying)
        {
            battle_input_massge["UIani_battle_massge"].time = 0.0f;
        }
        battle_input_massge.Play();
    }

    protected override void Update()
    {
        base.Update();

        if (openDelta.Update())
        {
            // At ratio 1 the text is 4x size and transparent; at ratio 0 it is normal size and
            // opaque.
            var scale = Vector3.one + Vector3.one*(3f*openDelta.ratio);
            scaleText.color = SundriesFunc.ChangeAlpha(scaleText.color, 1.0f - openDelta.ratio);
            scaleText.transform.localScale = scale;

            // The close timer starts only when the open phase reaches exactly 0, and its own end
            // calls CloseUI with 0.5.
            if (openDelta.ratio == 0)
                closeDelta.Reset(0.3f);
        }

        
        if (closeDelta.Update())
        {
            if (closeDelta.ratio == 0)
            {
                CloseUI(0.5f);
            }
        }
    }

    /// <summary>
    /// Thresholds are inclusive and checked from the highest down. With perfect 0.9 and good 0.6,
    /// 0.9 is Perfect, 0.75 is Good and 0.5 is Bad.
    /// </summary>
    public ResultType CalculateAttackTimingResult(float ratio)
    {
        ResultType type = ResultType.Bad;
        if (ratio >= attackPerfectRatio)
            type = ResultType.Perfect;
        else if (ratio >= attackGoodRatio)
            type = ResultType.Good;
        return type;
    }

    public ResultType CalculateDefenceTimingResult(float ratio)
    {
        ResultType type = ResultType.Bad;
        if (ratio >= defencePerfectRatio)
            type = ResultType.Perfect;
        else if (ratio >= defenceGoodRatio)
            type = ResultType.Good;
        return type;
    }

    /// <summary>
    /// Message ids are base 600000, plus 3 for Defence or any Miss, plus 1 to 4 by grade. Attack
    /// gives 600001-600003, Defence gives 600004-600006, and Miss from either gives 600007.
    /// </summary>
    public string GetTimingMessage(ResultType type, TimingType timing)
    {
        int conditionsID = 600000;
        string s = string.Empty;
        if (timing == TimingType.Defence || type == ResultType.Miss)
        {
            conditionsID += 3;
        }
        switch (type)
        {
            case ResultType.Perfect:
                s = Singleton<StringMng>.Instance.GetString(1 + conditionsID);
                break;
            case ResultType.Good:
                s = Singleton<StringMng>.Instance.GetString(2 + conditionsID);
                break;
            case ResultType.Bad:
                s = Singleton<StringMng>.Instance.GetString(3 + conditionsID);
                break;
            case ResultType.Miss:
                s = Singleton<StringMng>.Instance.GetString(4 + conditionsID);
                break;
        }
        return s;
    }
}
