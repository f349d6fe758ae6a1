/*
 * Singleton that turns game actions into request packets: each Send method passes one Req command
 * and its arguments, in order, to SessionManager.SendPacket, and none returns a result.
 */
using NetworkCommon;

/// <summary>
/// 서버로 보내는 요청. 응답은 각 [ProtocolMethod] 핸들러로 돌아온다.
/// </summary>
public class NetworkFrame : Singleton<NetworkFrame>
{
    /// <summary>
    /// Own network id, sent first in the rank, revenge-match and leaver requests; if nothing
    /// assigns it, its default 0 is sent.
    /// </summary>
    public long nId = 0;

    /// <summary>
    /// Private constructor: Singleton&lt;T&gt;.Instance builds the object through
    /// Activator.CreateInstance with nonPublic set to true.
    /// </summary>
    private NetworkFrame() { }

    public void SendSellStone(long stoneUniqueID, int sellPrice)
    {
        SessionManager.Instance.SendPacket(eCommand.ReqSellStone, false, stoneUniqueID, sellPrice);
    }

    public void SendGetRandomStone(int stoneCount, int price)
    {
        SessionManager.Instance.SendPacket(eCommand.ReqGetRandomStone, false, stoneCount, price);
    }

    public void SendEquipStone(long gauntletUniqueID, long stoneUniqueID, int slot)
    {
        SessionManager.Instance.SendPacket(eCommand.ReqEquipStone, false, gauntletUniqueID, stoneUniqueID, slot);
    }

    public void SendUpgradeGauntlet(long gauntletUniqueID, int tableID, int upgradePrice)
    {
        SessionManager.Instance.SendPacket(eCommand.ReqUpgradeGauntlet, false, gauntletUniqueID, tableID, upgradePrice);
    }

    public void SendClearStage(int clearStage, int rewardGold, int rewardStone)
    {
        SessionManager.Instance.SendPacket(eCommand.ReqClearMap, false, clearStage, rewardGold, rewardStone);
    }

    public void SendSelectChar(int actorTableID)
    {
        SessionManager.Instance.SendPacket(eCommand.ReqSelectChar, false, actorTableID);
    }

    public void SendGetRankingInfo()
    {
        SessionManager.Instance.SendPacket(eCommand.ReqRankInfo, false, nId);
    }

    public void SendGetPlayerInfo(long playerNId)
    {
        SessionManager.Instance.SendPacket(eCommand.ReqGetPlayerInfo, false, playerNId);
    }

    public void SendReqRevengeMatch(long revengeNId)
    {
        // Sends the own nId and then the opponent's, so both ids travel in one request.
        SessionManager.Instance.SendPacket(eCommand.ReqRevengeMatch, false, nId, revengeNId);
    }

    public void SendReqLeaverGame()
    {
        SessionManager.Instance.SendPacket(eCommand.ReqLeaverGame, false, nId);
    }
}
