/// <summary>
/// Gauntlets, one row per grade (file order = grade order).
/// </summary>
public class THGauntletListTable : ITableHeader<int>
{
    public int    name;                                      // StringMng id
    public int    equipCharacterID;
    public int    equipCharacterName;
    public int    element;
    public int    attackValue;
    public int    defenceValue;
    public int    hpValue;
    public int    upgradePrice;                              // gold to upgrade to this row
    public string backImageName = string.Empty;              // Texture path
    public string listUV = string.Empty;
    public int    grade;                                     // 0-based
}
