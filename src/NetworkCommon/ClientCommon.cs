/*
 * Declares the data records and the request and response packets that client and server exchange.
 * Every field is public. The reflection serializer in PacketConverter writes and reads the fields
 * in the order GetFields returns them. Adding, removing or reordering a field therefore changes
 * the byte layout, and both sides must change together.
 */
using System;
using NetworkCommon;

namespace NetworkCommon
{
#region 데이터 정의
[Serializable]
public class UserInfo
{
	public long nId;
	public string name;
	public int gold;
	public int gem;
	public int exp;
	public Int16 level;
	public int actorTableID;
	public int lastClearMap;
	public bool tutorialClear;
}

[Serializable]
public class CharacterInfo
{
	public long uniqueID;
	public int tableID;
}

[Serializable]
public class GauntletInfo
{
	public long uniqueID;
	public int tableID;
	public long equipCharacter;
}

[Serializable]
public class StoneInfo
{
	public long uniqueID;
	public int tableID;
	public long equipGauntletID;
	public int slot;
	public int stack;
}

[Serializable]
public class RankingInfo
{
	public long nId;
	public int rn;
	public int rank;
	public string name;
	public int actorTableID;
	public int point;
	public int win;
	public int lose;
}

public class BattleGauntletInfo
{
	public int gauntletID;
	public int leftIstone;
	public int rightIstone;
	/// <summary>
	/// Always allocated with 10 slots, so a newly built instance writes a length and count of 10
	/// followed by forty bytes of ints. A decoded instance is sized from the stream instead,
	/// because decoding skips this initializer.
	/// </summary>
	public int[] stoneIDs = new int[10];
}
#endregion

#region Client to Server (Req)
[Serializable]
public class Pack_Login : IPacket
{
	public string msg;
	/// <summary>
	/// Nested object: if it is null, it is still written, as an instance whose fields all hold
	/// default values.
	/// </summary>
	public UserInfo userinfo;
}

public class Pack_SetUserInfo : IPacket
{ // Req_SetUserInfo
	/// <summary>
	/// Starts empty so that a new packet encodes zero-length strings. The encoder writes a null
	/// string field in that same empty form.
	/// </summary>
	public string nId = string.Empty;
	public string userName = string.Empty;
}

public class Pack_ReqReadyGame : IPacket
{
	public int actorTableID;
	public int rank;
	public int point;
	public int percent;

	public BattleGauntletInfo battleGauntletInfo;
}

public class Pack_GetTotalInfo : IPacket
{
	public CharacterInfo[] chars;
	public GauntletInfo[] gauntlets;
	public StoneInfo[] stones;
}

public class Pack_GetRandomStone : IPacket
{
	public StoneInfo stone;
	public int gold;
}

public class Pack_SellStone : IPacket
{
	public long deleteUniqueID;
	public int gold;
}

public class Pack_EquipStone : IPacket
{
	public StoneInfo stone;
	public long deleteUniqueID;
	public long overwriteUniqueID;
}

public class Pack_UpgradeGauntlet : IPacket
{
	public GauntletInfo gauntlet;
	public int gold;
}

public class Pack_ClearStage : IPacket
{
	public int lastClearMap;
	public int gold;
	public StoneInfo stone;
}

public class Pack_SelectChar : IPacket
{ // Req_SetSelectChar
	public int actorTableID;
}

public class Pack_PvPResult : IPacket
{ // Req_PvPResult
	public int gold;
}
#endregion

#region Server to Client (Res)
public class Pack_GameInUserInfo : IPacket
{
	/// <summary>
	/// Each byte field takes exactly one byte on the wire.
	/// </summary>
	public byte Index;
	public byte map;
	public int actorTableID;
	public int rank;
	public int point;
	public int percent;

	public BattleGauntletInfo battleGauntletInfo;

	public string nId = string.Empty;
	public string userName = string.Empty;
}

public class Pack_GameOutUserInfo : IPacket
{
	public string nId = string.Empty;
}

public class Pack_CalcLatency : IPacket
{
	public int timestamp;
}

public class Pack_RankingInfo : IPacket
{
	public RankingInfo[] ranklist;
	public int myRank;
	public int myPoint;
	public int myWin;
	public int myLose;
}

public class Pack_PlayerInfo : IPacket
{
	public StoneInfo[] stones;
}
#endregion
}
