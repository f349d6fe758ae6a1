/*
 * Turns the local player's touch gestures, made while an action's "Input" signal is active, into
 * attack or defence commands, and relays every command and result to the session. OnSignal passes
 * the signal through CanApplyInputSignal, checks the apply state and the gesture, computes the
 * timing ratio and damage ratio once per attack, and then calls CmdAttack or CmdDefence. Update
 * evaluates the same timing curve every frame to tint the outline as a timing cue. CmdAttack
 * stores the new action's Input signal for that cue, and ChangeBattleState clears any pending
 * input.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NetworkCommon;

public class SFLocalActor : SFActor
{
    MAInputController inputBase;
    /// <summary>
    /// A value of 0 means no timing has been graded for the current attack yet; CmdAttack resets it
    /// so the next Input window grades again.
    /// </summary>
    float attackTimingRatio;
    float damageRatio;
    float actionLength;
    /// <summary>
    /// Absolute frame of the timing peak: signal start plus the signal's own preInputFrame offset.
    /// </summary>
    int preInputFrame;
    float perfectTiming;

    /// <summary>
    /// Input signal of the action last started by CmdAttack. It is null when that action has none,
    /// which keeps Update's cue at 0.
    /// </summary>
    ActionSignal actionSignal;
    InputSignal actionInputSignal;

    SkillMainHudUI skillUI;

    public TimingResultUI.ResultType timing { get; set; }

    public override bool hasLocalComponent
    {
        get
        {
            return true;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        inputBase = SundriesFunc.GetComponent<MAInputController>(gameObject);

        isLocalActor = true;

        skillUI = Singleton<UIMng>.Instance.FindUI<SkillMainHudUI>();
    }

    protected override void Start()
    {
        base.Start();

        perfectTiming = Singleton<GTableMng>.Instance.Key2Item<string, THGlobalSettingTable>("attackTimingPerfectRatio").value;

        // A stone bonus raises the peak of the timing curve, so 0.2 makes the peak 1.2 instead of
        // 1.
        if (stoneTouchTimingUp > 0f)
        {
            inputTouchValueRatio = 1f + stoneTouchTimingUp;
        }
    }

    protected override void Update()
    {
        base.Update();

        float value = 0f;
        // The cue rises linearly from 0 at the signal start to inputTouchValueRatio at the peak,
        // then falls by 1 over the remaining frames. Example with start 10, offset 5, end 25 and
        // ratio 1: frame 12 gives 0.4, frame 15 gives 1, and frame 20 gives 1−5/10 = 0.5.
        if (actionSignal == null || actionBase.GetCurrentAction().Contains("Idle"))
        {
            value = 0f;
        }
        else if (battleState != BattleState.Attack)
        {
            value = 0f;
        }
        else
        {
            if (actionBase.curFrame <= preInputFrame)
            {
                value = inputTouchValueRatio / actionInputSignal.preInputFrame * (actionBase.curFrame - actionSignal.startFrame);
                
            }
            else
            {
                
                value = inputTouchValueRatio - ((1f / (actionSignal.endFrame - actionSignal.startFrame - actionInputSignal.preInputFrame)) * (actionBase.curFrame - actionSignal.startFrame - actionInputSignal.preInputFrame));

            }
        }

        // Once the cue has passed perfectTiming, the flag stays set until CmdAttack clears it.
        // From then on any value below the threshold reads as 0, so the cue vanishes right after
        // the peak instead of fading.
        if (value > perfectTiming)
            missPerfectTiming = true;

        if (missPerfectTiming)
        {
            if (value < perfectTiming)
            {
                value = 0f;
            }
        }    

        // No cue is shown while this actor's own skill is running.
        if (skillBase.skillState != MASkillBase.SkillState.None)
        {
            value = 0f;
        }

        for (int i = 0; i < listRenderer.Count; i++)
        {
            Renderer renderer = listRenderer[i];
            Color outlineColor = default(Color);

            try
            {
                // Color.Lerp clamps its factor, so 0 keeps the original outline and 1 or more
                // gives the full cue color. If the lookup throws, the empty catch below swallows
                // it and the default Color is written.
                outlineColor = Color.Lerp (listRendererOrigOutlineColor [i], GetOutlineColor (value), value);

                if (value > 0f)
                {
                    SetOutLineRatio (0.5f);
                } else
                {
                    SetOutLineRatio (0.2f);
                }
            }
            catch (Exception)
            {
            }

            renderer.material.SetColor("_OutlineColor", outlineColor);
        }

        // During tutorial step stap3_1, the first time the cue reaches perfect timing the game
        // pauses (timeScale 0) and the guide opens. CriticalTuto makes sure this happens only
        // once.
        if (!GameFrame.Instance.tutorialClear)
        {
            if (Singleton<UIMng>.Instance.FindUI<TutorialGuide>().tutorialStap == TutorialGuide.Stap.stap3_1)
            {
                if (value >= perfectTiming && !Singleton<UIMng>.Instance.FindUI<TutorialGuide>().CriticalTuto)
                {
                    Singleton<UIMng>.Instance.FindUI<TutorialGuide>().CriticalTuto = true;
                    Time.timeScale = 0f;

                    Singleton<UIMng>.Instance.FindUI<TutorialGuide>().StartCoroutine("ShowGuideUI");
                }
            }
        }
    }
    Color GetOutlineColor(float value)
    {
        // Values below the threshold get one tint, and values at or above it get another.
        if (value < perfectTiming)
        {
            return new Color(158f /255f, 94f /255f, 0f);
        }
        else
        {
            return new Color(156f / 255f, 0f, 0f);
        }
    }


    public override void HideBumpMap()
    {
        base.HideBumpMap();
    }
    public override void SetOutLineRatio(float value)
    {
        base.SetOutLineRatio(value);
    }
    protected override IEnumerator ShowFreeze(float time, bool changeColor)
    {
        yield return base.ShowFreeze(time, changeColor);
        yield break;
    }

    protected override void SetCharacterDamageColor(float value)
    {
        // Every material on each renderer is tinted toward the freeze color by value: 0 keeps the
        // stored damage color, and 1 gives the full freeze color.
        for (int i = 0; i < listRenderer.Count; i++)
        {
            Renderer renderer = listRenderer[i];
            Color color = Color.Lerp(listRendererOrigDamageColor[i], GetFreezeColor(), value);

            for (int j = 0; j < renderer.materials.Length; j++)
            {
                renderer.materials[j].SetColor("_Color", color);
            }
        }
    }

    protected override void UpdateSignalStatus()
    {
        base.UpdateSignalStatus();

        // Once the action leaves its Input range, the skill display is hidden and the controller
        // is told to reset input.
        if (!actionBase.IsInsideSignalRange("Input"))
        {
            showSkill = false;

            inputBase.reset = true;
        }
    }

    /// <summary>
    /// Returns false with both outputs set to 0 when the action has no Input signal. Otherwise it
    /// returns the slow-adjusted time of the Input window and the time of the perfect frame (start
    /// plus offset).
    /// </summary>
    bool CalculateInputSignalValue(out float possibleInputDelta, out float perfectInputDelta)
    {
        String actionName = GetCurrentAction();
        ActionBase.ActionElement element = actionBase.GetElement(actionName);

        ActionSignal signal = element.GetSignal("Input", 0);

        // 입력이 없는 행동인 경우
        if (signal == null)
        {
            possibleInputDelta = perfectInputDelta = 0f;
            return false;
        }

        possibleInputDelta = CalculateApplySlowSignalAnotherSignalTime(actionName, "Input", 0);

        {
            int perfectInputFrame = signal.startFrame + signal.GetSignalStructure<InputSignal>().preInputFrame;
            perfectInputDelta = CalculateApplySlowSignalFrameTime(actionName, perfectInputFrame);
            return true;
        }
    }

    /// <summary>
    /// Each Cmd method first runs the base logic locally, then relays the same command tagged with
    /// nId.
    /// </summary>
    public override void CmdAction(String actionName)
    {
        base.CmdAction(actionName);

        Singleton<SessionManager>.Instance.SendPacket(eCommand.RelayPacketCmdAction, false, nId, actionName);
    }

    /// <summary>
    /// The steps run in this order: base attack, cache the Input signal for Update's cue, clear
    /// missPerfectTiming, send the packet, and zero attackTimingRatio so the next window grades
    /// fresh. If the new action has no Input signal, preInputFrame keeps its previous value.
    /// </summary>
    public override void CmdAttack(String actionName, float damageRatio)
    {
        base.CmdAttack(actionName, damageRatio);

        actionLength = CalculateApplySlowSignalActionTime(actionName);

        ActionBase.ActionElement element = actionBase.GetElement(actionName);
        actionSignal = element.GetSignal("Input", 0);

        if(actionSignal != null)
        {
            actionInputSignal = actionSignal.GetSignalStructure<InputSignal>();
            preInputFrame = actionSignal.startFrame + actionSignal.GetSignalStructure<InputSignal>().preInputFrame;
        }
        
        missPerfectTiming = false;

        Singleton<SessionManager>.Instance.SendPacket(eCommand.RelayPacketCmdAttack, false, nId, actionName, attackHitTime, damageRatio, guardPerfectTime, (int)skillBase.useSkill);

        attackTimingRatio = 0f;
    }

    public override void CmdDefence(String actionName)
    {
        base.CmdDefence(actionName);

        Singleton<SessionManager>.Instance.SendPacket(eCommand.RelayPacketCmdDefence, false, nId, actionName, guardPerfectTime, guardTryTime, (int)skillBase.useSkill);
    }

    protected override void SendDamageSync(string targetAction, string localAction, float damage)
    {
        Singleton<SessionManager>.Instance.SendPacket(eCommand.RelayPacketDamageSyncEnter, false, nId, GetCurrentAction(), targetAction, localAction, damage,
            preCalculateDamageInfo.recoveryStamina, preCalculateDamageInfo.guardTimingRatio, targetActor.stateBase.hp, stateBase.hp);
    }

    protected override void SendPassiveSkill(int skill, float damage)
    {
        Singleton<SessionManager>.Instance.SendPacket(eCommand.RelayPacketPassiveSkill, false, nId, skill, damage, false);
    }

    protected override void SendSkillActive(SkillHitSignal skillHitSignal)
    {
        Singleton<SessionManager>.Instance.SendPacket(eCommand.RelayPacketSkillActive, false, nId, skillHitSignal, skillBase.skillDamage);
    }

    public override void CmdUseSkill()
    {
        base.CmdUseSkill();

        Singleton<SessionManager>.Instance.SendPacket(eCommand.RelayPacketCmdUseSkill, false, nId, skillBase.skillDamage);
    }

    /// <summary>
    /// The checks run in order and the first failure rejects the signal. The stamina floor of 20
    /// applies only when attacking, and the tutorial gate also asks the controller to reset input.
    /// </summary>
    bool CanApplyInputSignal(ActionSignal signal)
    {
        // 입력 시그널이 아니면 건너뛰기
        if (signal.signalName != "Input")
            return false;

        if (inputBase == null)
            return false;

        if(stateBase.hp <= 0)
            return false;

        if (skillBase.skillState != MASkillBase.SkillState.None)
            return false;

        // 적 플레이어 스킬 사용시 창조 날린다.
        if (targetActor.skillBase.skillState != MASkillBase.SkillState.None)
            return false;
                    
        // 입력 버튼을 누르기 부족한 상태에서는 무시한다.
        if ((battleState == BattleState.Attack) && (stateBase.stamina < 20))
            return false;

        // 튜토리얼 특정 지점 전까지는 입력 시그널 적용 안한다.
        if (!GameFrame.Instance.tutorialClear && GameFrame.Instance.tutorialInput == false)
        {
            inputBase.reset = true;
            return false;
        }

        return true;
    }

    protected override void OnSignal(ActionSignal signal, float signalStartTime, float signalEndTime, int signalArrayIndex, bool firstEnterSignal)
    {
        // Early returns below skip base.OnSignal as well, so the base only sees Input signals that
        // were accepted, plus every signal that fails CanApplyInputSignal.
        if (CanApplyInputSignal(signal))
        {
            // 입력 정보 시그널 구조체 해당
            InputSignal inputSignal = signal.GetSignalStructure<InputSignal>();

            // An Attack or Defence signal counts only in the matching battle state; any other
            // apply state passes straight through.
            switch (inputSignal.applyState)
            {
                case InputSignal.applyStateEnum.Attack:
                    if (battleState != BattleState.Attack)
                        return;
                    if (!IsAttackable())
                    {
                        // 공격을 할 수 없는 상태일 때는 Input 컨텍스트 비활성화 (방어 스킬의 경우가 해당)
                        inputBase.reset = true;
                        return;
                    }
                    break;

                case InputSignal.applyStateEnum.Defence:
                    if (battleState != BattleState.Defence)
                        return;
                    if (!IsDefensible())
                    {
                        // 방어를 할 수 없는 상태일 때는 Input 컨텍스트 비활성화 (공격 스킬의 경우가 해당)
                        inputBase.reset = true;
                        return;
                    }
                    break;
            }

            switch(inputSignal.inputType)
            {

                case InputSignal.inputTypeEnum.None:
                    // A signal of type None accepts only frames with no gesture at all.
                    if (inputBase.doTap || inputBase.doTouch || inputBase.doSwipe || inputBase.doHold)
                        return;
                    break;

                case InputSignal.inputTypeEnum.Tap:
                    if (!inputBase.doTap)
                        return;
                    // Every required area must overlap the tapped areas. A touchCount of 0 accepts
                    // any tap.
                    for (int i = 0; i < inputSignal.touchCount; i++)
                    {
                        if ((inputBase.tapArea & inputSignal.touchArea[i]) == 0)
                            return;
                    }
                    break;

                case InputSignal.inputTypeEnum.Touch:
                    if (!inputBase.doTouch)
                        return;
                    for (int i = 0; i < inputSignal.touchCount; i++)
                    {
                        if ((inputBase.touchArea & inputSignal.touchArea[i]) == 0)
                            return;
                    }
                    break;

                case InputSignal.inputTypeEnum.Swipe:
                    if (!inputBase.doSwipe)
                        return;
                    // A swipe needs two areas: the begin area is matched against the first and the
                    // end area against the second.
                    if (inputSignal.touchCount < 2)
                        return;
                    if ((inputBase.swipeBeginArea & inputSignal.touchArea[0]) == 0)
                        return;
                    if ((inputBase.swipeEndArea & inputSignal.touchArea[1]) == 0)
                        return;
                    break;
                    
                case InputSignal.inputTypeEnum.Hold:
                    if (!inputBase.doHold)
                        return;
                    // Each required area must overlap at least one of the areas currently held.
                    for (int i = 0; i < inputSignal.touchCount; i++)
                    {
                        bool isOk = false;
                        foreach (MAInputController.TouchArea area in inputBase.listHoldArea)
                        {
                            if ((area & inputSignal.touchArea[i]) != 0)
                                isOk = true;
                        }
                        if (isOk == false)
                            return;
                    }
                    break;
            }

            if (inputSignal.applyState == InputSignal.applyStateEnum.Attack)
            {
                showSkill = true;

                // Absolute frame of the perfect moment inside this signal.
                float firstInputTiming = signal.startFrame + inputSignal.preInputFrame;

                // Grading happens on the first accepted frame. Attacks with comboDepth 1 or less
                // always count as perfect (1).
                if (attackTimingRatio == 0f)
                {
                    if (dicMartialArtInfo[inputSignal.action].tableItem.comboDepth <= 1)
                    {
                        // 필살기 타이밍은 무조건 Perfect! 한 타이밍
                        attackTimingRatio = 1f;
                    }
                    else
                    {
                        // Input Signal 이전 프레임에서는 비율을 계산할 수 없으므로, 입력 시그널 구간으로 들어가 있는 순간의 비율을 가져온다.
                        if (actionBase.curFrame <= firstInputTiming)
                        {
                            // This is the same curve as Update's cue. With start 10, offset 5, end
                            // 25 and ratio 1, a tap at frame 13 gives 0.6, and one at frame 23
                            // gives 0.2.
                            attackTimingRatio = inputTouchValueRatio / inputSignal.preInputFrame * (actionBase.curFrame - signal.startFrame);
                        }
                        else
                        {
                            attackTimingRatio = inputTouchValueRatio - ((1f / (signal.endFrame - signal.startFrame - inputSignal.preInputFrame)) * (actionBase.curFrame - signal.startFrame - inputSignal.preInputFrame));
                        }    
                    }

                    // The timing ratio is mapped through the martial art's curve to get the damage
                    // multiplier passed to CmdAttack.
                    damageRatio = dicMartialArtInfo[inputSignal.action].attackTimingRatio.Evaluate(attackTimingRatio);
                    
                    if (dicMartialArtInfo[inputSignal.action].tableItem.comboDepth > 1)
                    {
                        // 타이밍 결과창에 표시
                        TimingResultUI.ResultType type = TimingResultUI.ResultType.Bad;


                        if (!GameFrame.Instance.tutorialClear)
                        {
                            // In the tutorial the ratio is multiplied by 1.5 before grading, so
                            // 0.6 becomes 0.9. The scaled value is also shown and kept.
                            attackTimingRatio = attackTimingRatio * 1.5f;
                            Singleton<UIMng>.Instance.FindUI<TutorialGuide>().SetResultType(Singleton<UIMng>.Instance.FindUI<TimingResultUI>().CalculateAttackTimingResult(attackTimingRatio));
                        }
                        timing = Singleton<UIMng>.Instance.FindUI<TimingResultUI>().CalculateAttackTimingResult(attackTimingRatio);
                        type = Singleton<UIMng>.Instance.FindUI<TimingResultUI>().OpenUI(TimingResultUI.TimingType.Attack, attackTimingRatio);
                        Singleton<SessionManager>.Instance.SendPacket(eCommand.RelayPacketTimingResult, false, nId, (int)type);
                    }
                    else
                    {
                        timing = TimingResultUI.ResultType.Bad;
                        
                        if (!GameFrame.Instance.tutorialClear)
                        {
                            Singleton<UIMng>.Instance.FindUI<TutorialGuide>().SetResultType(timing);
                        }
                    }
                }

                // Before the perfect frame the grade is kept but no command is issued. A later
                // call at or after that frame finds attackTimingRatio nonzero, skips grading and
                // issues the command.
                if (actionBase.curFrame < firstInputTiming)
                    return;
            }


            // 행동 결정

            string actName = inputSignal.action;

            switch (battleState)
            {
                case BattleState.Attack:
                    // 상대와의 거리에 따라 발동되는 행동을 달리함
                    if (inputSignal.farAction != string.Empty)
                    {
                        Vector3 dist = targetActor.trans.position - trans.position;
                        float distance = Mathf.Sqrt(dist.sqrMagnitude);

                        if (distance >= stateBase.farAttackLength)
                        {
                            actName = inputSignal.farAction;
                        }
                    }

                    skillUI.ResetSkillGauge();
                    
                    CmdAttack(actName, damageRatio);
                    break;

                case BattleState.Defence:
                    skillUI.ResetSkillGauge();
                    CmdDefence(actName);
                    break;
            }
        }

        base.OnSignal(signal, signalStartTime, signalEndTime, signalArrayIndex, firstEnterSignal);

    }

    public override void ChangeBattleState(BattleState state)
    {
        base.ChangeBattleState(state);

        // Input 다시 받을 수 있도록 한다
        if (inputBase != null)
        {
            // The controller and Unity's input axes are both reset, so a gesture held across the
            // state change isn't applied to the new state.
            inputBase.ResetInput();
        }

        // 무조건 리셋하도록
        Input.ResetInputAxes();
    }
}
