/// <summary>
/// Base stats; every column is copied into the same-named MBState field (GTable.listField).
/// </summary>
public class THStateTable : ITableHeader<int>
{
    /// <summary>
    /// The Abs columns are whole numbers and defaultChargeStamnaRatio is a float; each value lands
    /// in the MBState field of the same name.
    /// </summary>
    public int                       attackAbs;
    public int                       defenceAbs;
    public int                       hpAbs;
    public int                       staminaAbs;
    public int                       recoveryStaminaGuardAbs;
    public int                       decreaseStaminaPerSecAbs;
    public float                     defaultChargeStamnaRatio;
    /// <summary>
    /// Takes TableEnum.EnamyDifficulty values: 1..3 for Normal, Hard and Expert, and 10..12 for
    /// Balance, AttackUp and DefenceUp.
    /// </summary>
    public TableEnum.EnamyDifficulty difficulty;
    public TableEnum.EnamySkillType  skillType;
    /// <summary>
    /// Only these gauge amounts start with values (100, 20, 5, 10), so a newly constructed row
    /// carries them; skillGaugeBlockFail, like the other columns, starts at zero.
    /// </summary>
    public int                       activeSkillGaugeAbs = 100;
    public int                       skillGaugeAttackHit = 20;
    public int                       skillGaugeAttackFail = 5;
    public int                       skillGaugeBlockSuccess = 10;
    public int                       skillGaugeBlockFail;
}
