/*
 * Drives the two skill-stone slots of the battle HUD. Each slot has a fill gauge, an icon button,
 * a name and a set of glow images. SetStoneUI fills the slots in from the stone table, and
 * SetGauge adds charge. CheckActiveSkill lights a slot's glow when its bar is full and its stone
 * is listed for the actor's current battle state. A button press forwards a touch to the input
 * controller and, if the slot is glowing, arms activeSkillLeft or activeSkillRight;
 * ResetSkillGauge later consumes that flag, fires the stone skill on the actor and drains the bar
 * through the RemoveGauge coroutine. The gauge, click and reset methods read the actor that Start
 * looks up, and ShowSkillText plays the skill name banner.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SkillMainHudUI : UISingleBase
{
    private class SkillInfo
    {
    }
    /// <summary>
    /// Must be set before Start, which takes the SFActor from this controller's GameObject; the
    /// skill buttons also feed simulated touches into it.
    /// </summary>
    public MAInputController inputController;
    /// <summary>
    /// Resolved in Start; CheckActiveSkill does nothing until then.
    /// </summary>
    private SFActor actorBase;

    /// <summary>
    /// Stored charge, not capped: it can pass 1 while the bar's fillAmount is held at 1. It is set
    /// to 0 when the left skill fires, and RemoveGauge uses it as the floor of the drain.
    /// </summary>
    private float gaugeValueLeft;
    private float gaugeValueRight;

    public Image skillGaugeLeft { get; set; }
    public Image skillGaugeOnEffectLeft { get; set; }
    public Button skillButtonLeft { get; set; }
    public RawImage skillButtonIconLeft { get; set; }
    public Text skillNameLeft { get; set; }

    public Image skillEffectCrossLeft { get; set; }
    public Image skillEffectCircleLeft { get; set; }
    public Image skillEffectStarLeft { get; set; }

    public Image skillGaugeRight { get; set; }
    public Image skillGaugeOnEffectRight { get; set; }
    public Button skillButtonRight { get; set; }
    public RawImage skillButtonIconRight { get; set; }
    public Text skillNameRight { get; set; }

    public Image skillEffectCrossRight { get; set; }
    public Image skillEffectCircleRight { get; set; }
    public Image skillEffectStarRight { get; set; }

    public Text skillName { get; set; }
    public Text skillDetailInfo { get; set; }
    public Animator skillEffectAni;


    private GameObject skillEffect { get; set; }

    /// <summary>
    /// Raised by a click when the slot is full and glowing, cleared by ExitLeftButton unless the
    /// actor is showing a skill, and consumed by ResetSkillGauge.
    /// </summary>
    public bool activeSkillLeft { get; set; }
    public bool activeSkillRight { get; set; }

    protected override void Awake()
    {
        base.Awake();
        // Both slots share this root path; the left slot uses bar 1 and button L, the right slot
        // bar 2 and button R.
        string s = "ignight_gage/";
        skillGaugeLeft = this.GetUIComponent<Image>(s + "Ignight_gage/ignight_bar_1", true);
        skillGaugeOnEffectLeft = this.GetUIComponent<Image>(s + "Ignight_gage/ignight_bar_1/ignight_bar_0n_1", true);
        // Glow images start hidden; after this only CheckActiveSkill and the private
        // ResetSkillGauge toggle them.
        skillGaugeOnEffectLeft.gameObject.SetActive(false);
        skillButtonLeft = this.GetUIComponent<Button>(s + "ignight_button_L/ignight_button", true);
        skillButtonIconLeft = this.GetUIComponent<RawImage>(s + "ignight_button_L/ignight_button/icon", true);
        skillNameLeft = this.GetUIComponent<Text>(s + "ignight_button_L/stone_name/text", true);
        skillEffectCrossLeft = this.GetUIComponent<Image>(s + "ignight_button_L/ignight_button/cross_light", true);
        skillEffectCircleLeft = this.GetUIComponent<Image>(s + "ignight_button_L/ignight_button/circle_light", true);
        skillEffectStarLeft = this.GetUIComponent<Image>(s + "ignight_button_L/ignight_button/star_light", true);
        skillEffectCrossLeft.gameObject.SetActive(false);
        skillEffectCircleLeft.gameObject.SetActive(false);
        skillEffectStarLeft.gameObject.SetActive(false);

        skillGaugeRight = this.GetUIComponent<Image>(s + "Ignight_gage/ignight_bar_2", true);
        skillGaugeOnEffectRight = this.GetUIComponent<Image>(s + "Ignight_gage/ignight_bar_2/ignight_bar_0n_2", true);
        skillGaugeOnEffectRight.gameObject.SetActive(false);
        skillButtonRight = this.GetUIComponent<Button>(s + "ignight_button_R/ignight_button", true);
        skillButtonIconRight = this.GetUIComponent<RawImage>(s + "ignight_button_R/ignight_button/icon", true);
        skillNameRight = this.GetUIComponent<Text>(s + "ignight_button_R/stone_name/text", true);
        skillEffectCrossRight = this.GetUIComponent<Image>(s + "ignight_button_R/ignight_button/cross_light", true);
        skillEffectCircleRight = this.GetUIComponent<Image>(s + "ignight_button_R/ignight_button/circle_light", true);
        skillEffectStarRight = this.GetUIComponent<Image>(s + "ignight_button_R/ignight_button/star_light", true);
        skillEffectCrossRight.gameObject.SetActive(false);
        skillEffectCircleRight.gameObject.SetActive(false);
        skillEffectStarRight.gameObject.SetActive(false);

        skillName = this.GetUIComponent<Text>("SkillEffect/SkillName", true);
        skillDetailInfo = this.GetUIComponent<Text>("SkillEffect/SkillDetailInfo", true);

    }

    protected override void Start()
    {
        base.Start();
        // Charge and bar both start empty, so no slot glows at battle start.
        skillGaugeLeft.fillAmount = gaugeValueLeft = 0;
        skillGaugeRight.fillAmount = gaugeValueRight = 0;
        // The banner stays hidden until ShowSkillText turns it on.
        skillEffect = transform.Find("SkillEffect").gameObject;
        skillEffect.SetActive(false);
        actorBase = inputController.gameObject.GetComponent<SFActor>();
        // Runs once the actor is known, so the glows match its battle state from the start.
        CheckActiveSkill();
    }

    /// <summary>
    /// Fills both gauges to full; while the tutorial is not cleared, it first assigns fixed stones
    /// to both slots and shows them.
    /// </summary>
    public void SetTutorialGauge()
    {
        if (!GameFrame.Instance.tutorialClear)
        {
            actorBase.skillBase.stoneSkillLeft = MASkillBase.ActiveSkill.PosionDamage;
            actorBase.skillBase.stoneSkillRight = MASkillBase.ActiveSkill.DefenceRecovery;

            SetStoneUI((int) actorBase.skillBase.stoneSkillLeft,(int) actorBase.skillBase.stoneSkillRight);
        }

        // Runs in both cases, so the gauges are full even after the tutorial is cleared.
        skillGaugeLeft.fillAmount = gaugeValueLeft = 1.0f;
        skillGaugeRight.fillAmount = gaugeValueRight = 1.0f;

        CheckActiveSkill();
    }

    /// <summary>
    /// left and right are stone-table keys, handled independently; a key with no row blanks that
    /// slot's name and hides its icon.
    /// </summary>
    public void SetStoneUI(int left, int right)
    {
        THStoneListTable item = Singleton<GTableMng>.Instance.Key2Item<int, THStoneListTable>(left);
        if (item == null)
        {
            skillNameLeft.text = string.Empty;
            skillButtonIconLeft.gameObject.SetActive(false);
        }
        else
        {
            skillButtonIconLeft.gameObject.SetActive(true);
            // The row's name is a string id resolved through the string manager; the icon texture
            // is loaded by the row's backImageName.
            skillNameLeft.text = Singleton<StringMng>.Instance.GetString(item.name);
            skillButtonIconLeft.texture = SundriesFunc.LoadResource<Texture>(item.backImageName);
        }

        item = Singleton<GTableMng>.Instance.Key2Item<int, THStoneListTable>(right);
        if (item == null)
        {
            skillNameRight.text = string.Empty;
            skillButtonIconRight.gameObject.SetActive(false);
        }
        else
        {
            skillButtonIconRight.gameObject.SetActive(true);
            skillNameRight.text = Singleton<StringMng>.Instance.GetString(item.name);
            skillButtonIconRight.texture = SundriesFunc.LoadResource<Texture>(item.backImageName);
        }
    }

    /// <summary>
    /// Adds value/maxGauge to the chosen slot's charge, doubled while the actor is in rage mode.
    /// Example: value 10 with maxGauge 100 gives +0.1, or +0.2 in rage. A slot with no stone
    /// ignores the call entirely, including the FiWi share.
    /// </summary>
    public void SetGauge(bool isLeft, float value, float maxGauge)
    {
        if (isLeft)
        {
            if (actorBase.skillBase.stoneSkillLeft == MASkillBase.ActiveSkill.None)
                return;
            gaugeValueLeft += !actorBase.modeRage ? value / maxGauge : (value/maxGauge)*2f;
            // The bar is capped at 1, while the stored charge keeps growing.
            skillGaugeLeft.fillAmount = Mathf.Min(gaugeValueLeft, 1.0f);

            // With the FiWi passive, the other slot gains half if it holds a stone: value 10
            // becomes 5, so +0.05, or +0.1 in rage.
            if (actorBase.skillBase.passiveSkill == MASkillBase.PassiveSkill.FiWi)
            {
                if (actorBase.skillBase.stoneSkillRight != MASkillBase.ActiveSkill.None)
                {
                    // Halving after the first add keeps the pressed slot at its full rate.
                    value *= 0.5f;
                    gaugeValueRight += !actorBase.modeRage ? value / maxGauge : (value/maxGauge)*2f;
                    skillGaugeRight.fillAmount = Mathf.Min(gaugeValueRight, 1.0f);
                }
            }

            // Glows are refreshed after every gain, since a slot may just have reached full.
            CheckActiveSkill();
        }
        else
        {
            if (actorBase.skillBase.stoneSkillRight == MASkillBase.ActiveSkill.None)
                return;
            gaugeValueRight += !actorBase.modeRage ? value / maxGauge : (value/maxGauge)*2f;
            skillGaugeRight.fillAmount = Mathf.Min(gaugeValueRight, 1.0f);

            if (actorBase.skillBase.passiveSkill == MASkillBase.PassiveSkill.FiWi)
            {
                if (actorBase.skillBase.stoneSkillLeft != MASkillBase.ActiveSkill.None)
                {
                    value *= 0.5f;
                    gaugeValueLeft += !actorBase.modeRage ? value / maxGauge : (value/maxGauge)*2f;
                    skillGaugeLeft.fillAmount = Mathf.Min(gaugeValueLeft, 1.0f);
                }
            }

            CheckActiveSkill();
        }

    }

    /// <summary>
    /// Lights each slot's glow only when its stone is in the list for the actor's battle state
    /// (listAttackSkill in Attack, listDefenceSkill in Defence) and its bar shows full. Any other
    /// battle state, or an empty list, leaves the glows as they were.
    /// </summary>
    public void CheckActiveSkill()
    {
        if (actorBase == null)
            return;
        switch (actorBase.battleState)
        {
            case SFActor.BattleState.Attack:
                // Each pass writes the glow, so the last pass decides unless a match breaks out
                // early. Example: in Attack with a PosionDamage stone at full fill, the loop stops
                // with the glow on if PosionDamage is listed; otherwise the final pass leaves it
                // off.
                foreach (int var in GameFrame.Instance.listAttackSkill)
                {
                    MASkillBase.ActiveSkill skillType = (MASkillBase.ActiveSkill) var;
                    bool bActive = actorBase.skillBase.stoneSkillLeft == skillType;
                    if (bActive)
                        bActive = skillGaugeLeft.fillAmount >= 1.0f;
                    skillGaugeOnEffectLeft.gameObject.SetActive(bActive);
                    skillEffectCrossLeft.gameObject.SetActive(bActive);
                    skillEffectCircleLeft.gameObject.SetActive(bActive);
                    skillEffectStarLeft.gameObject.SetActive(bActive);
                    if (bActive)
                        break;
                }

                // Same check for the right slot, independent of the left result.
                foreach (int var in GameFrame.Instance.listAttackSkill)
                {
                    MASkillBase.ActiveSkill skillType = (MASkillBase.ActiveSkill)var;
                    bool bActive = actorBase.skillBase.stoneSkillRight == skillType;
                    if (bActive)
                        bActive = skillGaugeRight.fillAmount >= 1.0f;
                    skillGaugeOnEffectRight.gameObject.SetActive(bActive);
                    skillEffectCrossRight.gameObject.SetActive(bActive);
                    skillEffectCircleRight.gameObject.SetActive(bActive);
                    skillEffectStarRight.gameObject.SetActive(bActive);
                    if (bActive)
                        break;
                }
                break;
            // Defence reads its own list, so one stone can glow in one state and not in the other.
            case SFActor.BattleState.Defence:
                foreach (int var in GameFrame.Instance.listDefenceSkill)
                {
                    MASkillBase.ActiveSkill skillType = (MASkillBase.ActiveSkill) var;
                    bool bActive = actorBase.skillBase.stoneSkillLeft == skillType;
                    if (bActive)
                        bActive = skillGaugeLeft.fillAmount >= 1.0f;
                    skillGaugeOnEffectLeft.gameObject.SetActive(bActive);
                    skillEffectCrossLeft.gameObject.SetActive(bActive);
                    skillEffectCircleLeft.gameObject.SetActive(bActive);
                    skillEffectStarLeft.gameObject.SetActive(bActive);
                    if (bActive)
                        break;
                }

                foreach (int var in GameFrame.Instance.listDefenceSkill)
                {
                    MASkillBase.ActiveSkill skillType = (MASkillBase.ActiveSkill)var;
                    bool bActive = actorBase.skillBase.stoneSkillRight == skillType;
                    if (bActive)
                        bActive = skillGaugeRight.fillAmount >= 1.0f;
                    skillGaugeOnEffectRight.gameObject.SetActive(bActive);
                    skillEffectCrossRight.gameObject.SetActive(bActive);
                    skillEffectCircleRight.gameObject.SetActive(bActive);
                    skillEffectStarRight.gameObject.SetActive(bActive);
                    if (bActive)
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// In Attack the press is ignored below 20 stamina, and any press is ignored while the
    /// controller reports doTap.
    /// </summary>
    public void ClickLeftButton()
    {
        if (actorBase.battleState == SFActor.BattleState.Attack && actorBase.stateBase.stamina < 20f) return;
        if (inputController.doTap)
            return;
        // Sends a full down and up at the bottom-left corner, so the controller handles it like a
        // screen tap.
        inputController.OnTouchDown(SkillButtonTouch(true), true);
        inputController.OnTouchUp(SkillButtonTouch(true));
        if (!GameFrame.Instance.tutorialClear)
        {
            // During the tutorial, presses before tutorialInput is set stop here and never arm the
            // skill.
            if (!GameFrame.Instance.tutorialInput)
                return;
            TutorialGuide.Stap nextState = Singleton<UIMng>.Instance.FindUI<TutorialGuide>().tutorialStap;
            // At step stap8_1, a left press opens the skill guide.
            if (nextState == TutorialGuide.Stap.stap8_1)
                Singleton<UIMng>.Instance.FindUI<TutorialGuide>().ShowSkillGuide(true);
        }

        // Arms the skill only if the bar is full and CheckActiveSkill has lit the glow, which also
        // requires the stone to fit the current battle state.
        if (skillGaugeLeft.fillAmount >= 1f && skillGaugeOnEffectLeft.gameObject.activeSelf)
            activeSkillLeft = true;
    }

    // 버튼을 누른 손가락 (터치가 없으면 새 터치), 위치는 버튼 쪽 화면 아래 구석
    Touch SkillButtonTouch(bool left)
    {
        // Touch is a struct, so setting the position changes only this copy.
        Touch touch = Input.touchCount > 0 ? Input.GetTouch(0) : new Touch();
        touch.position = left ? Vector2.zero : new Vector2(Screen.width, 0f);
        return touch;
    }

    /// <summary>
    /// Leaving the button disarms the slot, except while the actor's showSkill is set.
    /// </summary>
    public void ExitLeftButton()
    {
        if (!actorBase.showSkill)
            activeSkillLeft = false;
    }

    /// <summary>
    /// Mirror of ClickLeftButton for the right slot, using the bottom-right corner and tutorial
    /// step stap9_1.
    /// </summary>
    public void ClickRightButton()
    {
        if (actorBase.battleState == SFActor.BattleState.Attack && actorBase.stateBase.stamina < 20f) return;
        if (inputController.doTap)
            return;
        inputController.OnTouchDown(SkillButtonTouch(false), true);
        inputController.OnTouchUp(SkillButtonTouch(false));
        if (!GameFrame.Instance.tutorialClear)
        {
            if (!GameFrame.Instance.tutorialInput)
                return;
            TutorialGuide.Stap nextState = Singleton<UIMng>.Instance.FindUI<TutorialGuide>().tutorialStap;
            if (nextState == TutorialGuide.Stap.stap9_1)
                Singleton<UIMng>.Instance.FindUI<TutorialGuide>().ShowSkillGuide(false);
        }

        if (skillGaugeRight.fillAmount >= 1f && skillGaugeOnEffectRight.gameObject.activeSelf)
            activeSkillRight = true;
    }

    public void ExitRightButton()
    {
        if (!actorBase.showSkill)
            activeSkillRight = false;
    }

    /// <summary>
    /// Clears the actor's active skill, then fires at most one armed slot, left first; if both are
    /// armed, the right stays armed for a later call. The charge is zeroed before the drain starts,
    /// so the bar empties down to 0 plus any charge gained meanwhile.
    /// </summary>
    public void ResetSkillGauge()
    {
        // Called even when neither slot is armed, so in that case the actor ends with None.
        actorBase.ActiveSkill(MASkillBase.ActiveSkill.None);
        if (activeSkillLeft)
        {
            activeSkillLeft = false;
            gaugeValueLeft = 0;
            ResetSkillGauge(skillGaugeLeft, skillGaugeOnEffectLeft, skillEffectCrossLeft, skillEffectCircleLeft,
                skillEffectStarLeft, true);
            actorBase.ActiveSkill(actorBase.skillBase.stoneSkillLeft);
        } else if (activeSkillRight)
        {
            activeSkillRight = false;
            gaugeValueRight = 0;
            ResetSkillGauge(skillGaugeRight, skillGaugeOnEffectRight, skillEffectCrossRight, skillEffectCircleRight,
                skillEffectStarRight, false);
            actorBase.ActiveSkill(actorBase.skillBase.stoneSkillRight);
        }
    }

    void ResetSkillGauge(Image gauge, Image gaugeOnEffect, Image effectCross, Image effectCircle, Image effectStar, bool left)
    {
        gaugeOnEffect.gameObject.SetActive(false);
        effectCross.gameObject.SetActive(false);
        effectCircle.gameObject.SetActive(false);
        effectStar.gameObject.SetActive(false);
        // StartCoroutine by name passes a single argument, so the gauge and its side travel in an
        // object array.
        StartCoroutine("RemoveGauge", new object[] {gauge, left});
    }

    /// <summary>
    /// Drains the bar from 1 at 1.5 per second, about 0.67 s in all, never showing less than the
    /// slot's current charge. Example: with charge 0.2, the bar reads 0.7 after 0.2 s, then holds
    /// at 0.2 from about 0.53 s until the loop ends.
    /// </summary>
    IEnumerator RemoveGauge(object[] data)
    {
        Image gauge = (Image)data[0];
        bool left = (bool)data[1];
        float time = 1.0f;
        while (true)
        {

            time -= Time.deltaTime*1.5f;
            // Reading the field on each step lets charge gained during the drain raise the floor.
            gauge.fillAmount = Mathf.Clamp(time, left ? gaugeValueLeft : gaugeValueRight, 1.0f);
            if (time <= 0f)
                yield break;
            yield return new WaitForSeconds(Time.deltaTime);

        }
    }

    /// <summary>
    /// Shows the banner with the stone's name and enter text. The pending trigger is cleared and
    /// the animator's object is switched off and on before the trigger is set again, so each call
    /// replays the animation from the start.
    /// </summary>
    public void ShowSkillText(MASkillBase.ActiveSkill skill)
    {
        skillEffectAni.ResetTrigger("showEnter");
        skillEffectAni.gameObject.SetActive(false);
        // The skill's int value keys the stone table, the same key SetStoneUI uses.
        THStoneListTable item = Singleton<GTableMng>.Instance.Key2Item<int, THStoneListTable>((int)skill);
        skillEffect.SetActive(true);
        skillName.text = Singleton<StringMng>.Instance.GetString(item.name);
        skillDetailInfo.text = Singleton<StringMng>.Instance.GetString(item.skillEnterText);
        skillEffectAni.gameObject.SetActive(true);
        skillEffectAni.SetTrigger("showEnter");
    }

    /// <summary>
    /// Holds the banner fully opaque for 2 seconds, then fades text and outlines at 2 per second
    /// (about 0.5 s) and hides the banner once alpha reaches 0.
    /// </summary>
    IEnumerator ShowSkillTextAnimation()
    {
        float alpha = 1f;
        skillName.color = getTextColor(255f, 255f, 255f, alpha);
        skillDetailInfo.color = getTextColor(255f, 255f, 255f, alpha);
        Outline skillNameOutline = skillName.gameObject.GetComponent<Outline>();
        skillNameOutline.effectColor = getTextColor(176, 33, 0, alpha);
        Outline skillDetailOutline = skillDetailInfo.gameObject.GetComponent<Outline>();
        skillDetailOutline.effectColor = getTextColor(0, 0, 0, alpha);
        yield return new WaitForSeconds(2f);
        while (true)
        {
            if (alpha <= 0f)
            {
                skillEffect.SetActive(false);
                yield break;
            }
            alpha -= Time.deltaTime*2f;
            skillName.color = getTextColor(255f, 255f, 255f, alpha);
            skillDetailInfo.color = getTextColor(255f, 255f, 255f, alpha);
            skillNameOutline.effectColor = getTextColor(176, 33, 0, alpha);
            skillDetailOutline.effectColor = getTextColor(0, 0, 0, alpha);
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    /// <summary>
    /// Scales 0-255 channels to Unity's 0-1 range, so 176 becomes about 0.69; alpha passes through
    /// unchanged.
    /// </summary>
    Color getTextColor(float r, float g, float b, float a)
    {
        return new Color(r / 255, g / 255, b / 255, a);
    }

    protected override void Update()
    {
        base.Update();
    }
}
