/// <summary>
/// Battle settings of an actor, keyed by THActorTable.actorStateTableID.
/// </summary>
public class THActorStateTable : ITableHeader<int>
{
    public int    stateTableID;                              // THStateTable key
    public float  unitSize;
    public float  farAttackLength;
    public string activeSkill = string.Empty;                // MASkillBase class name added to the actor
    public int    passiveSkill;                              // MASkillBase.PassiveSkill
    public int    stringName;                                // StringMng id of the name
}
