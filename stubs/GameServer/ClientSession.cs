// Stand-in for the game's server: one connected client. Requests reach the [ProtocolMethod] handlers
// below through the game's own MessageListener; each answers with the packet the client's handler reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using NetworkCommon;

namespace GameServer
{
    public class ClientSession : IMessageListener
    {
        readonly World world;
        readonly TcpClient client;
        readonly NetworkStream stream;
        User user;
        Pack_ReqReadyGame ready;
        ClientSession opponent;

        public MessageListener Listener { get; private set; }

        public ClientSession(World world, TcpClient client)
        {
            this.world = world;
            this.client = client;
            stream = client.GetStream();
            Listener = new MessageListener(this);
        }

        public void Run()
        {
            byte[] header = new byte[NetworkDefines.HeaderSize];
            try
            {
                while (Read(header, 0))
                {
                    byte[] data = new byte[NetworkDefines.HeaderSize + BitConverter.ToInt16(header, 3)];
                    Buffer.BlockCopy(header, 0, data, 0, header.Length);
                    if (!Read(data, header.Length))
                        break;

                    PacketMessage message = new PacketMessage(data, 0, data.Length);
                    lock (world)
                    {
                        // relayed packets go as they are to the other player
                        if (((eCommand)message.Header.Cmd).ToString().StartsWith("RelayPacket"))
                        {
                            if (opponent != null)
                                opponent.Write(data);
                        }
                        else
                        {
                            Listener.Invoke(message.Header, message.Body);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Client closed: " + e.Message);
            }
            lock (world)
            {
                if (world.waiting == this)
                    world.waiting = null;
            }
            Listener.Finalization();
            client.Close();
        }

        bool Read(byte[] buffer, int offset)
        {
            while (offset < buffer.Length)
            {
                int n = stream.Read(buffer, offset, buffer.Length - offset);
                if (n <= 0)
                    return false;
                offset += n;
            }
            return true;
        }

        void Send(eCommand cmd, params object[] args)
        {
            byte[] body = PacketHelper.ToBytes(args);
            byte[] data = new byte[NetworkDefines.HeaderSize + body.Length];
            Buffer.BlockCopy(BitConverter.GetBytes((short)cmd), 0, data, 0, 2);
            Buffer.BlockCopy(BitConverter.GetBytes((short)body.Length), 0, data, 3, 2);
            Buffer.BlockCopy(body, 0, data, NetworkDefines.HeaderSize, body.Length);
            Write(data);
        }

        void Write(byte[] data)
        {
            lock (stream)
                stream.Write(data, 0, data.Length);
        }

        StoneInfo FindStone(long uniqueID)
        {
            return user.stones.FirstOrDefault(s => s.uniqueID == uniqueID);
        }

        // One more of a stone in the inventory: a stack grows, or a new stone (always new when equipping).
        StoneInfo AddStone(int tableID, bool equip)
        {
            StoneInfo stone = equip ? null : user.stones.FirstOrDefault(s => s.tableID == tableID && s.equipGauntletID == 0);
            if (stone != null)
            {
                stone.stack++;
                return stone;
            }
            stone = new StoneInfo();
            stone.uniqueID = world.NewId();
            stone.tableID = tableID;
            stone.stack = 1;
            user.stones.Add(stone);
            return stone;
        }

        [ProtocolMethod(eCommand.ReqLogin, eMethodSequence.First)]
        void OnReqLogin(string userName, string password)
        {
            user = world.Login(userName, password);
            if (user == null)
            {
                Console.WriteLine("Login refused: " + userName);
                client.Close();
                return;
            }
            Pack_Login pack = new Pack_Login();
            pack.msg = "ok";
            pack.userinfo = user.info;
            Send(eCommand.AckLogin, pack);
        }

        [ProtocolMethod(eCommand.ReqGetTotalInfo, eMethodSequence.First)]
        void OnReqGetTotalInfo(long nId)
        {
            Pack_GetTotalInfo pack = new Pack_GetTotalInfo();
            pack.chars = new CharacterInfo[0];
            pack.gauntlets = user.gauntlets.ToArray();
            pack.stones = user.stones.ToArray();
            Send(eCommand.AckGetTotalInfo, pack);
        }

        [ProtocolMethod(eCommand.ReqSelectChar, eMethodSequence.First)]
        void OnReqSelectChar(int actorTableID)
        {
            user.info.actorTableID = actorTableID;
            Pack_SelectChar pack = new Pack_SelectChar();
            pack.actorTableID = actorTableID;
            Send(eCommand.AckSelectChar, pack);
        }

        [ProtocolMethod(eCommand.ReqGetRandomStone, eMethodSequence.First)]
        void OnReqGetRandomStone(int stoneCount, int price)
        {
            user.info.gold -= price;
            Pack_GetRandomStone pack = new Pack_GetRandomStone();
            pack.stone = AddStone(world.stoneTableIDs[world.random.Next(Math.Min(stoneCount, world.stoneTableIDs.Length))], false);
            pack.gold = user.info.gold;
            Send(eCommand.AckGetRandomStone, pack);
        }

        [ProtocolMethod(eCommand.ReqSellStone, eMethodSequence.First)]
        void OnReqSellStone(long stoneUniqueID, int sellPrice)
        {
            StoneInfo stone = FindStone(stoneUniqueID);
            Pack_SellStone pack = new Pack_SellStone();
            if (stone != null)
            {
                if (--stone.stack < 1)
                    user.stones.Remove(stone);
                user.info.gold += sellPrice;
                pack.deleteUniqueID = stoneUniqueID;
            }
            pack.gold = user.info.gold;
            Send(eCommand.AckSellStone, pack);
        }

        [ProtocolMethod(eCommand.ReqEquipStone, eMethodSequence.First)]
        void OnReqEquipStone(long gauntletUniqueID, long stoneUniqueID, int slot)
        {
            StoneInfo source = FindStone(stoneUniqueID);
            if (source == null)
                return;

            Pack_EquipStone pack = new Pack_EquipStone();
            StoneInfo equiped = user.stones.FirstOrDefault(s => s.equipGauntletID == gauntletUniqueID && s.slot == slot);
            if (equiped != null)
            {
                pack.overwriteUniqueID = equiped.uniqueID;
                equiped.equipGauntletID = 0;
                equiped.slot = 0;
                StoneInfo stack = user.stones.FirstOrDefault(s => s != equiped && s.tableID == equiped.tableID && s.equipGauntletID == 0);
                if (stack != null && slot < 99)
                {
                    stack.stack++;
                    user.stones.Remove(equiped);
                }
            }

            if (source.stack > 1)
            {
                source.stack--;
                pack.deleteUniqueID = stoneUniqueID;
                source = AddStone(source.tableID, true);
            }
            source.equipGauntletID = gauntletUniqueID;
            source.slot = slot;
            pack.stone = source;
            Send(eCommand.AckEquipStone, pack);
        }

        [ProtocolMethod(eCommand.ReqUpgradeGauntlet, eMethodSequence.First)]
        void OnReqUpgradeGauntlet(long gauntletUniqueID, int tableID, int upgradePrice)
        {
            GauntletInfo gauntlet = user.gauntlets.First(g => g.uniqueID == gauntletUniqueID);
            gauntlet.tableID = tableID;
            user.info.gold -= upgradePrice;
            Pack_UpgradeGauntlet pack = new Pack_UpgradeGauntlet();
            pack.gauntlet = gauntlet;
            pack.gold = user.info.gold;
            Send(eCommand.AckUpgradeGauntlet, pack);
        }

        [ProtocolMethod(eCommand.ReqClearMap, eMethodSequence.First)]
        void OnReqClearMap(int clearStage, int rewardGold, int rewardStone)
        {
            Pack_ClearStage pack = new Pack_ClearStage();
            user.info.gold += rewardGold;
            pack.gold = user.info.gold;
            pack.stone = new StoneInfo();
            if (user.info.lastClearMap < clearStage)
            {
                user.info.lastClearMap = clearStage;
                pack.lastClearMap = clearStage;
                if (rewardStone > 0)
                    pack.stone = AddStone(rewardStone, false);
            }
            Send(eCommand.AckClearMap, pack);
        }
    
        [ProtocolMethod(eCommand.ReqRankInfo, eMethodSequence.First)]
        void OnReqRankInfo(long nId)
        {
            List<User> ranking = world.Ranking();
            Pack_RankingInfo pack = new Pack_RankingInfo();
            pack.ranklist = ranking.Take(7).Select((u, i) => new RankingInfo
            {
                nId = u.info.nId, rn = i + 1, rank = i + 1, name = u.info.name,
                actorTableID = u.info.actorTableID, point = u.point, win = u.win, lose = u.lose
            }).ToArray();
            pack.myRank = ranking.IndexOf(user) + 1;
            pack.myPoint = user.point;
            pack.myWin = user.win;
            pack.myLose = user.lose;
            Send(eCommand.AckRankInfo, pack);
        }

        [ProtocolMethod(eCommand.ReqGetPlayerInfo, eMethodSequence.First)]
        void OnReqGetPlayerInfo(long nId)
        {
            User player = world.FindUser(nId);
            Pack_PlayerInfo pack = new Pack_PlayerInfo();
            pack.stones = player == null ? new StoneInfo[0] : player.stones.Where(s => s.equipGauntletID != 0).ToArray();
            Send(eCommand.AckGetPlayerInfo, pack);
        }

        // Two players ready make a match.
        [ProtocolMethod(eCommand.ReqReadyGame, eMethodSequence.First)]
        void OnReqReadyGame(Pack_ReqReadyGame pack)
        {
            ready = pack;
            opponent = null;
            Send(eCommand.AckReadyGame);

            ClientSession other = world.waiting;
            if (other == null || other == this)
            {
                world.waiting = this;
                return;
            }
            world.waiting = null;
            Match(other);
        }

        // Each hears of the other (GameInUser), and the battle starts once both have had the time to see the match.
        void Match(ClientSession other)
        {
            opponent = other;
            other.opponent = this;
            byte map = (byte)(world.random.Next(2) + 1);
            Send(eCommand.GameInUser, other.InUserInfo(map));
            other.Send(eCommand.GameInUser, InUserInfo(map));
            new Timer(state =>
            {
                lock (world)
                {
                    Send(eCommand.BattleStart);
                    other.Send(eCommand.BattleStart);
                }
            }, null, 7000, Timeout.Infinite);
        }

        Pack_GameInUserInfo InUserInfo(byte map)
        {
            Pack_GameInUserInfo info = new Pack_GameInUserInfo();
            info.map = map;
            info.actorTableID = ready.actorTableID;
            info.rank = ready.rank;
            info.point = ready.point;
            info.percent = ready.percent;
            info.battleGauntletInfo = ready.battleGauntletInfo;
            info.nId = user.info.nId.ToString();
            info.userName = user.info.name;
            return info;
        }

        // The end of a versus battle as the player saw it: points and gold as the result screen shows them
        // (a user without points counts from 500).
        [ProtocolMethod(eCommand.ReqGameResult, eMethodSequence.First)]
        void OnReqGameResult(bool win)
        {
            if (user.point == 0)
                user.point = 500;
            if (win)
            {
                user.win++;
                user.point += 10;
                user.info.gold += 2000;
            }
            else
            {
                user.lose++;
                user.point -= 5;
                user.info.gold += 1500;
            }
            Send(eCommand.AckGameResult, user.info.gold, user.point);
        }

        // The loser of a game asks for a rematch: while the opponent has not left, both are matched again.
        [ProtocolMethod(eCommand.ReqRevengeMatch, eMethodSequence.First)]
        void OnReqRevengeMatch(long nId, long revengeNId)
        {
            if (opponent != null)
                Match(opponent);
        }

        // The player leaves the finished game: the opponent hears of it (GameOutUser).
        [ProtocolMethod(eCommand.ReqLeaverGame, eMethodSequence.First)]
        void OnReqLeaverGame(long nId)
        {
            if (opponent != null)
            {
                Pack_GameOutUserInfo pack = new Pack_GameOutUserInfo();
                pack.nId = user.info.nId.ToString();
                opponent.Send(eCommand.GameOutUser, pack);
                opponent.opponent = null;
            }
            opponent = null;
        }

        [ProtocolMethod(eCommand.ReqReadyCancel, eMethodSequence.First)]
        void OnReqReadyCancel()
        {
            if (world.waiting == this)
                world.waiting = null;
            Send(eCommand.AckReadyCancel);
        }
    }
}
