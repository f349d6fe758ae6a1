/// <summary>
/// Story / battle stages, keyed by stage id (chapter * 100 + number).
/// </summary>
public class THStageTable : ITableHeader<int>
{
    public int    actorStateID;                              // enemy actor (used as actorTableID)
    public int    name;                                      // StringMng id of the enemy name
    public string charThum = string.Empty;                   // sprite name in the UI atlas
    public int    rewardGold;
    public int    rewardStone;                               // stone table id, 0 = none
    public int    guideGold;                                 // price of the guide
    public string intro = string.Empty;                      // scenario column played before the battle ("" = none)
    public string outro = string.Empty;                      // scenario column played after the battle ("" = none)
}
