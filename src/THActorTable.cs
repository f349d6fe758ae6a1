/// <summary>
/// Actor (fighter) definition, keyed by actorTableID.
/// </summary>
public class THActorTable : ITableHeader<int>
{
    public int    actorStateTableID;                         // THActorStateTable key
    public int    martialArtTableGroupID;                    // THMartialArtTable.groupID of its attacks
    public string actionName = string.Empty;                 // action XML (TextAsset path)
    public string meshName = string.Empty;                   // mesh prefab path (+ "_RootMotionData")
    public float  lobbySize = 1f;                            // scale in the lobby
    public int    sizeType;                                  // 1..4, picks the battle camera position
}
