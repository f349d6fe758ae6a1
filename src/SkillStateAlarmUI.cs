/*
 * Flashes a one-word compete result label over the HUD and hands it to CloseUI right after
 * opening.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillStateAlarmUI : UISingleBase
{
    Text phaseLabel;

    protected override void Awake()
    {
        base.Awake();
        this.MatchingUIComponent<Text>("phaseLabel", true);
    }

    public void OpenUI(MASkillBase.SkillState state)
    {
        base.OpenUI();

        // States other than these three leave the previous label text.
        switch (state)
        {
            case MASkillBase.SkillState.DoCompete:
                phaseLabel.text = "Compete";
                break;
            case MASkillBase.SkillState.ResultWin:
                phaseLabel.text = "Success";
                break;
            case MASkillBase.SkillState.ResultLose:
                phaseLabel.text = "Failed";
                break;
        }

        CloseUI(1.0f);

        // A large index clamps to the last sibling, so the alarm draws above its siblings.
        trans.SetSiblingIndex(1000);
    }
}
