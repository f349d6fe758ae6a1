namespace NetworkCommon
{
    /// <summary>
    /// Packet command (PacketHeader.Cmd). Underlying type short: ProtocolMethodAttribute unboxes it with (short).
    /// Req : Client to Server, Ack : Server to Client, RelayPacket : Client to Client through the server.
    /// </summary>
    public enum eCommand : short
    {
        // 0 is left unused so a zeroed header matches no command.

        #region Login / User
        AckLogin = 1,
        AckGetTotalInfo,
        AckRankInfo,
        AckGetPlayerInfo,
        ReqLogin,
        ReqGetTotalInfo,
        ReqRankInfo,
        ReqGetPlayerInfo,
        #endregion

        #region Item
        AckGetRandomStone,
        AckSellStone,
        AckEquipStone,
        AckUpgradeGauntlet,
        AckClearMap,
        AckSelectChar,
        ReqGetRandomStone,
        ReqSellStone,
        ReqEquipStone,
        ReqUpgradeGauntlet,
        ReqClearMap,
        ReqSelectChar,
        #endregion

        #region Matching
        ReqReadyGame,
        AckReadyGame,
        ReqReadyCancel,
        AckReadyCancel,
        GameInUser,
        GameOutUser,
        BattleStart,
        ReqGameResult,
        AckGameResult,
        ReqRevengeMatch,
        ReqLeaverGame,
        #endregion

        #region Relay (Client to Client)
        RelayPacketEnterGame,
        RelayPacketOrderDecision,
        RelayPacketChatIcon,
        RelayPacketCmdAction,
        RelayPacketCmdAttack,
        RelayPacketCmdDefence,
        RelayPacketCmdUseSkill,
        RelayPacketSkillActive,
        RelayPacketPassiveSkill,
        RelayPacketPreDamageSync,
        RelayPacketDamageSync,
        RelayPacketDamageSyncEnter,
        RelayPacketTimingResult,
        RelayPacketChangeTurn,
        #endregion
    }
}
