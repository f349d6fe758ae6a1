/// <summary>
/// Attacks of an actor group (THActorTable.martialArtTableGroupID).
/// </summary>
public class THMartialArtTable : ITableHeader<int>
{
    public int    groupID;
    public string actionName = string.Empty;                 // attack action name
    public int    attackTimingRatioTableID;                  // THAttackTimingRatioTable key
    public int    guardDamageRatioTableID;                   // THGuardDamageRatioTable key
    public int    comboDepth;                                // 1..3
    public float  damage;
    public float  blockStaminaRecoveryRatio;
    public float  costStamina;
    public float  hitSlowMin;                                // slow-motion fps at a weak hit
    public float  hitSlowMax;                                // slow-motion fps at a strong hit
}
