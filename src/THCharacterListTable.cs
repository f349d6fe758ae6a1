/// <summary>
/// Characters shown in the lobby lists.
/// </summary>
public class THCharacterListTable : ITableHeader<int>
{
    public int    name;                                      // StringMng id
    public int    subNameString;                             // StringMng id
    public int    scriptString;                              // StringMng id
    public int    passiveString;                             // StringMng id
    public string backImageName = string.Empty;              // Texture path
    public int    actorTableID;                              // THActorTable key
    public bool   enable;                                    // selectable
}
