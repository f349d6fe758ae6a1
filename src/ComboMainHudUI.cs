/*
 * Shows a combo timing bar while an actor's current action runs. OpenUI reads the action's slowed
 * duration and, if the action has an "Input" signal, places a guide line at the perfect-input
 * moment. It then writes the damage bonus text and restarts two countdowns. Update shrinks the
 * scrollbar with the close countdown and fades the bonus text over one second. When the bar's
 * ratio reaches 0 it plays the tween with true and closes after the tween's duration.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboMainHudUI : UISingleBase 
{
    Scrollbar scrollBar;
    RectTransform scrollBarRectTrans;

    MUTweenPosition tweenPos;
    Image guideLine;

    Text addDamageText;
    
    DeltaImp closeDelta = new DeltaImp(0f, DeltaImp.VariationType.Decrease);
    DeltaImp textDelta = new DeltaImp(0f, DeltaImp.VariationType.Decrease);

    protected override void Awake()
    {
        base.Awake();

        MatchingUIComponent<Image>("guideLine");
        MatchingUIComponent<Text>("addDamageText");
        MatchingUIComponent<Scrollbar>("scrollBar");

        tweenPos = GetUIComponent<MUTweenPosition>("scrollBar");
        scrollBarRectTrans = GetUIComponent<RectTransform>("scrollBar");
    }

    public void OpenUI(SFActor actor, float damageRatio)
    {
        bool activeSelf = gameObject.activeSelf;
        base.OpenUI();

        string selectedAction = actor.GetCurrentAction();
        var actionElement = actor.actionBase.GetElement(selectedAction);

        float deltaCloseTime = actor.CalculateApplySlowSignalActionTime(selectedAction);

        float possibleInputDelta = 0f;
        float perfectInputDelta = 0f;

        bool inputSignalExist = CalculateInputSignalValue(actor, out possibleInputDelta, out perfectInputDelta);
        if (inputSignalExist)
        {
            guideLine.gameObject.SetActive(true);

            float rectWidth = scrollBarRectTrans.rect.width;

            // Maps time to bar position from the left edge: width 300, duration 1.5 s and perfect
            // delta 0.5 s give -150 + 200 * 0.5 = -50.
            float localPosition_x = (-rectWidth/2.0f) + (rectWidth / deltaCloseTime) * perfectInputDelta;
            var pos = guideLine.transform.localPosition;
            pos.x = localPosition_x;
            guideLine.transform.localPosition = pos;

            possibleInputDelta = deltaCloseTime - possibleInputDelta;
            perfectInputDelta = deltaCloseTime - perfectInputDelta;
        }
        else
        {
            guideLine.gameObject.SetActive(false);
        }

        // The 0:0 format rounds to a whole percent, so a ratio of 0.25 shows "Damage +25%".
        addDamageText.text = string.Format("Damage +{0:0}%", damageRatio * 100);

        closeDelta.Reset(deltaCloseTime);
        textDelta.Reset(1f);
        tweenPos.Play(false); 
    }

    protected override void Update ()
    {
        base.Update();

        if (closeDelta.Update())
        {
            scrollBar.size = closeDelta.ratio;

            // The close branch runs only when the ratio reads exactly 0.
            if (closeDelta.ratio == 0.0f)
            {
                tweenPos.Play(true);
                CloseUI(tweenPos.duration);
            }
        }

        if (textDelta.Update())
        {
            addDamageText.color = SundriesFunc.ChangeAlpha(addDamageText.color, textDelta.ratio);
        }
    }

    /// <summary>
    /// Returns false with both outputs set to 0 when the action has no "Input" signal. Otherwise
    /// the possible delta is the slowed time until that signal, and the perfect delta is the slowed
    /// time of a frame after the signal's start.
    /// </summary>
    private bool CalculateInputSignalValue(SFActor actor, out float possibleInputDelta, out float perfectInputDelta)
    {
        string selectedAction = actor.GetCurrentAction();
        var actionElement = actor.actionBase.GetElement(selectedAction);

        var findInputSignal = actionElement.GetSignal("Input");
        if (findInputSignal == null)
        {
            possibleInputDelta = perfectInputDelta = 0f;
            return false;
        }

        possibleInputDelta = actor.CalculateApplySlowSignalAnotherSignalTime(selectedAction, "Input");

        // The perfect frame is the signal's start frame plus its pre-input allowance, e.g. 12 + 3
        // = frame 15.
        int inputFrame = findInputSignal.startFrame + findInputSignal.GetSignalStructure<InputSignal>().preInputFrame;
        perfectInputDelta = actor.CalculateApplySlowSignalFrameTime(selectedAction, inputFrame);
        return true;
    }
}
