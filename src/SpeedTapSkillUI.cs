/*
 * Tap-race screen that mirrors a skill's compete timer and both gauges every frame, and adds to
 * the ally gauge on each press.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedTapSkillUI : SkillUIBase
{
    Scrollbar allyScroll;
    Scrollbar enemyScroll;
    Text remainTime;

    protected override void Awake()
    {
        base.Awake();
        allyScroll = this.GetUIComponent<Scrollbar>("Ally/Scrollbar", true);
        enemyScroll = this.GetUIComponent<Scrollbar>("Enemy/Scrollbar", true);
        this.MatchingUIComponent<Text>("remainTime", true);
    }

    public override void OpenUI()
    {
        base.OpenUI();
    }

    protected override void Update()
    {
        base.Update();
        // currentSkill must be set before the UI updates; "{0:0}" rounds, so 3.6 shows as 4.
        float cTime = currentSkill.remainCompete.value;
        remainTime.text = string.Format("{0:0}", cTime);
        
        allyScroll.size = currentSkill.allyGaugeRatio;
        enemyScroll.size = currentSkill.enemyGaugeRatio;
    }

    public void OnPointerDown()
    {
        // Only the client of the active ally or active enemy may tap.
        if (NetworkFrame.Instance.nId != GameFrame.Instance.activeAlly.nId &&
            NetworkFrame.Instance.nId != GameFrame.Instance.activeEnemy.nId)
            return;

        currentSkill.IncreaseAllyGauge(1f);
    }
}
