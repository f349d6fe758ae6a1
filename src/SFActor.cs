/*
 * Runs one fighter in a two-actor, turn-based battle. Each actor holds a `targetActor` opponent
 * and reads and writes that opponent's state directly. `Awake` wires the components. `Start` calls
 * `Initialize`, which loads tables, applies stone bonuses and builds timing curves. `Update` ticks
 * pushing, the hit countdown, slow motion and the warning outline. An attack goes `CmdAttack`
 * (local, or via the `OnCmd*` relay handlers), then `PreCalculateDamage`, which caches a result
 * from the opponent's `OnDamage` in `preCalculateDamageInfo`. Each "Hit" signal later applies that
 * cache through the opponent's `OnDamage`. Relay handlers drop any packet whose id differs from
 * `nId`.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using NetworkCommon;

/// <summary>
/// One instance sits on each fighter's GameObject and implements the message-listener interface so
/// the attributed relay methods below can receive packets; almost every method assumes
/// `targetActor` has been assigned.
/// </summary>
public class SFActor : MonoBehaviourEx, NetworkCommon.IMessageListener
{

    /// <summary>
    /// Set before any table lookup, so `Initialize` runs its body at most once; a second call
    /// returns true even when the first call failed and returned false.
    /// </summary>
    private bool isInitialized;

    /// <summary>
    /// Key into `THActorTable`; `Start` passes it to `Initialize` and `CreateActor` overwrites it.
    /// </summary>
    public int actorTableID;
    public bool isLocalActor;

    /// <summary>
    /// Counts down to 0 each frame in `UpdateAttackHit` from `attackHitTime`, the
    /// slow-motion-adjusted seconds until the first Hit signal, set by `CalculateAttackHitTiming`
    /// or `OnCmdAttack`.
    /// </summary>
    protected float attackHitRemainTime;
    protected float attackHitTime;

    /// <summary>
    /// `guardPerfectTime` is the seconds until the guard action's GuardTiming signal;
    /// `guardTryTime` is the attacker's remaining hit time captured when this actor's defence was
    /// entered. `OnDamage` uses both to grade the guard.
    /// </summary>
    protected float guardPerfectTime;
    protected float guardTryTime;
    /// <summary>
    /// Latched true once the outline ratio reaches the opponent's perfect threshold, so later
    /// frames below it blank the outline; `CmdAttack` clears it for the next attack.
    /// </summary>
    public bool missPerfectTiming;
    /// <summary>
    /// Threshold on the 0..1 outline ratio used by the opponent's `UpdateOutline` and
    /// `GetOutlineColor`; loaded in `Start` and lowered by the touch-timing stone.
    /// </summary>
    private float defencePerfectRatio;

    private bool setAllyStat;
    /// <summary>
    /// Starts at 1 and is reduced by `stoneTouchTimingUp` in `CheckStoneState`. `OnDamage`
    /// multiplies the guard timing error by it, so a 0.2 stone turns an error of 0.5 into 0.4.
    /// </summary>
    public float inputTouchValueRatio;
    public bool changeState;   // 체인지 상태
    public bool showStoneEffectDuration;        // 돌 정보 표시 지속
    public bool showStoneEffect;        // 돌 정보 표시

    public string effectMessage;        // 돌 정보 표시

    public BattleGauntletInfo battleGauntletInfo;
    public bool checkHit;

    public GameObject SkillCamera;

    /// <summary>
    /// Martial-art data keyed by action name; `OnDamage` and `CmdAttack` index it with action names
    /// and throw if an action is missing.
    /// </summary>
    protected Dictionary<string, MartialArtInfo> dicMartialArtInfo = new Dictionary<string, MartialArtInfo>();
    /// <summary>
    /// Curve caches keyed by table ID, so martial arts that share an ID share one `AnimationCurve`;
    /// key 0 always holds the built-in default added in `Initialize`.
    /// </summary>
    protected Dictionary<int, AnimationCurve> dicAttackTimingRatio = new Dictionary<int, AnimationCurve>();
    protected Dictionary<int, AnimationCurve> dicGuardDamageRatio = new Dictionary<int, AnimationCurve>();

    /// <summary>
    /// Drives a timed slow motion started by `SetSlowmotion`; while it is active,
    /// `UpdateSignalStatus` does not force the action speed back to 30 fps.
    /// </summary>
    private DeltaImp            slowMotionDelta = DeltaImp.zero;        // 슬로우 모션
    
    /// <summary>
    /// Filled in `Start`; the two color lists below are index-aligned with it, entry i holding
    /// renderer i's original `_OutlineColor` and `_Color`.
    /// </summary>
    public List<Renderer>   listRenderer = new List<Renderer>();       // 아웃라인 리스트
    public List<Color> listRendererOrigOutlineColor = new List<Color>();// 원본 아웃라인 칼라
    public List<Color> listRendererOrigDamageColor = new List<Color>();// 원본 피해 칼라

    /// <summary>
    /// Order in which `CheckStoneState` visits `battleGauntletInfo.stoneIDs`. It is a permutation
    /// of 0-9 indexed by the loop counter, so `stoneIDs` is expected to hold exactly ten slots.
    /// </summary>
    public int[] stonePriority = new int[10]{0,3,6,9,1,4,7,2,5,8};       // 돌 우선순위

    /// <summary>
    /// Created in `Awake` and finalized in `OnDestroy`.
    /// </summary>
    public NetworkCommon.MessageListener    Listener        { get; private set; }
    public long                             nId             { get; set; }
    /// <summary>
    /// False here; `UpdateOutline` skips actors that return true, and `PreCalculateDamage` shows
    /// the defence timing UI only when the opponent returns true.
    /// </summary>
    public virtual bool                     hasLocalComponent{ get { return false; } }
    public bool                             isAlly          { get; set; }
    public string                           userName        { get; set; }
    public SFActor                          targetActor     { get; set; }
    public MAState                          stateBase       { get; private set; }      // 캐릭터 상태
    public MBActionBase                     actionBase      { get; private set; }       // 액션 관련
    public MAMovementBase                   movementBase    { get; private set; }     // 이동 관련
    public MAAIController                   aiBase          { get; private set; }           // AI 설정
    public MASkillBase                      skillBase       { get; private set; }        // 스킬 사용 정보
    public BattleState                      battleState     { get; private set; }      // 상태
    /// <summary>
    /// Push priority: 1 while attacking and 0 otherwise, -1 inside a PressLevelDown signal and 2 at
    /// the end of a movement trace. In `UpdatePress` the higher level pushes the lower one out of
    /// overlap.
    /// </summary>
    public int  pressLevel      { get; private set; }       // 누르기 강도
    /// <summary>
    /// Multiplier passed to `CmdAttack` and used in `OnDamage`'s power formula, so a value of 1.2
    /// gives a 20% stronger hit.
    /// </summary>
    public float                attackComboDamageRatio  { get; private set; }   // 콤보 데미지 설정
    /// <summary>
    /// Damage cached before the hit lands. The Hit signal spends it once per Hit signal and then
    /// resets it.
    /// </summary>
    public PreCalculateDamageInfo           preCalculateDamageInfo { get; protected set; }      // 사전 계산 데미지 정보(연타일경우 2타 부터는 계산값이 이상해짐)

    // 스톤 능력
    public float stoneDefaultAttackPowerUp              { get; set; }   // 스톤 낮은 공격력 증가
    /// <summary>
    /// This and the other stone fields below start at 0 and only grow, through `SetStoneAbility`
    /// adding the table value of each equipped stone of that ability type.
    /// </summary>
    public float stoneOneAttackPowerUp            { get; set; }   // 스톤 원콤보 공격력 증가
    public float stoneThreeAttackPowerUp            { get; set; }   // 스톤 쓰리콤보 공격력 증가
    public float stoneLeftAttackPowerUp            { get; set; }   // 스톤 좌측 공격력 증가
    public float stoneCenterAttackPowerUp           { get; set; }   // 스톤 중앙 공격력 증가
    public float stoneRightAttackPowerUp            { get; set; }   // 스톤 우측 공격력 증가
    public float stoneDefenceStaminaRecover         { get; set; }   // 스톤 방어 에너지 회복
    public float stoneDefenceHpRecover              { get; set; }   // 스톤 방어 체력 회복
    public float stoneTouchTimingUp                 { get; set; }   // 스톤 타이밍 범위 증가
    public float stoneWarningHpDefencePowerUp       { get; set; }   // 스톤 낮은 체력 방어력 증가
    public float stoneWarningHpAttackPowerUp        { get; set; }   // 스톤 낮은 체력 공격력 증가
    public float stoneHitAttackHpRecover            { get; set; }   // 스톤 공격 성공 체력 회복
    public float stoneDefenceSuccessDefenceUp       { get; set; }   // 스톤 방어 성공 방어력 증가
    public float stoneAttackSuccessAttackUp         { get; set; }   // 스톤 공격 성공 공격력 증가
    public float stoneSkillGaugeUp                  { get; set; }   // 스톤 스킬 게이지 증가
    public int stoneHuntingGold                    { get; set; }   // 스톤 사냥시 골드 획득
    /// <summary>
    /// `QuakeCamera` waits `hitFreezeTime` / 60 seconds, so a value of 30 delays the quake by 0.5
    /// s.
    /// </summary>
    public float hitFreezeTime { get; set; }
    /// <summary>
    /// Raised by `OnDamage` when a combo-depth-3 attack lands as a hit; the CameraEffect_Quake
    /// signal starts `QuakeCamera` only while it is set, and `QuakeCamera` clears it.
    /// </summary>
    private bool showFreeze { get; set; }
    public GameObject ActionCamera { get; set; }

    public bool conditionGuardFail { get; set; }        // 가드 실패 상태
    /// <summary>
    /// True while `PosionDamage` runs. It blocks healing from stones, the Igrh regeneration and
    /// `DamageRecorvery`.
    /// </summary>
    public bool conditionPosion { get; set; }       // 중독 상태
    /// <summary>
    /// Defence timing grade computed in the latest non-preview `OnDamage`; a Perfect grade zeroes
    /// the damage.
    /// </summary>
    public TimingResultUI.ResultType timing            { get; set; }
    /// <summary>
    /// Keeps `OnPassiveIgrh` to one run per defence phase; `ChangeBattleState` clears it when
    /// Defence starts.
    /// </summary>
    public bool showIgrhPassive { get; set; }       // 이그르 패시브 재생

    /// <summary>
    /// When both actors are in rage, attacks cost double stamina. A guarding actor in rage has its
    /// guard timing ratio scaled to 30%.
    /// </summary>
    public bool modeRage { get; set; }      // 분노모드 발동여부

    public bool showSkill { get; set; }     // 스킬 컷신 재생 체크
    public bool useSkillAI { get; set; }    // AI 스킬 사용 체크

    /// <summary>
    /// Components are fetched here so they exist before `Start` or any signal; registering
    /// `OnSignal` lets the action system deliver Hit, SlowMotion and camera signals.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        this.Listener = new NetworkCommon.MessageListener(this);

        actionBase      = SundriesFunc.GetComponent<MBActionBase>(gameObject);
        stateBase       = SundriesFunc.GetComponent<MAState>(gameObject);
        movementBase    = SundriesFunc.GetComponent<MAMovementBase>(gameObject);
        aiBase          = SundriesFunc.GetComponent<MAAIController>(gameObject);
        skillBase       = SundriesFunc.GetComponent<MASkillBase>(gameObject);

        actionBase.InsertSignalReceiver(OnSignal);

        preCalculateDamageInfo = new PreCalculateDamageInfo();
        // Reset puts -1 in `recvnId` and `calculateStep`, which `PreCalculateDamage` reads as "no
        // cached step yet".
        preCalculateDamageInfo.Reset();
    }

    protected override void Start()
    {
        base.Start();

        // Must run before `defencePerfectRatio` is adjusted below, because `Initialize` calls
        // `CheckStoneState`, which fills `stoneTouchTimingUp`.
        Initialize(actorTableID);

        // Actors driven by the remote side or by relay packets keep their AI off.
        if (isLocalActor == false)
        {
            EnableAI(false);
        }

        // With a table value of 0.8 and a touch-timing stone of 0.1 the threshold becomes 0.7, so
        // the opponent's outline turns red earlier.
        defencePerfectRatio = Singleton<GTableMng>.Instance.Key2Item<string, THGlobalSettingTable>("defenceTimingPerfectRatio").value;
        
        if(stoneTouchTimingUp > 0f)
        {
            defencePerfectRatio -= stoneTouchTimingUp;
        }

        listRenderer.Clear();
        // Renderers are collected only once here, so meshes added later (for example by
        // `CreateActor`) are not covered by outline and damage-color changes.
        listRenderer = SundriesFunc.GetComponentsInChildren<Renderer>(gameObject);

        listRendererOrigOutlineColor.Clear();
        listRendererOrigDamageColor.Clear();
        foreach (Renderer renderer in listRenderer)
        {
            // Reading `renderer.material` gives Unity's per-renderer material instance, so later
            // color writes affect only this actor.
            Color color = renderer.material.GetColor("_OutlineColor");
            listRendererOrigOutlineColor.Add(color);

            color = renderer.material.GetColor("_Color");
            listRendererOrigDamageColor.Add(color);
        }

        checkHit = true;
        
        hitFreezeTime = GameFrame.Instance.HitFreezeTime;
        // The GameFrame value read above is replaced, so the quake delay is zero unless
        // `hitFreezeTime` is set again elsewhere.
        hitFreezeTime = 0f;

        // The skill camera is cloned as an inactive child; `CloseActionCamera` expects it, so a
        // lethal skill on an actor without `SkillCamera` reaches a null `ActionCamera`.
        if (SkillCamera != null)
        {
            ActionCamera = (GameObject)Instantiate( SkillCamera, Vector3.zero, Quaternion.identity);

            ActionCamera.transform.parent = this.transform;
            ActionCamera.SetActive(false);
        }

        if (isAlly && ActionCamera != null)
        {
            GameFrame.Instance.ShowAllyIntro();
        }
    }

    /// <summary>
    /// Switches every renderer to the non-bump shader variant, sets outline width 0.2 (the same
    /// width `UpdateOutline` uses when idle) and stops root motion.
    /// </summary>
    public virtual void HideBumpMap()
    {
        foreach (Renderer renderer in listRenderer)
        {
            renderer.material.DisableKeyword("TCP2_BUMP");
            renderer.material.SetFloat("_Outline", 0.2f);
        }

        SundriesFunc.GetComponent<RootMotionBase>(gameObject).enabled = false;
    }

    private void OnDestroy()
    {
        // Finalizes the network listener and empties the caches built by `Initialize`.
        Listener.Finalization();
        Listener = null;

        dicAttackTimingRatio.Clear();
        dicGuardDamageRatio.Clear();
        dicMartialArtInfo.Clear();
    }

    /// <summary>
    /// 선택한 돌캐릭터 능력 저장
    /// </summary>
    public void CheckStoneState()
    {
        // Applies the gauntlet's stones and gems exactly once, from `Initialize`. The stone fields
        // only accumulate, so calling this again would add every bonus a second time.
        if (battleGauntletInfo == null)
            return;

        // 스킬 젬 설정
        if (isLocalActor && isAlly)
        {
            // Gem IDs are cast straight to `ActiveSkill` values, and only the locally controlled
            // ally gets skill slots and HUD icons.
            int gem = (battleGauntletInfo.leftIstone == 0) ? 0 : battleGauntletInfo.leftIstone;
            skillBase.stoneSkillLeft = (MASkillBase.ActiveSkill)gem;

            gem = (battleGauntletInfo.rightIstone == 0) ? 0 : battleGauntletInfo.rightIstone;
            skillBase.stoneSkillRight = (MASkillBase.ActiveSkill)gem;

            // 좌,우 스킬 젬 정보 표시
            Singleton<UIMng>.Instance.FindUI<SkillMainHudUI>().SetStoneUI(battleGauntletInfo.leftIstone, battleGauntletInfo.rightIstone);
        }

        // Holds at most five stones, one per ability type, where the type is the stone ID modulo
        // 100.
        List<int> equipStone = new List<int>();     // 능력치 설정을 완료한 스톤 리스트
        for (int i = 0; i < battleGauntletInfo.stoneIDs.Length; i++)
        {
            // Slots are read in `stonePriority` order, so when more than five types are equipped
            // the ones in early priority slots win.
            int priorityIndex = stonePriority[i];
            int stone = battleGauntletInfo.stoneIDs[priorityIndex];        // 스톤 번호
            // An ID of 0 means an empty slot.
            if (stone == 0)
                continue;
 
            #region 옆에 있는 같은 능력의 돌은 생략
            // Adds the stone only if its ability type is new and fewer than five types are
            // recorded.
            bool compared = false;
            foreach (int tmp in equipStone)
            {
                if (tmp % 100 == stone % 100)
                {
                    compared = true;
                    break;
                }
            }

            if (!compared && equipStone.Count < 5)
                equipStone.Add(stone);
            #endregion

            #region 중복되는 스톤 능력치분류
            // The stone is applied when its type is in the list, whether just added or added
            // earlier. With IDs 101 and 201 both are type 1: 101 is added and applied, and 201 is
            // applied too, so same-type stones stack. Only a new type arriving after five are
            // recorded is dropped.
            int noEqual = 0;
            foreach (int tmp in equipStone)
            {
                if (tmp % 100 == stone % 100)
                {
                    noEqual = stone;
                    break;
                }
            }

            if (noEqual < 1)
                continue;
            #endregion

            SetStoneAbility(stone);
        }

        // 남은 좌,우 스킬 젬 능력치 설정
        if (battleGauntletInfo.leftIstone > 0)
        {
            SetStoneAbility(battleGauntletInfo.leftIstone);
        }

        if (battleGauntletInfo.rightIstone > 0)
        {
            SetStoneAbility(battleGauntletInfo.rightIstone);
        }
        // Derived after all stones are summed: a total touch bonus of 0.15 gives a ratio of 0.85.
        inputTouchValueRatio = 1f;
        if (stoneTouchTimingUp > 0f)
        {
            inputTouchValueRatio -= stoneTouchTimingUp;
        }

        #region 낮은 공격력 증가처리
        // The flat attack bonus is added to `stateBase.attack` here once; the other bonuses are
        // applied when hits, blocks or attacks occur.
        if (stoneDefaultAttackPowerUp > 0f)
        {
            stateBase.attack += stoneDefaultAttackPowerUp;
        }
        #endregion
    }

    /// <summary>
    /// 선택한 돌 캐릭터 능력중 바로 적용되는 능력처리
    /// </summary>
    /// <param name="stoneTableID"></param>
    public void SetStoneAbility(int stoneTableID)
    {
        // Unknown IDs are ignored.
        THStoneListTable data = Singleton<GTableMng>.Instance.Key2Item<int, THStoneListTable>(stoneTableID);
        if (data == null)
            return;

        // The last two digits pick the ability. For example, 1209 % 100 = 9 adds to
        // `stoneTouchTimingUp`; types outside 1-16 do nothing.
        switch (stoneTableID % 100)
        {
            case 1:
                stoneDefaultAttackPowerUp += data.value;
                break;
            case 2:
                stoneOneAttackPowerUp += data.value;
                break;
            case 3:
                stoneThreeAttackPowerUp += data.value;
                break;
            case 4:
                stoneLeftAttackPowerUp += data.value;
                break;
            case 5:
                stoneCenterAttackPowerUp += data.value;
                break;
            case 6:
                stoneRightAttackPowerUp += data.value;
                break;
            case 7:
                stoneDefenceStaminaRecover += data.value;
                break;
            case 8:
                stoneDefenceHpRecover += data.value;
                break;
            case 9:
                stoneTouchTimingUp += data.value;
                break;
            case 10:
                stoneWarningHpDefencePowerUp += data.value;
                break;
            case 11:
                stoneWarningHpAttackPowerUp += data.value;
                break;
            case 12:
                stoneHitAttackHpRecover += data.value;
                break;
            case 13:
                stoneDefenceSuccessDefenceUp += data.value;
                break;
            case 14:
                stoneAttackSuccessAttackUp += data.value;
                break;
            case 15:
                stoneSkillGaugeUp += data.value;
                break;
            case 16:
                // Gold is an int, so the table value is truncated, for example 2.9 adds 2.
                stoneHuntingGold += (int)data.value;
                break;
        }
    }

    /// <summary>
    /// 캐릭터 초기화
    /// </summary>
    public bool Initialize(int actorTableID)
    {
        // Returns true on success and false when the actor or state table is missing, leaving
        // curves and martial arts unloaded in that case.
        if (isInitialized)
        {
            return true;
        }
        isInitialized = true;

        THActorTable actor = Singleton<GTableMng>.Instance.Key2Item<int, THActorTable>(actorTableID);
        if (actor == null)
        {
            return false;
        }

        // An actor without gauntlet info initializes its state with gauntlet ID 0.
        if (stateBase.Initialize(actor.actorStateTableID, battleGauntletInfo == null ? 0 : battleGauntletInfo.gauntletID) == false)
        {
            return false;
        }

        // 돌캐릭터 능력치 설정
        CheckStoneState();

        // Default curves under key 0. The attack curve is 1 at both ends. The guard curve's
        // tangents of -1 make it exactly 1 - t, so t = 0.3 gives 0.7. Table ID 0 therefore always
        // resolves to these.
        dicAttackTimingRatio.Add(0, new AnimationCurve(new Keyframe[] { new Keyframe(0f, 1f, 0f, -1f), new Keyframe(1f, 1f, -1f, 0f) }));
        dicGuardDamageRatio.Add(0, new AnimationCurve(new Keyframe[] { new Keyframe(0f, 1f, 0f, -1f), new Keyframe(1f, 0f, -1f, 0f) }));

        // Every martial art in the actor's group becomes a `MartialArtInfo` keyed by its action
        // name.
        List<THMartialArtTable> martialArtList = Singleton<GTableMng>.Instance.Value2Items<int, THMartialArtTable>("groupID", actor.martialArtTableGroupID);
        foreach (THMartialArtTable mat in martialArtList)
        {
            MartialArtInfo info = new MartialArtInfo();
            info.tableItem = mat;
            if (dicAttackTimingRatio.ContainsKey(mat.attackTimingRatioTableID) == false)
            {
                // Builds an 11-key curve from fields `_0`, `_10` … `_100` of the table row, placed
                // at times 0, 0.1 … 1.0. Each field must exist and hold a float, or `GetField`/the
                // cast throws.
                THAttackTimingRatioTable table = Singleton<GTableMng>.Instance.Key2Item<int, THAttackTimingRatioTable>(mat.attackTimingRatioTableID);
                AnimationCurve curve = new AnimationCurve();

                System.Type type = table.GetType();
                for (int i = 0; i < 11; i++)
                {
                    FieldInfo field = type.GetField(string.Format("_{0}", i * 10));
                    Keyframe frame = new Keyframe(i * 0.1f, (float)field.GetValue(table));
                    curve.AddKey(frame);
                }

                for (int i = 0; i < 11; i++)
                {
                    // Smoothing each key with weight 0.5 turns the sampled points into a smooth
                    // curve that `Evaluate` can read between the tenths.
                    curve.SmoothTangents(i, 0.5f);
                }

                dicAttackTimingRatio.Add(mat.attackTimingRatioTableID, curve);
            }
            info.attackTimingRatio = dicAttackTimingRatio[mat.attackTimingRatioTableID];

            // Same reflection-built curve, cached by guard table ID; `OnDamage` evaluates it at 1
            // minus the guard timing ratio.
            if (dicGuardDamageRatio.ContainsKey(mat.guardDamageRatioTableID) == false)
            {
                THGuardDamageRatioTable table = Singleton<GTableMng>.Instance.Key2Item<int, THGuardDamageRatioTable>(mat.guardDamageRatioTableID);
                AnimationCurve curve = new AnimationCurve();

                System.Type type = table.GetType();
                for (int i = 0; i < 11; i++)
                {
                    FieldInfo field = type.GetField(string.Format("_{0}", i * 10));
                    Keyframe frame = new Keyframe(i * 0.1f, (float)field.GetValue(table));
                    curve.AddKey(frame);
                }

                for (int i = 0; i < 11; i++)
                {
                    curve.SmoothTangents(i, 0.5f);
                }

                dicGuardDamageRatio.Add(mat.guardDamageRatioTableID, curve);
            }
            info.guardDamageRatio = dicGuardDamageRatio[mat.guardDamageRatioTableID];
            
            // `Dictionary.Add` throws on a repeated action name, so each action in a group must be
            // unique.
            dicMartialArtInfo.Add(mat.actionName, info);
        }

        actionBase.SetActionQueue("Idle");
        return true;
    }

    /// <summary>
    /// Order matters: the speed reset reads the slow-motion state before `UpdateSlowmotion`
    /// advances it, and the outline reads the countdown just decremented.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        UpdateSignalStatus();

        UpdatePress();
        UpdateAttackHit();
        UpdateSlowmotion();
        UpdateOutline();
    }

    private void UpdateAttackHit()
    {
        if (attackHitRemainTime > 0)
        {
            attackHitRemainTime -= Time.deltaTime;
            // Clamped so the outline ratio math never sees a negative remaining time.
            attackHitRemainTime = Mathf.Max(0, attackHitRemainTime);
        }
    }

    protected virtual void UpdateSignalStatus()
    {
        // Outside any SlowMotion signal and with no hit slow motion running, the action returns to
        // its normal 30 fps.
        if (actionBase.IsInsideSignalRange("SlowMotion") == false)
        {
            if (slowMotionDelta.isActive == false)
            {
                actionBase.SetFPS(30f);
            }
        }
    }

    /// <summary>
    /// 누름, 충돌 처리
    /// </summary>
    private void UpdatePress()
    {
        // Pushing only happens in Attack, Defence and Wait; `targetActor` must be set.
        if (battleState != BattleState.Attack && battleState != BattleState.Defence && battleState != BattleState.Wait)
        {
            return;
        }

        Vector3 dir = targetActor.trans.position - trans.position;
        float dist = Mathf.Sqrt(dir.sqrMagnitude);

        // `&&` binds tighter than `||`: pushing applies when neither actor is inside PressOff, or
        // whenever the target reached the end of its trace.
        if (actionBase.IsInsideSignalRange("PressOff") == false && targetActor.actionBase.IsInsideSignalRange("PressOff") == false || targetActor.movementBase.endOfTrace)
        {
            if (pressLevel > targetActor.pressLevel)
            {
                // Overlap is measured against the sum of both unit sizes. With radius 1.0 and
                // distance 0.8, the target's movement gains -0.2 along `Vector3.forward`.
                float collisionRadius = stateBase.unitSize + targetActor.stateBase.unitSize;
                if (dist <= collisionRadius)
                {
                    targetActor.movementBase.movement += Vector3.forward * (dist - collisionRadius);
                }
            }
        }

        // Re-derived every frame, except inside PressLevelDown, where `OnSignal` has set -1 and it
        // must persist.
        if (actionBase.IsInsideSignalRange("PressLevelDown") == false)
        {
            switch (battleState)
            {
                case BattleState.Attack:
                    pressLevel = 1;
                    break;
                case BattleState.Defence:
                    pressLevel = 0;
                    break;
                default:
                    pressLevel = 0;
                    break;
            }
        }

        // End of trace overrides everything with level 2, so this actor wins any push.
        if (movementBase.endOfTrace)
        {
            pressLevel = 2;
        }
    }

    /// <summary>
    /// 액션 속도 처리
    /// </summary>
    private void UpdateSlowmotion()
    {
        // When the timed slow motion finishes (ratio 0), the global rate returns to 60 fps unless
        // the win or lose result is showing.
        if (slowMotionDelta.Update())
        {
            if (slowMotionDelta.ratio == 0f)
            {
                if (GameFrame.Instance.battleState != GameFrame.BattleState.WinResult && GameFrame.Instance.battleState != GameFrame.BattleState.LoseResult)
                {
                    SundriesFunc.ChangeFps(60f);
                }
            }
        }
    }

    /// <summary>
    /// 캐릭터 외곽선 처리 (방어)
    /// </summary>
    private void UpdateOutline()
    {
        // Only remote or AI attackers with no skill running on either side draw the warning
        // outline. It shows the local defender how close the hit is.
        if (skillBase.skillState != MASkillBase.SkillState.None)
            return;

        if (targetActor.skillBase.skillState != MASkillBase.SkillState.None)
            return;

        if (hasLocalComponent == true)
        {
            return;
        }

        if (battleState != BattleState.Attack)
        {
            return;
        }

        if (guardPerfectTime == 0)
        {
            return;
        }

        float ratio = 0f;
        // Ratio rises from 0 to 1 as the countdown nears `guardPerfectTime`, then falls back to 0
        // at impact. With hit time 1.0 s and perfect time 0.4 s, a remaining 0.7 gives 1 - 0.3 /
        // 0.6 = 0.5, and a remaining 0.2 gives 0.2 / 0.4 = 0.5.
        if (attackHitRemainTime >= guardPerfectTime)
        {
            ratio = 1f - 1f / (attackHitTime - guardPerfectTime) * (attackHitRemainTime - guardPerfectTime);
        }
        else
        {
            ratio = 1f / guardPerfectTime * attackHitRemainTime;
        }

        // After the ratio has reached the defender's threshold, any later frame under it is forced
        // to 0, so the outline vanishes once the perfect window passes instead of fading back.
        if (ratio >= targetActor.defencePerfectRatio)
        {
            missPerfectTiming = true;
        }
        if (missPerfectTiming && ratio < targetActor.defencePerfectRatio)
        {
            ratio = 0f;
        }
        if (skillBase.skillState != MASkillBase.SkillState.None)
        {
            ratio = 0f;
        }

        for (int i = 0; i < listRenderer.Count; i++)
        {
            Renderer renderer = listRenderer[i];
            Color color = default(Color);
            try
            {
                // Each renderer blends from its saved color to orange or red by the ratio; width
                // is 0.5 while the warning shows and 0.2 otherwise.
                color = Color.Lerp(listRendererOrigOutlineColor[i], GetOutlineColor(ratio), ratio);

                if (ratio > 0f)
                {
                    SetOutLineRatio(0.5f);
                }
                else
                {
                    SetOutLineRatio(0.2f);
                }
            }
            catch (System.Exception ex)
            {
            }
            renderer.material.SetColor("_OutlineColor", color);
        }

        // In the tutorial's defence step the game pauses once (`timeScale` 0), when the enemy's
        // ratio reaches this actor's own threshold, and the guide coroutine is started.
        if(GameFrame.Instance.tutorialClear == false)
        {
            if (isAlly == false && Singleton<UIMng>.Instance.FindUI<TutorialGuide>().tutorialStap == TutorialGuide.Stap.stap6_1)
            {
                if(ratio >= defencePerfectRatio)
                {
                    if(Singleton<UIMng>.Instance.FindUI<TutorialGuide>().DefenceTuto == false)
                    {
                        Singleton<UIMng>.Instance.FindUI<TutorialGuide>().DefenceTuto = true;
                        Time.timeScale = 0;

                        Singleton<UIMng>.Instance.FindUI<TutorialGuide>().StartCoroutine("ShowGuideUI");
                    }
                }
            }
        }
    }

    private Color GetOutlineColor(float value)
    {
        // Below the defender's threshold the outline is orange, at or above it red.
        if (value < targetActor.defencePerfectRatio)
        {
            return new Color(158f / 255f, 95f / 255f, 0f / 255f);       // 주황 퍼펙트
        }
        else
        {
            return new Color(156f / 255f, 0f / 255f, 0f / 255f);        // 빨강 실패지점
        }
    }

    /// <summary>
    /// 아웃라인 두께 처리
    /// </summary>
    /// <param name="value"></param>
    public virtual void SetOutLineRatio(float value)
    {
        // Writes the same outline width into every renderer's material instance.
        for (int i = 0; i < listRenderer.Count; i++)
        {
            Renderer renderer = listRenderer[i];

            renderer.material.SetFloat("_Outline", value);
        }
    }

    /// <summary>
    /// Receives action signals from `actionBase`. Handling depends on the signal name, and names
    /// not listed are ignored.
    /// </summary>
    protected virtual void OnSignal(ActionSignal signal, float signalStartTime, float signalEndTime, int signalArrayIndex, bool firstEnterSignal)
    {
        switch (signal.signalName)
        {
            case "Hit":
                {
                    // Only the controlling side applies hits; the other copy receives the outcome
                    // through relay packets.
                    if (isLocalActor == false)
                    {
                        return;
                    }

                    HitSignal hitSignal = signal.GetSignalStructure<HitSignal>();
                    
                    if (isLocalActor == false && preCalculateDamageInfo.calcFirstDamage == true)
                    {
                        // 데미지 적용 예측이 맞을경우 최신 정보로 갱신함
                        preCalculateDamageInfo.calcFirstDamage = false;
                        targetActor.stateBase.hp = preCalculateDamageInfo.currentTargetHp;
                        stateBase.stamina = preCalculateDamageInfo.currentStamina;
                    }
                    
                    string localAction = string.Empty;
                    string targetAction = string.Empty;

                    // A guarded hit uses the signal's block animations, otherwise its hit
                    // animations; empty names leave the reaction unchanged.
                    if (preCalculateDamageInfo.guardDamage == true)
                    {
                        if (hitSignal.blockAction != string.Empty)
                        {
                            localAction = hitSignal.blockAction;
                        }

                        if (hitSignal.blockTargetAction != string.Empty)
                        {
                            targetAction = hitSignal.blockTargetAction;
                        }
                    }
                    else
                    {
                        if (hitSignal.localAction != string.Empty)
                        {
                            localAction = hitSignal.localAction;
                        }

                        if (hitSignal.hitAction != string.Empty)
                        {
                            targetAction = hitSignal.hitAction;
                        }
                    }

                    // The cached total is scaled per Hit signal, so an action with two Hit signals
                    // of ratio 0.5 each splits one precomputed damage.
                    float damage = (preCalculateDamageInfo.damage * hitSignal.damageRatio);
                    SendDamageSync(targetAction, localAction, damage);
                    // Arguments swap perspective: the opponent's "local" reaction is this side's
                    // `targetAction`. `OnDamage` can rewrite it to "Die" through `ref`.
                    targetActor.OnDamage(GetCurrentAction(), ref targetAction, localAction, ref damage, ref preCalculateDamageInfo.recoveryStamina, ref preCalculateDamageInfo.guardTimingRatio, false);
                    checkHit = true;

                    if (isLocalActor)
                    {
                        MASkillBase.TriggerEvent ev = MASkillBase.TriggerEvent.None;

                        // The skill event is chosen from the opponent's reaction name: "Hit_"
                        // means the attack landed, "Block_" means it was blocked.
                        if (targetAction.Contains("Hit_"))
                        {
                            ev = MASkillBase.TriggerEvent.OnAttackHit;
                        }
                        else if (targetAction.Contains("Block_"))
                        {
                            ev = MASkillBase.TriggerEvent.OnAttackBlock;
                        }
                        skillBase.OnTriggerEvent(ev, preCalculateDamageInfo.damage, preCalculateDamageInfo.guardTimingRatio);
                    }
                    // 이걸 가지고 타이밍 체크
                    float feedback = preCalculateDamageInfo.guardTimingRatio;

                    // `damageCount` was set to the number of Hit signals; once all have fired the
                    // cache resets, and a later defence packet for the same attack is then
                    // ignored.
                    --preCalculateDamageInfo.damageCount;
                    if (preCalculateDamageInfo.damageCount <= 0)
                    {   // 예상 데미지 카운트를 모두 소진하면 초기화
                        preCalculateDamageInfo.Reset();
                    }
                    // Any landed Hit clears the opponent's guard-fail state.
                    targetActor.conditionGuardFail = false;

                    if (isLocalActor)
                    {
                        if (skillBase.useSkill != MASkillBase.ActiveSkill.None || targetActor.skillBase.useSkill != MASkillBase.ActiveSkill.None)
                        {
                            CheckSkillActive(targetAction, damage, feedback);
                        }
                    }
                }
                break;

            case "SlowMotion":
                {
                    SlowMotionSignal signalStruct = signal.GetSignalStructure<SlowMotionSignal>();

                    // Signal speed is a multiple of 30 fps, and allies play at double it, so 0.5
                    // gives 15 fps for an enemy and 30 for an ally.
                    if (isAlly == false)
                    {
                        actionBase.SetFPS(30f * signalStruct.frame);
                    }
                    else
                    {
                        actionBase.SetFPS(30f * (signalStruct.frame * 2));
                    }
                }
                break;

            case "CameraEffect_Quake":
                {
                    // Only the first frame of the signal counts. This `return` leaves `OnSignal`
                    // when either fighter has 0 HP or this actor has 30 stamina or less.
                    if (!firstEnterSignal)
                        break;
                    if (GCamera.main == null || GCamera.main.IsActive() == false)
                        break;

                    if (stateBase.hp == 0 || targetActor.stateBase.hp == 0 || stateBase.stamina <= 30f)
                        return;

                    // `showFreeze` is raised by `OnDamage` on combo-depth-3 hits; signal times go
                    // into the coroutine as an object array in the order `QuakeCamera` unpacks.
                    if (showFreeze)
                    {
                        object[] param = new object[3] { signal, signalEndTime, signalStartTime };
                        StartCoroutine("QuakeCamera", param);
                    }
                }
                break;

            case "CameraEffect_MotionBlur":
                {
                    if (!firstEnterSignal)
                        break;

                    CameraEffect_MotionBlurSignal signalStruct = signal.GetSignalStructure<CameraEffect_MotionBlurSignal>();

                    GCamera camera = GCamera.main;
                    if (camera == null)
                    {
                        break;
                    }

                    // Blur lasts as long as the signal, stretched by any slow-motion frames it
                    // overlaps.
                    float seconds = CalculateApplySlowSignalAnotherSignalLength(GetCurrentAction(), signal.signalName);
                    camera.activeCamera.AddEffect(new CEMotionBlur(seconds, signalStruct.amount, signalStruct.extraBlur));
                }
                break;
            case "Magnetism":
                {
                    MagnetismSignal signalStruct = signal.GetSignalStructure<MagnetismSignal>();

                    Vector3 dir = targetActor.trans.position - trans.position;
                    float dist = Mathf.Sqrt(dir.sqrMagnitude);
                    dir.Normalize();
                    // Moves forward by speed × delta time each frame while the target is farther
                    // than the signal distance.
                    if (dist > signalStruct.distance)
                    {
                        movementBase.movement += Vector3.forward * (UnityEngine.Time.deltaTime * signalStruct.speed);
                    }
                }
                break;

            case "PressLevelDown":
                {
                    // Stays at -1 for as long as the action is inside PressLevelDown, because
                    // `UpdatePress` skips its reset there.
                    pressLevel = -1;
                }
                break;

            case "SkillHit":
                {
                    // Only the controlling side sends and applies skill hits; remote copies get
                    // them through `OnCmdSkillActive`.
                    if (isLocalActor == false)
                    {
                        return;
                    }

                    SkillHitSignal skillHitSignal = signal.GetSignalStructure<SkillHitSignal>();
                    SendSkillActive(skillHitSignal);
                    SkillHit(skillHitSignal);
                }
                break;
            case "Freeze":
                {
                    FreezeSignal freeze = signal.GetSignalStructure<FreezeSignal>();
                    float time = freeze.time;
                    // Drops the global rate to 5 fps for the signal's time; `UpdateSlowmotion`
                    // restores 60 fps when it ends.
                    SetSlowmotion(5f, time); // 히트시 슬로우효과
                    break;
                }
            case "OpenUI":
                GameFrame.Instance.pmFsm.SendEvent("FinishCutscene");
                break;
        }
    }

    /// <summary>
    /// Resets the opponent's AI, plays the skill's hit reaction on it (GuardFail forces a groggy
    /// hit) and then applies the skill through `SkillEffect`.
    /// </summary>
    private void SkillHit(SkillHitSignal skillHitSignal)
    {
        if (targetActor.aiBase != null)
        {
            targetActor.aiBase.Reset();
        }

        string targetAction = string.Empty;

        if (skillHitSignal.hitAction != string.Empty)
        {
            targetAction = skillHitSignal.hitAction;
            if (skillBase.useSkill == MASkillBase.ActiveSkill.GuardFail)
            {
                targetAction = "Igh_Attack_Hit_Groggy";
            }

            targetActor.SetActionQueue(targetAction);
        }

        SkillEffect((int)skillBase.useSkill, skillBase.skillDamage);
    }

    /// <summary>
    /// Called with no arguments on each phase change, where only Zantino continues. `OnDamage`
    /// calls it with (reaction name, damage); `data[1]` must be a boxed float or the casts throw.
    /// </summary>
    public void CheckPassiveSkill(params object[] data)
    {
        if (data.Length < 1)
        {
            if (skillBase.passiveSkill != MASkillBase.PassiveSkill.Zantino)
            {
                return;
            }
        }
        
        switch (skillBase.passiveSkill)
        {
            case MASkillBase.PassiveSkill.Dovermann:
            case MASkillBase.PassiveSkill.Giant:
                {
                    // `data[0]` is the defender's reaction, so Dovermann and Giant trigger only on
                    // a real hit against a living target.
                    string curAction = (string)data[0];
                    if (curAction.Contains("Hit_") == true && targetActor.stateBase.hp > 0f)
                    {
                        float pAttackDamage = (float)data[1];
                        OnPassiveSkillEvent((int)skillBase.passiveSkill, pAttackDamage, false);
                        SendPassiveSkill((int)skillBase.passiveSkill, pAttackDamage);
                    }
                }
                break;

            case MASkillBase.PassiveSkill.Zantino:
                {
                    // Zantino passes 10% of absolute attack and defence to the stat setters and
                    // heals 3% of max HP, repeated on every Attack and Defence phase entry.
                    float value = 0.1f;
                    stateBase.SetAttackValue(stateBase.attackAbs * value);
                    stateBase.SetDefenceValue(stateBase.defenceAbs * value);
                    stateBase.SetHpUp(stateBase.maxHp * 0.03f);   // 최초 한번만 체력 회복해준다. (온라인 대전시 패시브 스킬 발동 조건을 못잡아내서 이렇게 처리함.)
                }
                break;

            case MASkillBase.PassiveSkill.FiWi:
                break;
            case MASkillBase.PassiveSkill.Drachrome:
                break;
            case MASkillBase.PassiveSkill.Igrh:
                // Triggers at or below 30% HP, so with 1000 max HP at 300 or less.
                if (stateBase.hp <= stateBase.maxHp * 0.3f)
                {
                    OnPassiveSkillEvent((int)skillBase.passiveSkill, 0, false);
                    SendPassiveSkill((int)skillBase.passiveSkill, 0);
                }
                break;

            case MASkillBase.PassiveSkill.Questian:
                // Triggers only on a combo-depth-3 action; a current action absent from
                // `dicMartialArtInfo` throws here.
                if (dicMartialArtInfo[GetCurrentAction()].tableItem.comboDepth == 3)
                {
                    float pAttackDamage = (float)data[1];
                    OnPassiveSkillEvent((int)skillBase.passiveSkill, pAttackDamage, false);
                    SendPassiveSkill((int)skillBase.passiveSkill, pAttackDamage);
                }
                break;
        }
    }

    public void OnPassiveSkillEvent(params object[] data)
    {
        // `data[0]` is the passive index, `data[1]` a float damage and `data[2]` a bool; callers
        // here and in `OnPassiveSkill` pass them in that order.
        int index = (int)data[0];
        MASkillBase.PassiveSkill skill = (MASkillBase.PassiveSkill)index;
        switch (skill)
        {
            case MASkillBase.PassiveSkill.Dovermann:
                {
                    // Restarting replaces any running bleed on the opponent instead of stacking a
                    // second one.
                    targetActor.StopCoroutine("OnPassiveDovermann");
                    targetActor.StartCoroutine("OnPassiveDovermann", (float)data[1]);
                }
                break;
            case MASkillBase.PassiveSkill.FiWi:
                break;
            case MASkillBase.PassiveSkill.Drachrome:
                bool far = (bool)data[2];
                if (far)
                {

                }
                break;

            case MASkillBase.PassiveSkill.Igrh:
                StartCoroutine("OnPassiveIgrh");
                break;

            case MASkillBase.PassiveSkill.Questian:
                {
                    float damage = (float)data[1] * 0.3f;
                    Singleton<UIMng>.Instance.CreateUI<DamageCountUI>().OpenUI(gameObject, (int)damage, null, true, DamageCountUI.CountColor.Skill);
                }
                break;

            case MASkillBase.PassiveSkill.Giant:
                {
                    // Giant drains the opponent's stamina by half the damage but never below 20,
                    // so 50 stamina and 60 damage end at 20.
                    float damage = (float)data[1] * 0.5f;
                    targetActor.stateBase.stamina = Mathf.Max(20f, targetActor.stateBase.stamina - damage);
                    Singleton<UIMng>.Instance.CreateUI<DamageCountUI>().OpenUI(gameObject, (int)damage, null, true, DamageCountUI.CountColor.Skill);
                }
                break;
        }
    }

    // 도버만 패시브
    public IEnumerator OnPassiveDovermann(float attackDamage)
    {
        // Bleeds 20% of the hit each second for up to five ticks. Damage 150 gives 30 per tick, at
        // most 150 in total.
        int count = 0;
        int damage = (int)(attackDamage * 0.2f);
        while (true)
        {
            if (count >= 5)
                yield break;

            stateBase.SetHpDown(damage, true);
            // An Igrh holder bleeding into the 30% band starts its regeneration, since no
            // `OnDamage` call reports these ticks.
            if(skillBase.passiveSkill == MASkillBase.PassiveSkill.Igrh)
            {
                if(stateBase.hp <= (stateBase.maxHp * 0.3f))
                {
                    OnPassiveSkillEvent((int)skillBase.passiveSkill, 0, false);
                }
            }

            // The bleed never kills: it leaves 1 HP and stops.
            if (stateBase.hp <= 0f)
            {
                stateBase.hp = 1f;
                yield break;
            }

            Singleton<UIMng>.Instance.CreateUI<DamageCountUI>().OpenUI(gameObject, damage, null, true, DamageCountUI.CountColor.Blood);
            count++;

            yield return new WaitForSeconds(1f);
        }
    }

    // 이그르 패시브
    public IEnumerator OnPassiveIgrh()
    {
        // Runs once per defence phase: heals 2% of max HP every 0.5 s for up to ten ticks (1000
        // max HP gives 20 per tick). It stops early once poison is active.
        if (showIgrhPassive)
        {
            yield break;
        }
        showIgrhPassive = true;

        int count = 0;
        float recorvery = stateBase.maxHp * 0.02f;
        while(true)
        {
            if (count >= 10 || conditionPosion)
                yield break;

            stateBase.SetHpUp(recorvery, false);
            Singleton<UIMng>.Instance.CreateUI<DamageCountUI>().OpenUI(gameObject, (int)recorvery, null, true, DamageCountUI.CountColor.Recorvery, true);
            count++;
            yield return new WaitForSeconds(0.5f);
        }
    }

    // 카메라 흔들기
    public IEnumerator QuakeCamera(object[] param)
     {
        // Waits `hitFreezeTime` / 60 seconds, then clears the flag so the next quake needs another
        // depth-3 hit.
        if (showFreeze)
            yield return new WaitForSeconds(hitFreezeTime / 60f);

        showFreeze = false;

        ActionSignal signal = (ActionSignal)param[0];
        float signalEndTime = (float)param[1];
        float signalStartTime = (float)param[2];

        CameraEffect_QuakeSignal signalStruct = signal.GetSignalStructure<CameraEffect_QuakeSignal>();

        // Quake duration is the signal's end minus start time, with peak ratios and magnitude from
        // the signal data.
        GCamera.main.activeCamera.AddEffect(new CEQuake(signalEndTime - signalStartTime, signalStruct.peakBeginRatio, signalStruct.peakEndRatio, signalStruct.magnitude));

        yield break;
    }

    /// <summary>
    /// 공격력 돌 인플루언스
    /// </summary>
    /// <param name="actionName"></param>
    /// <param name="combo"></param>
    /// <returns></returns>
    public float CheckStoneAttackPower(string actionName, int combo)
    {
        // Sums the bonuses that match the attack. `_L` is the last character of the action name,
        // or for "Far" actions the character five from the end. With a name like "Attack_L_Far"
        // that is "L", so the left bonus applies.
        float temp = 0f;

        string _L = (actionName.Contains("Far") == false) ? actionName.Substring(actionName.Length - 1) : actionName.Substring(actionName.Length - 5, 1);

        // 원 히트 공격력 증가
        if (stoneOneAttackPowerUp > 0f && combo == 1 && _L != "M")
        {
            temp += stoneOneAttackPowerUp;
        }

        // 쓰리 히트 공격력 증가
        if (stoneThreeAttackPowerUp > 0f && combo == 3)
        {
            temp += stoneThreeAttackPowerUp;
        }

        // 좌 콤보 공격력 증가
        if (stoneLeftAttackPowerUp > 0f && _L == "L")
        {
            temp += stoneLeftAttackPowerUp;
        }

        // 중 콤보 공격력 증가
        if (stoneCenterAttackPowerUp > 0f && _L == "M")
        {
            temp += stoneCenterAttackPowerUp;
        }

        // 우 콤보 공격력 증가
        if (stoneRightAttackPowerUp > 0f && _L == "R")
        {
            temp += stoneRightAttackPowerUp;
        }

        return temp;
    }

    /// <summary>
    /// 캐릭터 위에 돌 관련 능력치 표시
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="isGold"></param>
    private void ShowStoneEffect(string msg, bool isGold = false)
    {
        // Appends a line to the text shown over the actor; gold messages are wrapped in a
        // rich-text color tag.
        if (isGold == false)
        {
            effectMessage = effectMessage + "\n" + msg;
        }
        else
        {
            effectMessage = effectMessage + "\n<color=#FEA700ff>" + msg + "</color>";
        }
    }

    /// <summary>
    /// 방어 성공에따른 개별 스톤 능력치 체크
    /// </summary>
    private void CheckStoneBlockSuccess()
    {
        // 방어 에너지 회복
        if (stoneDefenceStaminaRecover > 0f)
        {
            // Block-success stones, applied by `OnDamage` when this actor guards and survives. HP
            // recovery is skipped while poisoned, and `showStoneEffect` is raised to show the
            // message.
            stateBase.stamina += stoneDefenceStaminaRecover;
            ShowStoneEffect(string.Format(Singleton<StringMng>.Instance.GetString(800061), stoneDefenceStaminaRecover), false);
        }

        // 방어 체력 회복
        if (stoneDefenceHpRecover > 0f && conditionPosion == false)
        {
            stateBase.SetHpUp(stoneDefenceHpRecover, true);
            ShowStoneEffect(string.Format(Singleton<StringMng>.Instance.GetString(800062), stoneDefenceHpRecover), false);
            if (isAlly)
            {
                Singleton<UIMng>.Instance.CreateUI<DamageCountUI>().OpenUI(gameObject, (int)stoneDefenceHpRecover, null, true, DamageCountUI.CountColor.Recorvery);
            }
        }

        // 방어 행공 성공 방어력 증가
        if (stoneDefenceSuccessDefenceUp > 0f)
        {
            stateBase.SetDefenceValue(stoneDefenceSuccessDefenceUp);
            ShowStoneEffect(string.Format(Singleton<StringMng>.Instance.GetString(800063), stoneDefenceSuccessDefenceUp), false);
        }
        showStoneEffect = true;
    }
    /// <summary>
    /// 공격 성공에 따른 개별 스톤 능력처리
    /// </summary>
    private void CheckStoneHitSuccess()
    {
        // 공격 체력 회복
        if (stoneHitAttackHpRecover > 0f && conditionPosion == false)
        {
            // Hit-success stones are applied on the attacker by the defender's `OnDamage`, with HP
            // recovery skipped while poisoned.
            stateBase.SetHpUp(stoneHitAttackHpRecover);
            ShowStoneEffect(string.Format(Singleton<StringMng>.Instance.GetString(800062), stoneHitAttackHpRecover), false);
            Singleton<UIMng>.Instance.CreateUI<DamageCountUI>().OpenUI(gameObject, (int)stoneHitAttackHpRecover, null, true, DamageCountUI.CountColor.Recorvery);
        }

        // 공격 성공 공격력 증가
        if(stoneAttackSuccessAttackUp > 0f)
        {
            stateBase.SetAttackValue(stoneAttackSuccessAttackUp);
            ShowStoneEffect(string.Format(Singleton<StringMng>.Instance.GetString(800064), stoneAttackSuccessAttackUp), false);
        }

        // 사냥시 골드 획득
        if (stoneHuntingGold > 0)
        {
            // Attack is truncated before the integer percentage, so attack 250.7 with stone 12
            // gives 250 × 12 / 100 = 30 gold.
            int getGold = (int)stateBase.attack * stoneHuntingGold / 100;
            Singleton<TFMng>.Instance.GetTF< UserInfoTF >().huntingGold += getGold;
            Singleton<UIMng>.Instance.CreateUI<DamageCountUI>().OpenUI(gameObject, getGold, null, true, DamageCountUI.CountColor.Gold);
            ShowStoneEffect(string.Format(Singleton<StringMng>.Instance.GetString(800068), getGold), true);
        }
        showStoneEffect = true;
    }

    /// <summary>
    /// 스킬 액티브 컷씬 발동을 위한 체크
    /// </summary>
    /// <param name="targetActionName"></param>
    /// <param name="damage"></param>
    /// <param name="timing"></param>
    public void CheckSkillActive(string targetActionName, float damage, float timing)
    {
        // An active attack skill fires through `CmdUseSkill` only when the opponent was hit and
        // still lives; otherwise it is cancelled.
        foreach (int tmp in GameFrame.Instance.listAttackSkill)
        {
            MASkillBase.ActiveSkill attackSkill = (MASkillBase.ActiveSkill)tmp;
            if (skillBase.useSkill == attackSkill)
            {
                if (targetActionName.Contains("Hit_") && targetActor.stateBase.hp > 0)
                {
                    CmdUseSkill();
                }
                else
                {
                    ActiveSkill(MASkillBase.ActiveSkill.None);
                }
            }
        }

        // For the opponent's defence skill, a successful block by a living opponent fires it only
        // for DamageReflect, DefenceRecovery and PowerReflect; every other case cancels the
        // opponent's skill.
        foreach (int tmp in GameFrame.Instance.listDefenceSkill)
        {
            MASkillBase.ActiveSkill defenceSkill = (MASkillBase.ActiveSkill)tmp;
            if (targetActor.skillBase.useSkill == defenceSkill)
            {
                if (targetActionName.Contains("Block_") && targetActor.stateBase.hp > 0)
                {
                    if (defenceSkill == MASkillBase.ActiveSkill.DamageReflect || defenceSkill == MASkillBase.ActiveSkill.DefenceRecovery ||
                        defenceSkill == MASkillBase.ActiveSkill.PowerReflect)
                    {
                        CmdUseSkill();
                    }
                    else
                    {
                        targetActor.ActiveSkill(MASkillBase.ActiveSkill.None);
                    }
                }
                else
                {
                    targetActor.ActiveSkill(MASkillBase.ActiveSkill.None);
                }
            }
        }
    }
    /// <summary>
    /// Called on the actor taking the hit; `targetActor` is the attacker. A -1 in `damage`,
    /// `recoveryStamina` or `guardTimingRatio` means "compute here". With `calculateOnly` it only
    /// fills the ref outputs, which is how `PreCalculateDamage` previews a hit.
    /// </summary>
    public void OnDamage(string attackActionName, ref string localActionName, string targetActionName, ref float damage, ref float recoveryStamina, ref float guardTimingRatio, bool calculateOnly)
    {
        if (recoveryStamina == -1f)
        {
            recoveryStamina = 0f;
        }

        if (guardTimingRatio == -1f)
        {
            guardTimingRatio = 1f;
        }

        // The reaction decides the case: any name containing "Hit_" is a clean hit, anything else
        // is graded as a guard.
        bool isHit = localActionName.Contains("Hit_");
        // Same side letter as in `CheckStoneAttackPower`; it picks the skill gauge side and
        // tutorial mission data below.
        string _L = (attackActionName.Contains("Far") == false) ? attackActionName.Substring(attackActionName.Length - 1) : attackActionName.Substring(attackActionName.Length - 5, 1);

        if (damage == -1)
        {
            float guardRatio = 1;

            // Attack power = (attack + stone bonus) × combo ratio × table damage. Attack 100,
            // bonus 10, ratio 1.2 and table 1.5 give 198.
            float power = (targetActor.stateBase.attack + targetActor.CheckStoneAttackPower(attackActionName, targetActor.dicMartialArtInfo[attackActionName].tableItem.comboDepth))
                        * targetActor.attackComboDamageRatio * targetActor.dicMartialArtInfo[attackActionName].tableItem.damage;

            // Defence removes a share of power against 110% of the max defence: max 100 and
            // defence 55 give 55 / 110 = 0.5, so 198 becomes 99.
            float muchLow = power - ((stateBase.defence / (GameFrame.Instance.maxDefenceValue + (GameFrame.Instance.maxDefenceValue * 0.1f)))  * power);

            float staminaRecoveryRatio = 0f;

            if (isHit == false)                
            {
                float timingRatio = 1f;
                // Timing error is 0 when the guard came exactly at `guardPerfectTime` and grows
                // toward 1 either side. With hit 1.0 s and perfect 0.4 s, a try at 0.7 gives 0.5
                // and a try at 0.2 gives 1 - 0.5 = 0.5; the touch ratio shrinks both.
                if (guardTryTime >= guardPerfectTime)
                {
                    timingRatio = inputTouchValueRatio / (targetActor.attackHitTime - guardPerfectTime) * (guardTryTime - guardPerfectTime);
                }
                else
                {
                    timingRatio = inputTouchValueRatio - 1f / guardPerfectTime * guardTryTime;
                }
                // The attacker's guard curve turns accuracy (1 - error) into a damage factor. With
                // the default curve an error of 0.5 leaves 50% damage and a perfect guard leaves
                // none.
                guardRatio = targetActor.dicMartialArtInfo[attackActionName].guardDamageRatio.Evaluate(1f - timingRatio);
                staminaRecoveryRatio = targetActor.dicMartialArtInfo[attackActionName].tableItem.blockStaminaRecoveryRatio * (1f - timingRatio);
                // The error is passed back so the timing grade (from 1 - error) and the skill
                // events can use it; rage cuts it to 30%, which moves the grade toward perfect.
                guardTimingRatio = timingRatio;    // 미스해서 강제로 셋팅 처리(상대 방어 타이밍 퍼펙트 처리됨)

                if(modeRage)
                {
                    guardTimingRatio = guardTimingRatio * 0.3f;
                }
            }

            // A hit keeps `guardRatio` 1 and no stamina recovery. The result is rounded to a whole
            // number.
            damage = Mathf.RoundToInt(muchLow * guardRatio);
            recoveryStamina = stateBase.recoveryStaminaGuard * staminaRecoveryRatio;
        }

        // Preview stops here with only the ref values set, so no HP, UI or animation changes.
        if (calculateOnly == true)
        {
            return;
        }

        if (damage < 0)
        {
            damage = 0f;
        }

        // The grade comes from the accuracy 1 - `guardTimingRatio`; a Perfect grade zeroes the
        // damage below.
        timing = Singleton<UIMng>.Instance.FindUI<TimingResultUI>().CalculateDefenceTimingResult(1.0f - guardTimingRatio);

        // 데미지 무효 발생시 처리
        if (isHit== false && skillBase.useSkill == MASkillBase.ActiveSkill.DamageReflect && timing == TimingResultUI.ResultType.Perfect)
        {
            return;
        }

        if (isHit == false && skillBase.useSkill == MASkillBase.ActiveSkill.DefenceRecovery)
        {
            return;
        }

        if (isHit == false && skillBase.useSkill == MASkillBase.ActiveSkill.PowerReflect)
        {
            return;
        }

        // 스톤 데미지 무효 발생시 처리
        if(isHit && targetActor.skillBase.useSkill != MASkillBase.ActiveSkill.None)
        {
            return;
        }

        if (timing == TimingResultUI.ResultType.Perfect)
        {
            damage = 0f;
        }

        stateBase.SetHpDown(damage);
        stateBase.stamina = stateBase.stamina + recoveryStamina;

        MAState targetState = targetActor.stateBase;

        // Enemies show the number with a Miss or timing message and the enemy combo HUD; allies
        // show a plain number and their own combo HUD. Both raise `showFreeze` for a depth-3 hit.
        if (isAlly == false)
        {
            if (isHit)
            {
                Singleton<UIMng>.Instance.CreateUI<DamageCountUI>().OpenUI(gameObject, (int)damage,
                    Singleton<UIMng>.Instance.FindUI<TimingResultUI>().GetTimingMessage(TimingResultUI.ResultType.Miss, TimingResultUI.TimingType.Defence), false);

                Singleton<UIMng>.Instance.FindUI<BattleMainHudUI>().ShowQuakeHp(isAlly);
            }
            else
            {
                if (localActionName != string.Empty)
                {
                    Singleton<UIMng>.Instance.CreateUI<DamageCountUI>().OpenUI(gameObject, (int)damage, Singleton<UIMng>.Instance.FindUI<TimingResultUI>().GetTimingMessage(timing, TimingResultUI.TimingType.Defence));
                }
                else
                {
                    Singleton<UIMng>.Instance.CreateUI<DamageCountUI>().OpenUI(gameObject, (int)damage);
                }
            }

            Singleton<UIMng>.Instance.FindUI<BattleMainHudUI>().ShowComboUI(targetActor.dicMartialArtInfo[attackActionName].tableItem.comboDepth - 1, attackActionName, false);

            if(targetActor.dicMartialArtInfo[attackActionName].tableItem.comboDepth == 3 && localActionName.Contains("Hit_"))
            {
                showFreeze = true;
            }
        }
        else
        {
            Singleton<UIMng>.Instance.CreateUI<DamageCountUI>().OpenUI(gameObject, (int)damage, null, false);

            Singleton<UIMng>.Instance.FindUI<BattleMainHudUI>().ShowComboUI(targetActor.dicMartialArtInfo[attackActionName].tableItem.comboDepth - 1, attackActionName, true);
            if (isHit)
            {
                Singleton<UIMng>.Instance.FindUI<BattleMainHudUI>().ShowQuakeHp(isAlly);
            }

            if (targetActor.dicMartialArtInfo[attackActionName].tableItem.comboDepth == 3 && localActionName.Contains("Hit_"))
            {
                showFreeze = true;
            }
        }

        // On death, poison and bleed stop, HP is pinned at 0 and the reaction becomes "Die", which
        // the Hit signal's caller also sees through `ref`.
        if (stateBase.hp <= 0)
        {
            conditionPosion = false;
            StopCoroutine("PosionDamage");
            StopCoroutine("OnPassiveDovermann");

            stateBase.hp = 0;
            localActionName = "Die";
        }
        else
        {
            // An attacker left under 20 stamina triggers the change-turn camera.
            if (targetState.stamina < 20f)
            {
                GBattleCamera battleCamera = GCamera.main.SetActive<GBattleCamera>(GCamera.ActiveCameraEffect.None, 1.0f);
                battleCamera.ShowChangeTurnAction(isAlly);
            }
        }

        // `SetActionQueue` ignores a name that is already playing, so repeated hits don't restart
        // the same reaction.
        if (localActionName != string.Empty)
            SetActionQueue(localActionName);

        if (targetActionName != string.Empty)
            targetActor.SetActionQueue(targetActionName);

        // Gauge, stone, passive and tutorial handling below only run for a living actor.
        if (stateBase.hp <= 0)
            return;

        if (isLocalActor)
        {
            MASkillBase.TriggerEvent ev = MASkillBase.TriggerEvent.None;
            if (isHit)
            {
                ev = MASkillBase.TriggerEvent.OnHit;
            }
            else if (isHit == false)
            {
                ev = MASkillBase.TriggerEvent.OnGuard;
            }

            skillBase.OnTriggerEvent(ev, damage, guardTimingRatio);
        }

        float damageLowLimit = targetActor.stateBase.attack *targetActor.attackComboDamageRatio * targetActor.dicMartialArtInfo[attackActionName].tableItem.damage - stateBase.defence;
        float damageRatio = damage / damageLowLimit;
        float slowFps = Mathf.Lerp(targetActor.dicMartialArtInfo[attackActionName].tableItem.hitSlowMin, targetActor.dicMartialArtInfo[attackActionName].tableItem.hitSlowMax, damageRatio);

        // In the tutorial, HP and the attacker's stamina are refilled once they fall under 70%.
        // The mission check gets side, combo index and hit flag, except in the defence step. Then
        // the method returns before gauges, stones and passives.
        if(GameFrame.Instance.tutorialClear == false)
        {
            TutorialGuide.Stap stap = Singleton<UIMng>.Instance.FindUI<TutorialGuide>().tutorialStap;
            
            if (stateBase.hp < stateBase.maxHp * 0.7f)
                stateBase.SetHpUp(stateBase.maxHp);

            if (targetActor.stateBase.stamina < targetActor.stateBase.maxStamina * 0.7f)
                targetActor.stateBase.stamina = targetActor.stateBase.maxStamina;

            object[] param = new object[3] { _L, (targetActor.dicMartialArtInfo[attackActionName].tableItem.comboDepth - 1), isHit }; 
            if(stap != TutorialGuide.Stap.stap6_1)
                Singleton<UIMng>.Instance.FindUI<TutorialGuide>().CheckMission(param);
            return;
        }

        if(isAlly == false)
        {            
            // When this actor is the enemy, the player attacked: no gauge while a skill is active,
            // none for centre attacks, otherwise the side's gauge gains the attacker's hit or miss
            // amount.
            if (targetActor.skillBase.useSkill == MASkillBase.ActiveSkill.None)
            {
                // 스킬 충전게이지 연출 처리 (적 공격 성공과 방어 성공)
                bool left = false;
                if (_L.Contains("L"))
                {
                    left = true;
                }

                if (_L.Contains("M") == false)
                {
                    if (isHit)
                    {
                        Singleton<UIMng>.Instance.FindUI<SkillMainHudUI>().
                            SetGauge(left, targetActor.stateBase.skillGaugeAttackHit, targetActor.stateBase.activeSkillGaugeAbs);
                    }
                    else if (isHit == false)
                    {
                        Singleton<UIMng>.Instance.FindUI<SkillMainHudUI>().
                            SetGauge(left, targetActor.stateBase.skillGaugeAttackFail, targetActor.stateBase.activeSkillGaugeAbs);
                    }
                }
            }
        }
        else
        {
            // 스킬 충전게이지 연출 처리 (내 공격 성공과 방어 성공)
            bool left = false;
            // When this actor is the ally, it defended: the side comes from the block reaction,
            // centre blocks give nothing, and a guard adds `skillGaugeBlockSuccess` while a hit
            // adds `skillGaugeBlockFail`.
            if (localActionName.Contains("Block_L"))
            {
                left = true;
            }

            if (localActionName.Contains("Block_M") == false)
            {
                if (isHit == false)
                {
                    Singleton<UIMng>.Instance.FindUI<SkillMainHudUI>().
                        SetGauge(left, stateBase.skillGaugeBlockSuccess, stateBase.activeSkillGaugeAbs);
                }
                else
                {
                    Singleton<UIMng>.Instance.FindUI<SkillMainHudUI>().
                        SetGauge(left, stateBase.skillGaugeBlockFail, stateBase.activeSkillGaugeAbs);
                }
            }
        }

        if(isHit)
        {
            // 돌 능력 -(공격 성공시 처리)
            targetActor.CheckStoneHitSuccess();
        }
        else if(isHit == false && stateBase.hp > 0)
        {
            // 돌 능력 - (방어 성공시 처리)
            CheckStoneBlockSuccess();
        }

        // 패시브 스킬 처리 (대전에서는 자기 캐릭터의 화면에서만 정하고 상대 화면에는 OnPassiveSkill 로 보낸다)
        if(targetActor.skillBase.passiveSkill != MASkillBase.PassiveSkill.Zantino && targetActor.isLocalActor)
        {
            targetActor.CheckPassiveSkill(localActionName, damage);
        }

        // 본인 패시브 스킬 처리 (이그르)
        if(skillBase.passiveSkill == MASkillBase.PassiveSkill.Igrh && isLocalActor)
        {
            CheckPassiveSkill(localActionName, damage);
        }
    }

    public IEnumerator GuardFail()
    {
        bool change = false;

        while (true)
        {
            // If no Hit reaction is playing yet it waits one frame; from then on it waits while
            // the action contains "Hit" and, once it doesn't, marks guard failure and queues the
            // groggy idle.
            if(actionBase.GetCurrentAction().Contains("Hit") == false && change == false)
            {
                yield return new WaitForSeconds(Time.deltaTime);
            }
            
            if (actionBase.GetCurrentAction().Contains("Hit"))
            {
                change = true;
                yield return new WaitForSeconds(Time.deltaTime);
            }
            else
            {
                conditionGuardFail = true;
                SetActionQueue("Groggy_Idle");
                yield break;
            }
        }
    }

    public IEnumerator PosionDamage(float value)
    {
        int count = 0;
        // Deals 30% of the skill value each second for up to ten ticks, never dropping HP under 1.
        // Value 100 gives 30 per tick; at 20 HP the tick is cut to 19 and the poison ends at 1 HP.
        int damage = (int)(value * 0.3f);
        // While set, healing from stones, skills and Igrh is blocked; every exit path clears it,
        // and `OnDamage` clears it before stopping this on death.
        conditionPosion = true;

        while (true)
        {
            if(count >= 10)
            {
                conditionPosion = false;
                yield break;
            }
            
            if (stateBase.hp - damage < 1f)
            {
                damage = (int)stateBase.hp - 1;
            }
            
            stateBase.SetHpDown(damage, true);

            Singleton<UIMng>.Instance.CreateUI<DamageCountUI>().OpenUI(gameObject, damage, null, true, DamageCountUI.CountColor.Posion);
            count++;

            if(stateBase.hp <= 1f)
            {
                conditionPosion = false;
                yield break;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    // 히트 프리즈
    protected virtual IEnumerator ShowFreeze(float time, bool changeColor)
    {
        // Tints the actor, nearly stops the global rate at 0.1 fps and waits `time` / 600 seconds
        // (60 gives 0.1 s) before restoring 60 fps and the original color.
        if (changeColor)
        {
            SetCharacterDamageColor(1f);
        }
        SundriesFunc.ChangeFps(0.1f);

        yield return new WaitForSeconds(0.0016666667f*time);

        SundriesFunc.ChangeFps(60f);
        if (changeColor)
        {
            SetCharacterDamageColor(0f);
        }
        yield break;
    }

    protected virtual void SetCharacterDamageColor(float value)
    {
        // Blends every material of renderer i from its saved `_Color` toward the freeze color; 1
        // gives the full tint and 0 restores the original.
        for (int i = 0; i < listRenderer.Count; i++)
        {
            Renderer renderer = listRenderer[i];

            Color color = Color.Lerp(listRendererOrigDamageColor[i], GetFreezeColor(), value);

            for (int j = 0; j < renderer.materials.Length; j++)
            {
                renderer.materials[ j ].SetColor("_Color", color);
            }
        }
    }
    public Color GetFreezeColor()
    {
        // Freeze color channels come from GameFrame as 0-255 values and are scaled to Unity's 0-1
        // range.
        return new Color(GameFrame.Instance.FreezeColorRed / 255f, GameFrame.Instance.FreezeColorGreen / 255f, GameFrame.Instance.FreezeColorBlue / 255f);
    }
    /// <summary>
    /// 슬로우모션 처리
    /// </summary>
    /// <param name="fps"></param>
    /// <param name="delta"></param>
    private void SetSlowmotion(float fps, float delta)
    {
        // Starts the timer first so `UpdateSlowmotion` can restore 60 fps when it ends.
        slowMotionDelta.Reset(delta);
        SundriesFunc.ChangeFps(fps);
    }
    public void ActiveSkill(MASkillBase.ActiveSkill skill)
    {
        // Setting `None` cancels any pending active skill for this actor.
        skillBase.useSkill = skill;
    }
    /// <summary>
    /// 사전 데미지 계산
    /// </summary>
    protected void PreCalculateDamage(int calcStep)
    {
        // 상대의 선행명령 처리시 캐시 리셋
        if (calcStep == 0)
        {
            // Step 0 comes from this attacker's `CmdAttack` and starts a fresh cache; step 1 comes
            // from the defender's `CmdDefence` and recomputes it with the real guard.
            preCalculateDamageInfo.Reset();
        }

        // 방어명령 사전처리 패킷이 늦게 도착한 경우 캐시를 사용하지 못하도록 한다.
        if (preCalculateDamageInfo.calculateStep == -1 && calcStep == 1)
        {
            // A cache already reset (for example after the hits fired) has step -1, so a late
            // defence packet cannot refill it.
            Debug.LogWarning("CmdDefence Late.");
            return;
        }

        ActionBase.ActionElement element = actionBase.GetElement(GetCurrentAction());
        if (element == null)
        {
            return;
        }

        List<ActionSignal> signals = element.GetSignals("Hit");
        if (signals == null || signals.Count == 0)
        {
            return;
        }

        // The earliest Hit signal by start frame decides the guard action and reaction names for
        // the whole attack.
        HitSignal hitSignal = signals[0].GetSignalStructure<HitSignal>();

        int firstFrame = signals[0].startFrame;
        foreach (ActionSignal s in signals)
        {
            if (s.startFrame < firstFrame)
            {
                firstFrame = s.startFrame;
                hitSignal = s.GetSignalStructure<HitSignal>();
            }
        }

        preCalculateDamageInfo.damageCount = signals.Count;

        string curAction = GetCurrentAction();
        string curTargetAction = targetActor.GetCurrentAction();
        string localActionNameCache = string.Empty;
        string targetActionNameCache = string.Empty;


        // It counts as a guard only if the defender is already in the guard action the signal
        // expects, so step 0 usually previews a clean hit.
        if (curTargetAction == hitSignal.guardAction)
        {
            if (hitSignal.blockAction != string.Empty)
            {
                localActionNameCache = hitSignal.blockAction;
            }
            if (hitSignal.blockTargetAction != string.Empty)
            {
                targetActionNameCache = hitSignal.blockTargetAction;
            }

            preCalculateDamageInfo.guardDamage = true;
        }
        else
        {
            if (hitSignal.localAction != string.Empty)
            {
                localActionNameCache = hitSignal.localAction;
            }

            if (hitSignal.hitAction != string.Empty)
            {
                targetActionNameCache = hitSignal.hitAction;
            }

            preCalculateDamageInfo.guardDamage = false;
        }

        // The -1 sentinels make the defender's `OnDamage` compute everything in preview mode,
        // without touching HP.
        float damageCache = -1f;
        float recoveryStamina = -1f;
        float guardTimingRatio = -1f;

        // 아래에 있는 OnDamage 에 preCalculateDamageInfo에 바로 저장할수 있는 방법이지만 의미상 다른 파라미터라서 다른 변수에 저장하였다.
        targetActor.OnDamage(curAction, ref targetActionNameCache, localActionNameCache, ref damageCache, ref recoveryStamina, ref guardTimingRatio, true);
        preCalculateDamageInfo.damage = damageCache;
        preCalculateDamageInfo.recoveryStamina = recoveryStamina;
        preCalculateDamageInfo.guardTimingRatio = guardTimingRatio;
        preCalculateDamageInfo.calculateStep = calcStep;
        // HP and stamina are snapshotted before the hit so they can be restored into the other
        // copy when predictions match.
        preCalculateDamageInfo.currentTargetHp = targetActor.stateBase.hp;
        preCalculateDamageInfo.currentStamina = stateBase.stamina;
        // Tagged with this actor's id so `OnPreDamageSync` on the other side updates the matching
        // actor.
        preCalculateDamageInfo.recvnId = nId;

        // Only a local, player-controlled defender sees the timing result at step 1; in the
        // tutorial's defence step the result goes to the guide and the method ends.
        if (targetActor.isLocalActor && targetActor.hasLocalComponent && preCalculateDamageInfo.calculateStep == 1)
        {
            if (GameFrame.Instance.tutorialClear == false)
            {
                TimingResultUI.ResultType type = TimingResultUI.ResultType.Bad;
                if (Singleton<UIMng>.Instance.FindUI<TutorialGuide>().tutorialStap == TutorialGuide.Stap.stap6_1)
                {
                    type = Singleton<UIMng>.Instance.FindUI<TimingResultUI>().OpenUI(TimingResultUI.TimingType.Defence, 1.0f - preCalculateDamageInfo.guardTimingRatio);
                    Singleton<UIMng>.Instance.FindUI<TutorialGuide>().SetResultType(type);
                    Singleton<UIMng>.Instance.FindUI<TutorialGuide>().CheckMission(null);
                    return;
                }
            }

            if (preCalculateDamageInfo.guardDamage)
            {
                Singleton<UIMng>.Instance.FindUI<TimingResultUI>().OpenUI(TimingResultUI.TimingType.Defence, 1.0f - preCalculateDamageInfo.guardTimingRatio);
            }
            else
            {
                Singleton<UIMng>.Instance.FindUI<TimingResultUI>().OpenUI(TimingResultUI.ResultType.Miss, TimingResultUI.TimingType.Defence);
            }
        }
    }

    private void ShowActiveShkillEffect()
    {
        // Spawns the effect at the actor's position and facing, then detaches it so it stays in
        // the world as the actor moves.
        GameObject tmpEffectPrefab = SundriesFunc.LoadResource<GameObject>("Effect/Ign_on_effect");
        GameObject tmpEffect = SundriesFunc.Instantiate(tmpEffectPrefab);
        tmpEffect.transform.SetParent(trans);
        tmpEffect.transform.localEulerAngles = Vector3.zero;
        tmpEffect.transform.localPosition = Vector3.zero;
        tmpEffect.transform.SetParent(null);
    }

    // 대전: 내 캐릭터의 타격을 상대 화면에도 같게 적용한다 (OnDamageEnter)
    protected virtual void SendDamageSync(string targetAction, string localAction, float damage)
    {
    }

    // 대전: 내 캐릭터의 패시브와 스킬 타격을 상대 화면에도 (OnPassiveSkill, OnCmdSkillActive)
    protected virtual void SendPassiveSkill(int skill, float damage)
    {
    }

    /// <summary>
    /// Does nothing in this class; the SkillHit signal calls it before applying the skill locally.
    /// </summary>
    protected virtual void SendSkillActive(SkillHitSignal skillHitSignal)
    {
    }

    public virtual void CmdAction(string actionName)
    {
        // Queues the named action, which `SetActionQueue` skips if it is already playing.
        SetActionQueue(actionName);
    }

    /// <summary>
    /// Order matters: hit timing is computed before the preview because the defender's `OnDamage`
    /// reads this actor's `attackHitTime`, and the defender's slow-motion speed is derived from the
    /// countdown last.
    /// </summary>
    public virtual void CmdAttack(string actionName, float damageRatio)
    {
        SetActionQueue(actionName);

        if (skillBase.useSkill != MASkillBase.ActiveSkill.None)
        {
            ShowActiveShkillEffect();
        }

        missPerfectTiming = false;

        // Stamina cost doubles only when both fighters are in rage; the action must be a martial
        // art or the lookup throws.
        stateBase.stamina = stateBase.stamina - (!modeRage || !targetActor.modeRage ? dicMartialArtInfo[actionName].tableItem.costStamina : dicMartialArtInfo[actionName].tableItem.costStamina*2);
        attackComboDamageRatio = damageRatio;

        if (isLocalActor)
        {
            CalculateAttackHitTiming();         // 패킷 수신됨으로 인한 변경 (피격 타이밍은 소리간 연동되서 시간 동기화)
            skillBase.OnTriggerEvent(MASkillBase.TriggerEvent.OnAttackTry);
            PreCalculateDamage(0);
        }
        targetActor.CalculateDefenceTiming();       // 패킷 수신됨으로 인한 변경(방어 타이밍은 로컬에서도 계산해 주어야 타이밍 이펙트 연출 동기화 확보된다.)
    }

    /// <summary>
    /// Guard slow-motion speeds are reset to 1 before being recomputed; a remote defender only
    /// adjusts speed. If the attacker is local, its cached damage is recomputed as step 1.
    /// </summary>
    public virtual void CmdDefence(string actionName)
    {
        SetActionQueue(actionName);

        if (skillBase.useSkill != MASkillBase.ActiveSkill.None)
        {
            ShowActiveShkillEffect();
        }

        ResetGuardSlowFrame(actionName);
        CalculateDefenceTiming(!isLocalActor);

        if (isLocalActor)
        {
            skillBase.OnTriggerEvent(MASkillBase.TriggerEvent.OnDefenceTry);
        }

        if (targetActor.isLocalActor)
        {
            targetActor.PreCalculateDamage(1);
        }
    }

    public virtual void CmdUseSkill()
    {
        // Starts this actor's current active skill through its skill component.
        skillBase.BeginSkill();
    }

    /// <summary>
    /// Applies the active skill. ComboHit does 2× attack, PowerAttack 4× and PowerReflect 10×
    /// defence, all to the opponent; the recovery skills heal this actor. The skill is cleared at
    /// the end.
    /// </summary>
    public void SkillEffect(int skill, float value)
    {
        if (GameFrame.Instance.tutorialClear == false)
        {
            object[] param = new object[1] { "skillTutorial" };
            Singleton<UIMng>.Instance.FindUI<TutorialGuide>().CheckMission(param);
        }

        switch ((MASkillBase.ActiveSkill)skill)
        {
            case MASkillBase.ActiveSkill.ComboHit:
                targetActor.stateBase.SetHpDown(stateBase.attack * 2);
                if (targetActor.stateBase.hp <= 0)
                {
                    targetActor.SetActionQueue("Die");
                }
                break;
            case MASkillBase.ActiveSkill.DamageRecorvery:
                if (conditionPosion == false)
                {
                    stateBase.SetHpUp(value);
                }
                // Recovery skills also damage the opponent by the same value through
                // `CheckTargetHp`.
                CheckTargetHp(value);
                
                break;
            case MASkillBase.ActiveSkill.StaminaRecorvery:
                stateBase.stamina = Mathf.Min(stateBase.stamina + skillBase.skillDamage, stateBase.maxStamina);
                CheckTargetHp(value);
                break;
            case MASkillBase.ActiveSkill.DefenceRecovery:
                stateBase.SetHpUp(targetActor.stateBase.attack);
                Singleton<UIMng>.Instance.CreateUI<DamageCountUI>().OpenUI(gameObject, (int)targetActor.stateBase.attack, null, true, DamageCountUI.CountColor.Recorvery);
                break;
            case MASkillBase.ActiveSkill.DamageReflect:
                // The opponent plays Hit_M and takes this actor's attack once directly and once
                // more through `CheckTargetHp`.
                targetActor.SetActionQueue("Hit_M");
                targetActor.stateBase.SetHpDown(stateBase.attack);

                CheckTargetHp(stateBase.attack);
                break;
            case MASkillBase.ActiveSkill.PosionDamage:
                {
                    targetActor.StartCoroutine("PosionDamage", value);
                    CheckTargetHp(value);
                }
                break;

            case MASkillBase.ActiveSkill.GuardFail:
                targetActor.conditionGuardFail = true;
                CheckTargetHp(value);

                break;

            case MASkillBase.ActiveSkill.PowerAttack:
                CheckTargetHp(stateBase.attack*4);
                break;

            case MASkillBase.ActiveSkill.PowerReflect:
                CheckTargetHp(stateBase.defence * 10f);
                break;
        }

        ActiveSkill(MASkillBase.ActiveSkill.None);
    }

    private void CheckTargetHp(float damage)
    {
        // A lethal amount closes the action camera before damage is applied; that needs
        // `ActionCamera`, created only when `SkillCamera` is set.
        if (targetActor.stateBase.hp - damage <= 0)
        {
            CloseActionCamera();
        }

        targetActor.stateBase.SetHpDown(damage);
        if (targetActor.stateBase.hp <= 0)
        {
            targetActor.SetActionQueue("Die");
        }
    }

    /// <summary>
    /// Stores the flag even at quality 0, where no effects are spawned or removed.
    /// </summary>
    public void SetModeRage(bool rage) // 분노모드 설정
    {
        modeRage = rage;

        //	낮은 화질
        if (GameFrame.Instance.quality == 0)
            return;

        // 분노모드 해제시 이펙트 지우기
        if (!rage)
        {
            Transform[] effects = GetComponentsInChildren<Transform>();
            foreach (Transform trans in effects)
            {
                // Removes every child whose name contains "rage", which matches the spawned rage
                // effects since clones keep their prefab names.
                if (trans.name.Contains("rage"))
                {
                    Destroy(trans.gameObject);
                }
            }
        }
        else
        {
            Transform[] effects = GetComponentsInChildren<Transform>();

            // 손에 분노이펙트 추가하기
            foreach (Transform child in effects)
            {
                // Attaches one effect to every transform whose name contains "Hand", plus a body
                // effect on the actor root.
                if (child.name.Contains("Hand"))
                {
                    GameObject effectPrefab = Resources.Load<GameObject>("Effect/rage_effect");
                    GameObject effect = GameObject.Instantiate(effectPrefab) as GameObject;
                    effect.transform.SetParent(child);
                    effect.transform.localEulerAngles = Vector3.zero;
                    effect.transform.localPosition = Vector3.zero;
                }
            }

            // 몸에 분노발동 이펙트 추가하기
            GameObject tmpEffectPrefab = SundriesFunc.LoadResource<GameObject>("Effect/rage_on_effect");
            GameObject tmpEffect = SundriesFunc.Instantiate(tmpEffectPrefab);
            tmpEffect.transform.SetParent(trans);
            tmpEffect.transform.localEulerAngles = Vector3.zero;
            tmpEffect.transform.localPosition = Vector3.zero;
        }
    }

    private void CloseActionCamera()
    {
        ActionCamera.GetComponent<ActionCamera>().CameraActionFinish();
    }

    /// <summary>
    /// Every relay handler below ignores packets whose id is not this actor's `nId`, so both
    /// fighters can listen to the same commands.
    /// </summary>
    [NetworkCommon.ProtocolMethod(NetworkCommon.eCommand.RelayPacketPassiveSkill, NetworkCommon.eMethodSequence.First)]
    public void OnPassiveSkill(long recvnId, int skill, float damage, bool far)
    {
        if (nId != recvnId)
        {
            return;
        }

        OnPassiveSkillEvent(skill, damage, far);
    }

    /// <summary>
    /// Takes the sender's HP values first, then replays the hit on the opponent; the damage is
    /// already computed, so `OnDamage` does not recompute it.
    /// </summary>
    [NetworkCommon.ProtocolMethod(NetworkCommon.eCommand.RelayPacketDamageSyncEnter, NetworkCommon.eMethodSequence.First)]
    protected virtual void OnDamageEnter(long recvnId, string attackActionName, string localActionName, string targetActionName, float damage, float recoveryStamina, float guardTimingRatio, float targetHp, float localHp)
    {
        if (nId != recvnId)
        {
            return;
        }

        targetActor.stateBase.hp = targetHp;
        stateBase.hp = localHp;

        targetActor.OnDamage(attackActionName, ref localActionName, targetActionName, ref damage, ref recoveryStamina, ref guardTimingRatio, false);
    }

    /// <summary>
    /// Uses the sender's skill damage so both screens apply the same amount.
    /// </summary>
    [NetworkCommon.ProtocolMethod(NetworkCommon.eCommand.RelayPacketSkillActive, NetworkCommon.eMethodSequence.First)]
    protected virtual void OnCmdSkillActive(long recvnId, SkillHitSignal skillHitSignal, float damage)
    {
        if (nId != recvnId)
        {
            return;
        }

        skillBase.skillDamage = damage;
        SkillHit(skillHitSignal);
    }

    
    [NetworkCommon.ProtocolMethod(NetworkCommon.eCommand.RelayPacketCmdAction, NetworkCommon.eMethodSequence.First)]
    protected virtual void OnCmdAction(long recvnId, string actionName)
    {
        if (nId != recvnId)
        {
            return;
        }
        
        CmdAction(actionName);
    }

    /// <summary>
    /// A remote attacker never computes its own hit timing, so the sender's times are stored before
    /// `CmdAttack` runs.
    /// </summary>
    [NetworkCommon.ProtocolMethod(NetworkCommon.eCommand.RelayPacketCmdAttack, NetworkCommon.eMethodSequence.First)]
    protected virtual void OnCmdAttack(long recvnId, string actionName, float attackHitTime, float damageRatio, float guardPerfectTime, int skill)
    {
        if (nId != recvnId)
        {
            return;
        }

        this.attackHitTime = attackHitRemainTime = attackHitTime;
        this.guardPerfectTime = guardPerfectTime;
        ActiveSkill((MASkillBase.ActiveSkill)skill);

        CmdAttack(actionName, damageRatio);
    }

    /// <summary>
    /// After applying the defence, the attacker's cache (recomputed as step 1 if the attacker is
    /// local) is sent back over the relay.
    /// </summary>
    [NetworkCommon.ProtocolMethod(NetworkCommon.eCommand.RelayPacketCmdDefence, NetworkCommon.eMethodSequence.First)]
    protected virtual void OnCmdDefence(long recvnId, string actionName, float guardPerfectTime, float guardTryTime, int skill)
    {
        if (nId != recvnId)
        {
            return;
        }
        this.guardPerfectTime = guardPerfectTime;
        this.guardTryTime = guardTryTime;
        ActiveSkill((MASkillBase.ActiveSkill)skill);

        CmdDefence(actionName);       
        Singleton<SessionManager>.Instance.SendPacket(eCommand.RelayPacketPreDamageSync, false, targetActor.preCalculateDamageInfo);
    }

    /// <summary>
    /// Takes the sender's skill damage before starting the skill.
    /// </summary>
    [NetworkCommon.ProtocolMethod(NetworkCommon.eCommand.RelayPacketCmdUseSkill, NetworkCommon.eMethodSequence.First)]
    protected virtual void OnCmdUseSkill(long recvnId, float damage)
    {
        if (nId != recvnId)
        {
            return;
        }
        skillBase.skillDamage = damage;
        CmdUseSkill();
    }

    /// <summary>
    /// Applies a hit whose values were already computed by the sender.
    /// </summary>
    [NetworkCommon.ProtocolMethod(NetworkCommon.eCommand.RelayPacketDamageSync, NetworkCommon.eMethodSequence.First)]
    protected virtual void OnDamageSync(long recvnId, string curActionName, string localActionName, string targetActionName, float damage, float recoveryStamina, float guardTimingRatio)
    {
        if (nId != recvnId)
        {
            return;
        }

        OnDamage(curActionName, ref localActionName, targetActionName, ref damage, ref recoveryStamina, ref guardTimingRatio, false);
    }

    /// <summary>
    /// Replaces the whole cache with the received one; for an enemy at step 1 the defence timing
    /// result is shown.
    /// </summary>
    [NetworkCommon.ProtocolMethod(NetworkCommon.eCommand.RelayPacketPreDamageSync, NetworkCommon.eMethodSequence.First)]
    protected virtual void OnPreDamageSync(PreCalculateDamageInfo info)
    {
        if (nId != info.recvnId)
        {
            return;
        }

        preCalculateDamageInfo = info;

        if (isAlly == false)
        {
            if (preCalculateDamageInfo.calculateStep == 1)
            {
                if (preCalculateDamageInfo.guardDamage)
                {
                    Singleton<UIMng>.Instance.FindUI<TimingResultUI>().OpenUI(TimingResultUI.TimingType.Defence, 1.0f - preCalculateDamageInfo.guardTimingRatio);
                }
                else
                {
                    Singleton<UIMng>.Instance.FindUI<TimingResultUI>().OpenUI(TimingResultUI.ResultType.Miss, TimingResultUI.TimingType.Defence);
                }
            }
        }
    }

    /// <summary>
    /// Only the ally's copy shows the received defence grade.
    /// </summary>
    [NetworkCommon.ProtocolMethod(NetworkCommon.eCommand.RelayPacketTimingResult, NetworkCommon.eMethodSequence.First)]
    protected void OnTimingResult(long recvnId, int resultType)
    {
        if (nId != recvnId)
        {
            return;
        }

        if (isAlly == false)
        {
            return;
        }

        Singleton<UIMng>.Instance.FindUI<TimingResultUI>().OpenUI((TimingResultUI.ResultType)resultType, TimingResultUI.TimingType.Defence);
    }

    public bool IsDefensible()
    {
        // Defence input is refused while the battle-state alarm is showing or outside the Defence
        // phase.
        if (Singleton<UIMng>.Instance.FindUI<BattleStateAlarmUI>().isActiveAndEnabled)
        {
            return false;
        }

        if (battleState != BattleState.Defence)
        {
            return false;
        }

        return true;
    }

    public bool IsAttackable()
    {
        // Attacking needs the Attack phase, stamina above 0, a living target and no alarm on
        // screen.
        if (Singleton<UIMng>.Instance.FindUI<BattleStateAlarmUI>().isActiveAndEnabled)
        {
            return false;
        }

        if (battleState != BattleState.Attack)
        {
            return false;
        }

        if (stateBase.stamina <= 0)
        {
            return false;
        }

        if (targetActor.stateBase.hp <= 0)
        {
            return false;
        }

        return true;
    }

    public void SetActionQueue(string actionName, int loopCount = 0, float blendFrame = 3, float startFrame = 0)
    {
        // Re-queueing the playing action is skipped, so it does not restart.
        if (actionBase.GetCurrentAction() == actionName)
        {
            return;
        }

        actionBase.SetActionQueue(actionName, loopCount, blendFrame, startFrame);
    }

    public string GetCurrentAction()
    {
        return actionBase.GetCurrentAction();
    }

    /// <summary>
    /// Returns the named signal's length in seconds at 30 fps, plus extra time for each slowed
    /// frame it overlaps. A 10-frame signal (0.333 s) with four frames at speed 0.5 gains 4 × (1/15
    /// - 1/30) and lasts about 0.467 s. The signal must exist.
    /// </summary>
    public float CalculateApplySlowSignalAnotherSignalLength(string actionName, string signalName, int signalIndex = 0)
    {
        int elementIndex = actionBase.GetElementIndex(actionName);
        ActionSignal signal = actionBase.GetSignal(elementIndex, signalName, signalIndex);
        List<ActionSignal> slowSignals = actionBase.GetSignals(elementIndex, "SlowMotion");

        float length = (signal.endFrame - signal.startFrame) / 30f;
        float partialFrame = 0f;
        // If the action is already playing, the part already played is counted from the current
        // frame.
        if (actionName == GetCurrentAction() && !actionBase.IsQueueAction())
        {
            partialFrame = actionBase.curFrame - signal.startFrame;
        }
        else
        {
            partialFrame = 0f;
        }

        int curFrame = (int)partialFrame;
        if (slowSignals != null)
        {
            foreach (ActionSignal slowSignal in slowSignals)
            {
                for (int frame = slowSignal.startFrame; frame < slowSignal.endFrame; ++frame)
                {
                    if (frame >= curFrame && frame < signal.endFrame)
                    {
                        length -= (1.0f - partialFrame) / 30f;
                        length += (1.0f - partialFrame) / (slowSignal.GetSignalStructure<SlowMotionSignal>().frame * 30f);
                        partialFrame = 0.0f;
                    }
                }
            }
        }
        return length;
    }

    /// <summary>
    /// Returns 0 when the action has no such signal.
    /// </summary>
    public float CalculateApplySlowSignalAnotherSignalTime(string actionName, string signalName, int signalIndex = 0)
    {
        int elementIndex = actionBase.GetElementIndex(actionName);
        ActionSignal signal = actionBase.GetSignal(elementIndex, signalName, signalIndex);
        if (signal == null)
        {
            return 0f;
        }
        return CalculateApplySlowSignalAnotherSignalTime(elementIndex, signal);
    }

    /// <summary>
    /// Same as above but picks the signal by its array index.
    /// </summary>
    public float CalculateApplySlowSignalAnotherSignalTime(string actionName, int signalArrayIndex)
    {
        int elementIndex = actionBase.GetElementIndex(actionName);
        ActionSignal signal = actionBase.GetSignal(elementIndex, signalArrayIndex);
        if (signal == null)
        {
            return 0f;
        }
        return CalculateApplySlowSignalAnotherSignalTime(elementIndex, signal);
    }

    /// <summary>
    /// Start time in seconds at 30 fps, plus extra for each slowed frame at or before the start.
    /// Start frame 30 is 1 s; frames 10-19 at speed 0.5 add 10 × (1/15 - 1/30), giving about 1.333
    /// s.
    /// </summary>
    private float CalculateApplySlowSignalAnotherSignalTime(int elementIndex, ActionSignal signal)
    {
        List<ActionSignal> slowSignals = actionBase.GetSignals(elementIndex, "SlowMotion");

        float time = signal.startFrame / 30f;
        if (slowSignals != null)
        {
            foreach (ActionSignal slowSignal in slowSignals)
            {
                for (int frame = slowSignal.startFrame; frame < slowSignal.endFrame; ++frame)
                {
                    if (frame <= signal.startFrame)
                    {
                        time -= 1f / 30f;
                        time += 1f / (slowSignal.GetSignalStructure<SlowMotionSignal>().frame * 30f);
                    }
                }
            }
        }

        return time;
    }

    /// <summary>
    /// Same rule for any frame: every slowed frame at or before it takes 1 / (speed × 30) seconds
    /// instead of 1/30.
    /// </summary>
    public float CalculateApplySlowSignalFrameTime(string actionName, int frame)
    {
        int elementIndex = actionBase.GetElementIndex(actionName);
        List<ActionSignal> slowSignals = actionBase.GetSignals(elementIndex, "SlowMotion");

        float time = frame / 30f;
        if (slowSignals != null)
        {
            foreach (ActionSignal slowSignal in slowSignals)
            {
                for (int i = slowSignal.startFrame; i < slowSignal.endFrame; ++i)
                {
                    if (i <= frame)
                    {
                        time -= 1f / 30f;
                        time += 1f / (slowSignal.GetSignalStructure<SlowMotionSignal>().frame * 30f);
                    }
                }
            }
        }
        return time;
    }

    /// <summary>
    /// Whole-action duration: 60 frames is 2 s, and a 10-frame slow signal at speed 0.5 adds 10/15
    /// - 10/30, giving about 2.333 s.
    /// </summary>
    public float CalculateApplySlowSignalActionTime(string actionName)
    {
        int elementIndex = actionBase.GetElementIndex(actionName);
        ActionBase.ActionElement element = actionBase.GetElement(elementIndex);
        List<ActionSignal> slowSignals = actionBase.GetSignals(elementIndex, "SlowMotion");

        float time = element.length / 30f;
        if (slowSignals != null)
        {
            foreach (ActionSignal slowSignal in slowSignals)
            {
                int frame = slowSignal.endFrame - slowSignal.startFrame;
                time -= frame / 30f;
                time += frame / (slowSignal.GetSignalStructure<SlowMotionSignal>().frame * 30f);
            }
        }
        return time;
    }

    protected void CalculateAttackHitTiming()
    {
        // Seconds until the first Hit signal, with slow motion applied, start both the countdown
        // and its reference.
        float seconds = CalculateApplySlowSignalAnotherSignalTime(GetCurrentAction(), "Hit");

        attackHitTime = attackHitRemainTime = seconds;

        // Single-player enemies with the defence guide enabled start the HUD guide with the attack
        // side and this delay.
        if (GameFrame.Instance.singlePlay && isAlly == false && GameFrame.Instance.defenceGuide)
        {
            string _L = (GetCurrentAction().Contains("Far") == false) ? GetCurrentAction().Substring(GetCurrentAction().Length - 1) : GetCurrentAction().Substring(GetCurrentAction().Length - 5, 1);
            object[] param = new object[2] { _L, seconds };
            Singleton<UIMng>.Instance.FindUI<BattleMainHudUI>().StartCoroutine("ShowGuide", param);
        }

        ActionBase.ActionElement element = actionBase.GetElement(GetCurrentAction());
        if (element == null)
        {
            return;
        }

        List<ActionSignal> signals = element.GetSignals("Hit");
        if (signals == null || signals.Count == 0)
        {
            return;
        }

        HitSignal hitSignal = signals[0].GetSignalStructure<HitSignal>();

        int firstFrame = signals[0].startFrame;
        foreach (ActionSignal s in signals)
        {
            if (s.startFrame < firstFrame)
            {
                firstFrame = s.startFrame;
                hitSignal = s.GetSignalStructure<HitSignal>();
            }
        }

        if (hitSignal == null)
        {
            return;
        }
        try
        {
            // The perfect guard moment is the GuardTiming start frame of the opponent's matching
            // guard action, at 30 fps. Any failure (such as a missing signal) sets 0, which turns
            // off the outline warning.
            guardPerfectTime = targetActor.actionBase.GetSignal(targetActor.actionBase.GetElementIndex(hitSignal.guardAction), "GuardTiming").startFrame / 30f;
        }
        catch
        {
            guardPerfectTime = 0f; // 액션에 방어타이밍 시그널이 없을 경우 체크
        }
    }

    protected void CalculateDefenceTiming(bool slowSpeedOnly = false)
    {
        // When the current action has a SlowMotion signal, its speed is set so GuardTiming lands
        // with the opponent's hit. GuardTiming at 0.5 s against a remaining 1.0 s gives speed 0.5;
        // a remaining 0 gives infinity, replaced by 1.
        float seconds = CalculateApplySlowSignalAnotherSignalTime(GetCurrentAction(), "GuardTiming");
        int index = actionBase.GetElementIndex(GetCurrentAction());
        ActionSignal signal = actionBase.GetSignal(index, "SlowMotion");
        if (signal != null)
        {
            float enemyAttackHitTime = targetActor.attackHitRemainTime;
            float frame = 1f / enemyAttackHitTime * seconds;
            if (float.IsInfinity(frame))
            {
                frame = 1f;
            }
            // This writes into the action's shared signal data, which is why `CmdDefence` resets
            // guard speeds to 1 before recomputing.
            signal.GetSignalStructure<SlowMotionSignal>().frame = frame;

            if (slowSpeedOnly)
            {
                return;
            }

            // Stores the perfect moment and how early the guard was tried; `OnDamage` grades the
            // guard from these two values.
            guardPerfectTime = seconds;
            guardTryTime = enemyAttackHitTime;

            frame = 1f;
            if (guardTryTime >= guardPerfectTime)
            {
                frame = 1f / (targetActor.attackHitTime - guardPerfectTime) * (guardTryTime - guardPerfectTime);
            }
            else
            {
                frame = 1f - 1f / guardPerfectTime * guardTryTime;
            }
        }
    }

    private void ResetGuardSlowFrame(string actionName, float frame = 1f)
    {
        // Puts every SlowMotion signal of the action back to the given speed, 1 by default.
        List<ActionSignal> slowSignals = actionBase.GetSignals(actionBase.GetElementIndex(actionName), "SlowMotion");
        if (slowSignals != null)
        {
            foreach (ActionSignal signal in slowSignals)
            {
                signal.GetSignalStructure<SlowMotionSignal>().frame = frame;
            }
        }
    }

    public virtual void ChangeBattleState(BattleState state)
    {
        // Entering a phase resets the AI; Attack runs the Zantino passive and the skill hook.
        battleState = state;
        // AI 상태 초기화
        if (aiBase != null)
        {
            aiBase.Reset();
        }

        switch (battleState)
        {
            case BattleState.Attack:

                CheckPassiveSkill();
                skillBase.OnAttackPhase();
                break;

            case BattleState.Defence:

                // A defence phase re-arms the Igrh regeneration and refills stamina to a fixed
                // share of the max, for example 100 × 0.5 = 50.
                showIgrhPassive = false;
                stateBase.stamina = stateBase.maxStamina * stateBase.defaultChargeStamina;
                CheckPassiveSkill();
                skillBase.OnDefencePhase();
                break;
        }
    }

    public void EnableAI(bool enable)
    {
        // Actors without an AI component are left as they are.
        if (aiBase != null)
        {
            aiBase.enabled = enable;
        }
    }

    /// <summary>
    /// Rebuilds the actor for a table entry: it removes earlier mesh children and skill components,
    /// reloads actions and root motion, adds the skill component type named in the table and
    /// instantiates the mesh. It stops early if either table row is missing.
    /// </summary>
    public void CreateActor(int actorTableID, bool ally = false)
    {
        this.actorTableID = actorTableID;
        this.setAllyStat = ally;

        THActorTable actor = Singleton<GTableMng>.Instance.Key2Item<int, THActorTable>(actorTableID);
        if (actor == null)
        {
            return;
        }

        THActorStateTable actorState = Singleton<GTableMng>.Instance.Key2Item<int, THActorStateTable>(actor.actorStateTableID);
        if (actorState == null)
        {
            return;
        }

        // 이전 액터 데이터 삭제
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            GameObject child = gameObject.transform.GetChild(i).gameObject;
            DevelopmentObject dotObject = child.GetComponent<DevelopmentObject>();
            if (dotObject == null)
            {
                continue;
            }

            SundriesFunc.DestroyImmediate(child);
            i--;
        }

        List<MASkillBase> listSkillBase = SundriesFunc.GetComponents<MASkillBase>(gameObject);
        foreach (MASkillBase skillBase in listSkillBase)
        {
            DestroyImmediate(skillBase);
        }
        listSkillBase.Clear();

        // RootMotion 재설정
        actionBase = SundriesFunc.GetComponent<MBActionBase>(gameObject);
        actionBase.LoadAction(actor.actionName);

        RootMotionBase rootMotion = SundriesFunc.GetComponent<RootMotionBase>(gameObject);
        rootMotion.Load(actor.meshName + "_RootMotionData");

        // The skill component's type is resolved by name from the state table's `activeSkill`
        // text.
        gameObject.AddComponent(ReflectionUtils.GetGlobalType(actorState.activeSkill));
        
        GameObject meshPrefab = SundriesFunc.LoadResource<GameObject>(actor.meshName);
        GameObject mesh = SundriesFunc.Instantiate(meshPrefab);
        mesh.transform.SetParent(gameObject.transform);
        mesh.transform.localEulerAngles = Vector3.zero;
        mesh.transform.localPosition = Vector3.zero;
        SundriesFunc.ChangeLayer(gameObject, LayerMask.NameToLayer("Actor"));
    }

    /// <summary>
    /// Per-action data: the table row plus the cached timing and guard-damage curves built in
    /// `Initialize`.
    /// </summary>
    public class MartialArtInfo
    {
        public THMartialArtTable        tableItem;
        public AnimationCurve   attackTimingRatio;
        public AnimationCurve   guardDamageRatio;
    }

    /// <summary>
    /// Phases set by `ChangeBattleState`; `UpdatePress` and the attack and defence checks branch on
    /// them.
    /// </summary>
    public enum BattleState
    {
        None,
        Wait,
        Attack,
        Defence,
        ChangeTag,      // 태그변경중 (이 상태에서는 등록된 액션, 스킬 사용 및 이동 불가능)
        WaitTag,        // 주 태그중 (이 상태에서는 움직일수 없음)
    }

    // 사전 데미지 계산 정보
    public class PreCalculateDamageInfo
    {
        /// <summary>
        /// Set to the sender's `nId` so the receiving side's `OnPreDamageSync` routes the cache to
        /// the matching actor.
        /// </summary>
        public long recvnId;             // 발신 ID와 수신 ID를 구분하기 위함.(즉시 발신자 피드백이 필요없어짐)
        public float damage;            // 데미지
        /// <summary>
        /// Stamina the defender regains from a guard; it is 0 for a clean hit.
        /// </summary>
        public float recoveryStamina;
        public float guardTimingRatio;  // 가드타이밍비율

        /// <summary>
        /// True when the preview saw the defender already in the expected guard action, which
        /// selects the block reactions on Hit.
        /// </summary>
        public bool guardDamage;            // 방어계산?

        public int calculateStep;            // 계산 단계 (선별행동(방어) 계산은 후별행동(공격)보다 데미지 적용순서가 앞서므로 이에 대한 정보가 필요하다.)

        //코디에 정의 되었던 콤보 수
        public int damageCount;         // 사용할 콤보의 갯수

        //추정 정보
        public float currentTargetHp;
        /// <summary>
        /// Snapshots taken before the hit; the Hit path can write them back into the fighters' HP
        /// and stamina.
        /// </summary>
        public float currentStamina;
        public float currentSkillGauge;
        [NoEncodePacket]
        public bool calcFirstDamage = true;

        /// <summary>
        /// Restores the "no cache" state: -1 in `recvnId` and `calculateStep`, zero values, no
        /// guard, and `calcFirstDamage` re-armed.
        /// </summary>
        public void Reset()
        {
            recvnId = -1L;
            damage = recoveryStamina = guardTimingRatio = currentTargetHp = currentStamina = currentSkillGauge = 0;
            calculateStep = -1;
            damageCount = 0;
            guardDamage = false;

            calcFirstDamage = true;
        }
    }
}
