/*
 * Base component for a character's skill behaviour, with derived classes supplying the actual
 * skill logic. Awake wires a message listener, finds the sibling SFActor and loads the skill table
 * named after the runtime class, and Start reads the actor's passive skill from the actor and
 * state tables. Virtual hooks (phase changes, trigger events, begin/finish, usability) are no-ops
 * or minimal here and are meant to be overridden. During a compete, taps raise allyGauge up to 1,
 * and MatchingSkillTableValue lets subclasses fill their tuning fields from table rows by field
 * name.
 */
using GameStruct;
using NetworkCommon;
using System;
using System.Reflection;
using UnityEngine;

public class MASkillBase : MonoBehaviourEx, IMessageListener
{
    public enum TriggerEvent
    {
        None,
        OnAttackTry,
        OnAttackHit,
        OnAttackBlock,
        OnDefenceTry,
        OnHit,
        OnGuard,
    }

    public enum PassiveSkill
    {
        None = 0,
        Dovermann,
        Zantino,
        FiWi,
        Drachrome,
        Igrh,
        Questian,
        Giant
    }

    public enum ActiveSkill
    {
        None = 0,
        GuardFail = 1000,       // 상대편 가드 실패   
        ComboHit = 1001,        // 콤보 치명타
        DamageRecorvery = 1002,	// 데미지 회복
        DefenceRecovery = 1003,	// 방어력 회복
        DamageReflect = 1004,	// 데미지 반사
        PosionDamage = 1005,	// 독 데미지
        StaminaRecorvery = 1006,// 체력 회복
        PowerAttack = 1007,		// 공격력 증가
        PowerReflect = 1008,	// 타격력 반사   
    }

    public enum SkillState
    {
        None,
        DoCompete,
        ResultWin,
        ResultLose,
    }

    protected SFActor actorBase;
    protected GTable skillTable;

    public PassiveSkill passiveSkill { get; set; }
    public ActiveSkill stoneSkillLeft { get; set; }
    public ActiveSkill stoneSkillRight { get; set; }
    public ActiveSkill useSkill { get; set; }

    public MessageListener Listener { get; private set; }
    public SkillState skillState { get; protected set; }
    public DeltaImp remainCompete { get; protected set; }

    /// <summary>
    /// allyGauge is kept at or below 1 by IncreaseAllyGauge, so it is returned directly as a ratio;
    /// the enemy side reads 0 unless a subclass overrides it.
    /// </summary>
    public virtual float allyGaugeRatio { get { return allyGauge; } }
    public virtual float enemyGaugeRatio { get { return 0.0f; } }

    protected SkillUIBase skillUI;
    protected float allyGauge;      // 겨루기에서 플레이어의 탭으로 차는 게이지
    protected float competeGauge;   // 탭 한 번에 차는 양 (스킬 테이블)
    protected float competeTime;    // 겨루기 제한 시간 (스킬 테이블)
    public float skillDamage { get; set; }
    public bool showSkill { get; set; }

    protected override void Awake()
    {
        base.Awake();

        Listener = new MessageListener(this);
        actorBase = SundriesFunc.GetComponent<SFActor>(gameObject);

        // GetType() yields the runtime subclass name, so each derived skill class loads the table
        // whose name matches its own type name.
        string skillBaseName = GetType().ToString();
        skillTable = Singleton<GTableMng>.Instance.GetTable(skillBaseName);

        remainCompete = new DeltaImp(1.0f, DeltaImp.VariationType.Decrease, true);
    }

    protected override void Start()
    {
        base.Start();

        // If the actor has no actor-table row, passiveSkill keeps its default of None.
        THActorTable actorTable = Singleton<GTableMng>.Instance.Key2Item<int, THActorTable>(actorBase.actorTableID);
        if (actorTable == null)
            return;

        THActorStateTable actorState = Singleton<GTableMng>.Instance.Key2Item<int, THActorStateTable>(actorTable.actorStateTableID);
        // The table's integer is cast straight to the enum, e.g. 1 becomes Dovermann and 0 becomes
        // None.
        passiveSkill = (PassiveSkill)actorState.passiveSkill;
    }

    private void OnDestroy()
    {
        Listener.Finalization();
        Listener = null;
    }

    protected virtual void ChangeSkillState(SkillState state)
    {
        skillState = state;
    }

    /// <summary>
    /// Both phase hooks make the HUD re-check active-skill availability; overrides should call base
    /// to keep that refresh.
    /// </summary>
    public virtual void OnAttackPhase()
    {
        var ui = Singleton<UIMng>.Instance.FindUI<SkillMainHudUI>();
        ui.CheckActiveSkill();
    }

    public virtual void OnDefencePhase()
    {
        var ui = Singleton<UIMng>.Instance.FindUI<SkillMainHudUI>();
        ui.CheckActiveSkill();
    }

    public virtual void OnTriggerEvent(TriggerEvent triggerEvent, params object[] parameters)
    {
    }

    /// <summary>
    /// Entering DoCompete also pauses stamina drain, because MAState.Update returns early while
    /// skillState is not None.
    /// </summary>
    public virtual void BeginSkill()
    {
        ChangeSkillState(SkillState.DoCompete);
    }

    public virtual void FinishSkill()
    {
    }

    public virtual bool IsUsable()
    {
        return false;
    }

    /// <summary>
    /// Example: competeGauge 0.15, allyGauge 0.9, ratio 1 gives Min(1, 1.05) = 1, so the gauge
    /// saturates at 1.
    /// </summary>
    public virtual void IncreaseAllyGauge(float ratio = 1.0f)
    {
        allyGauge = Mathf.Min(1.0f, allyGauge + competeGauge * ratio);
    }

    protected bool MatchingSkillTableValue(string fieldName, bool throwException = true)
    {
        // Only instance fields are searched; a private field declared on a base class is not
        // returned through GetType(), so target fields must be declared on the runtime class or be
        // non-private.
        FieldInfo baseFieldInfo = GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        if (baseFieldInfo == null)
        {
            string mesg = string.Format("Can't Find FieldInfo. {0}/{1}", GetType(), fieldName);
            if (throwException)
                throw new System.Exception(mesg);
            else
            {
                Debug.LogWarning(mesg);
                return false;
            }
        }

        // get table
        ITableHeader<string> row = skillTable.Key2Item<string>(fieldName);
        // The row's "value" field is read by reflection, so any row type that exposes a field of
        // that name works here.
        FieldInfo valueFieldInfo = row.GetType().GetField("value", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        object value = valueFieldInfo.GetValue(row);

        // set value
        try
        {
            // Only float, int and string fields are assigned; a field of any other type is left
            // untouched and the method still returns true.
            switch (baseFieldInfo.FieldType.ToString())
            {
                case "System.Single":
                    baseFieldInfo.SetValue(this, Convert.ToSingle(value));
                    break;
                case "System.Int32":
                    baseFieldInfo.SetValue(this, Convert.ToInt32(value));
                    break;
                case "System.String":
                    baseFieldInfo.SetValue(this, Convert.ToString(value));
                    break;
            }
        }
        catch
        {
            // Reached when conversion fails, e.g. a table value "abc" for an int field throws a
            // FormatException.
            if (throwException)
                throw new Exception(string.Format("{0} Mismatching Type. field Type {1}, table value {2}", fieldName, baseFieldInfo.FieldType.ToString(), value.ToString()));
            else
                return false;
        }

        return true;
    }

    /// <summary>
    /// True only when the local network id is the active ally's or the active enemy's, meaning this
    /// client is one of the two competitors.
    /// </summary>
    public bool IsCompeteUser()
    {
        if (NetworkFrame.Instance.nId != GameFrame.Instance.activeAlly.nId &&
            NetworkFrame.Instance.nId != GameFrame.Instance.activeEnemy.nId)
            return false;

        return true;
    }
}
