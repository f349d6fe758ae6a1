// Stand-in for the game's server: the state it keeps in memory (users, their gauntlets and stones).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetworkCommon;

namespace GameServer
{
    public class User
    {
        public string password;
        public int point;
        public int win;
        public int lose;
        public UserInfo info = new UserInfo();
        public List<GauntletInfo> gauntlets = new List<GauntletInfo>();
        public List<StoneInfo> stones = new List<StoneInfo>();
    }

    public class World
    {
        readonly Dictionary<string, User> users = new Dictionary<string, User>();

        // The one player waiting for an opponent, if any.
        public ClientSession waiting;
        long nextId = 1000;

        // Stone ids in table order: a draw picks one of the first stoneCount the client names.
        public readonly int[] stoneTableIDs = File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "THStoneListTable.txt"))
            .Skip(1).Where(l => l.Length > 0).Select(l => int.Parse(l.Split('\t')[0])).ToArray();

        public readonly System.Random random;

        public World(int seed)
        {
            random = seed != 0 ? new System.Random(seed) : new System.Random();
        }

        public long NewId()
        {
            return ++nextId;
        }

        public User FindUser(long nId)
        {
            return users.Values.FirstOrDefault(u => u.info.nId == nId);
        }

        // Best points first, then the earliest user.
        public List<User> Ranking()
        {
            return users.Values.OrderByDescending(u => u.point).ThenBy(u => u.info.nId).ToList();
        }

        // The user of that name; a new name makes a new user with a new game. Null for a wrong password.
        public User Login(string name, string password)
        {
            User user;
            if (users.TryGetValue(name, out user))
                return user.password == password ? user : null;

            user = new User();
            user.password = password;
            user.info.nId = NewId();
            user.info.name = name;
            user.info.gold = 2000;
            user.info.lastClearMap = 100;
            user.info.actorTableID = 1;
            GauntletInfo gauntlet = new GauntletInfo();
            gauntlet.uniqueID = NewId();
            gauntlet.tableID = 1;
            gauntlet.equipCharacter = user.info.nId;
            user.gauntlets.Add(gauntlet);
            users.Add(name, user);
            return user;
        }
    }
}
