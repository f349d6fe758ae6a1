/*
 * Holds one actor's combat stats and keeps HP and stamina in step with them. Initialize reads the
 * state table, then RefreshState rebuilds every total by summing the contributions of all MBState
 * components under the object. Update drains stamina during the attack phase. SetHpDown and
 * SetHpUp watch HP thresholds: crossing down through 40% of maxHp turns on rage mode, and crossing
 * 30% applies a temporary attack/defence boost that is undone when HP climbs back above 30%.
 */
using UnityEngine;
using System.Collections.Generic;
using GameStruct;

public class MAState : MBState
{
    public int actorStateTableID { get; private set; }
    public string userName { get; set;}
    public float maxHp { get; protected set; }
    public float hp { get; set; }
    /// <summary>
    /// SetHpDown stores the pre-damage hp here, and SetHpUp stores the healed hp, but only when
    /// reset is false.
    /// </summary>
    public float hpGrid { get; set; }
    public float maxStamina { get; protected set; }
    public float stamina { get; set; }
    public float attack { get; set; }
    public float defence { get; set; }  
    public float recoveryStaminaGuard { get; protected set; }
    public float decreaseStaminaPerSec { get; protected set; }
    public float defaultChargeStamina { get; protected set; }
    public float farAttackLength { get; protected set; }

    public float unitSize { get; private set; }
    
    private SFActor actorBase;
    /// <summary>
    /// These hold the attack and defence values from before the low-HP boost; 0 means there is
    /// nothing to restore.
    /// </summary>
    private float tempAttack { get; set; }
    private float tempDefence { get; set; }

    private int GUARD_ENERGY_MAX = 100;

    protected override void Awake()
    {
        base.Awake();

        actorBase = SundriesFunc.GetComponent<SFActor>(gameObject);
    }

    private float MODE_RAGE_VALUE = 0.4f;

    public bool Initialize(int actorStateTableID, int equipGauntletID)
    {
		// Cleared so a re-initialized actor does not restore values saved for an earlier state.
		tempAttack = 0.0f;
		tempDefence = 0.0f;

        THActorStateTable actorStateTable = Singleton<GTableMng>.Instance.Key2Item<int, THActorStateTable>(actorStateTableID);
        if (actorStateTable == null)
            return false;

        this.actorStateTableID = actorStateTableID;
        unitSize = actorStateTable.unitSize;
        farAttackLength = actorStateTable.farAttackLength;

        InitializeState(actorStateTable.stateTableID, equipGauntletID);
        // Runs after InitializeState so the sums include what it sets up; true refills hp and
        // stamina.
        RefreshState(true);

		return true;
    }

    public void RefreshState(bool refreshAll = false)
    {
        // Totals are zeroed first so repeated refreshes rebuild the sums instead of accumulating
        // them.
        maxStamina = 0.0f;
	    maxHp = 0.0f;
        defence = 0.0f;
        attack = 0.0f;
        defaultChargeStamina = 0.0f;
        decreaseStaminaPerSec = 0.0f;
        recoveryStaminaGuard = 0.0f;

		List<MBState> states = SundriesFunc.GetComponentsInChildren<MBState>(gameObject, null, true);
		for (int i = 0; i < states.Count; ++i)  
		{
			attack += states[i].attackAbs;
			defence += states[i].defenceAbs;
			maxHp += states[i].hpAbs;
			maxStamina += states[i].staminaAbs;
            decreaseStaminaPerSec += states[i].decreaseStaminaPerSecAbs;
            // This is a summed ratio: maxStamina 100 and a total ratio of 0.5 give a starting
            // stamina of 50.
            defaultChargeStamina += states[i].defaultChargeStamnaRatio;
            recoveryStaminaGuard += states[i].recoveryStaminaGuardAbs;
		}

        if (refreshAll)
        {
            // Without refreshAll the current hp is kept, even if it is now above a lowered maxHp.
            hp = maxHp;
            stamina = maxStamina * defaultChargeStamina;
        }
    }

	protected override void Update() 
	{
        base.Update();

        if (actorBase.battleState == SFActor.BattleState.Attack)
        {
            if (actorBase.skillBase.skillState != MASkillBase.SkillState.None)
                return;
            if (GameFrame.Instance.tutorialClear == false)
                return;

            // Example: 5 per second over a 0.02 s frame removes 0.1; the result is clamped so it
            // never goes below 0.
            stamina -= decreaseStaminaPerSec * Time.deltaTime;
            stamina = Mathf.Max(0.0f, stamina);
        }
        else if (actorBase.battleState == SFActor.BattleState.Defence)
        {
        }
	}

    public void SetAttackValue(float value)
    {
        // Adds to the current value rather than replacing it, capped at the game-wide maximum.
        attack = Mathf.Min(attack + value, GameFrame.Instance.maxAttackValue);
    }

    public void SetDefenceValue(float value)
    {
        defence = Mathf.Min(defence + value, GameFrame.Instance.maxDefenceValue);
    }

    public void SetHpUp(float value, bool reset = false)
    {
        // Acts only on an upward crossing: maxHp 100, hp 25 and value 10 give 35 > 30, so the
        // saved values are restored.
        if (hp <= maxHp * 0.3f &&
            hp + value > maxHp * 0.3f)
        {
            if (tempAttack > 0.0f)
            {
                attack = tempAttack;
                tempAttack = 0.0f;
            }
            if (tempDefence > 0.0f)
            {
                defence = tempDefence;
                tempDefence = 0.0f;
            }
        }

        if (reset == false)
        {
            float result = System.Math.Min(hp + value, maxHp);
            hp = result;
            hpGrid = result;
        }
        else
        {
            // In reset mode only hp changes and hpGrid keeps its previous value.
            hp = System.Math.Min(hp + value, maxHp);
        }
    }

    public void SetHpDown(float value, bool reset = false)
    {
        // Acts only on a downward crossing: maxHp 100, hp 45 and value 10 give 35 ≤ 40, so rage
        // mode turns on; later hits below 40 do not trigger it again.
        if (hp > maxHp * MODE_RAGE_VALUE && hp - value <= maxHp * MODE_RAGE_VALUE)
            actorBase.SetModeRage(true);

        if (hp > maxHp * 0.3f &&
            hp - value <= maxHp * 0.3f)
        {
            // The originals are saved only when a boost percent is positive, so SetHpUp's restore
            // only fires after a real boost.
            if (actorBase.stoneWarningHpAttackPowerUp > 0.0f)
                tempAttack = attack;
            if (actorBase.stoneWarningHpDefencePowerUp > 0.0f)
                tempDefence = defence;

            // Percent boost: attack 50 with 20 adds 10, giving 60 before the cap.
            SetAttackValue(attack * actorBase.stoneWarningHpAttackPowerUp * 0.01f);
            SetDefenceValue(defence * actorBase.stoneWarningHpDefencePowerUp * 0.01f);
        }

        if (reset == false)
        {
            // Recorded before the subtraction, so it holds the hp from before this hit.
            hpGrid = hp;
        }

        hp = System.Math.Max(0.0f, hp - value);
    }
}
