/*
 * Holds a combatant's stats and fills them from table rows. InitializeState copies the state row
 * into same-named fields by reflection, adds the gauntlet's bonuses on top, and then sets the
 * skill gauge values from the row.
 */
using System;
using System.Reflection;

public class MBState : MonoBehaviourEx
{
    public int attackAbs;
    public int defenceAbs;
    public int hpAbs;
    public int staminaAbs;
    public int recoveryStaminaGuardAbs;
    public int decreaseStaminaPerSecAbs;
    public float defaultChargeStamnaRatio;
    public TableEnum.EnamyDifficulty difficulty;
    public TableEnum.EnamySkillType skillType;
    public int activeSkillGaugeAbs = 100;
    public int skillGaugeAttackHit = 20;
    public int skillGaugeAttackFail = 5;
    public int skillGaugeBlockSuccess = 10;
    public int skillGaugeBlockFail;

    public void InitializeState(int stateTableID, int equipGauntletID)
    {
        GTable stateTable = Singleton<GTableMng>.Instance.GetTable<THStateTable>();
        THStateTable state = Singleton<GTableMng>.Instance.Key2Item<int,THStateTable>(stateTableID);
       
        Type tOrigin = state.GetType();
        Type tThis = this.GetType();

        // Each name in listField must be a public field on both the row type and this type;
        // otherwise GetField returns null and SetValue throws.
        foreach (string szFieldName in stateTable.listField)
        {
            FieldInfo fiOrigin = tOrigin.GetField(szFieldName);
            FieldInfo fi = tThis.GetField(szFieldName);

            fi.SetValue(this, fiOrigin.GetValue(state));
        }

        //== 장비 적용
        if (equipGauntletID > 0)
        {
            THGauntletListTable gauntletListTable = Singleton<GTableMng>.Instance.Key2Item<int, THGauntletListTable>(equipGauntletID);
            if(gauntletListTable != null)
            {
                this.attackAbs += gauntletListTable.attackValue;
                this.defenceAbs += gauntletListTable.defenceValue;
                this.hpAbs += gauntletListTable.hpValue;
            }
        }

        skillGaugeAttackHit = state.skillGaugeAttackHit;
        skillGaugeAttackFail = state.skillGaugeAttackFail;
        skillGaugeBlockSuccess = state.skillGaugeBlockSuccess;
        skillGaugeBlockFail = state.skillGaugeBlockFail;
    }
}
