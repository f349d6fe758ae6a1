/// <summary>
/// Stones, keyed by stone id (ability = id % 100; active skill stones 1000..1008).
/// </summary>
public class THStoneListTable : ITableHeader<int>
{
    public int    name;                                      // StringMng id
    public int    type;                                      // 1 attack, 2 defence, 3 utility, 4 ignite stone
    public int    rank;                                      // 1 normal, 2 rare, 3 epic
    public int    sellPrice;
    public float  value;                                     // ability amount
    public int    stoneUIInfo;                               // StringMng id, a format string with {0} = value
    public int    skillDesc;                                 // StringMng id
    public int    skillScript;                               // StringMng id
    public int    skillEnterText;                            // StringMng id
    public string backImageName = string.Empty;              // Texture path
    public string listUV = string.Empty;
}
