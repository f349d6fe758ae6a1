// Stand-in for Unity's Social API (the Google Play Games platform behind it): the sign-in answers success;
// unlocked achievements are kept in a file under the data folder, as the platform keeps them for the player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class LocalUser
    {
        public bool authenticated { get; private set; }

        public string userName { get { return "Player"; } }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }

    public static class Social
    {
        static readonly LocalUser user = new LocalUser();

        public static LocalUser localUser { get { return user; } }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "achievements.txt"); } }

        public static string[] UnlockedAchievements
        {
            get { return File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0]; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok && progress >= 100.0 && !UnlockedAchievements.Contains(achievementID))
                File.AppendAllLines(FilePath, new[] { achievementID });
            if (callback != null) callback(ok);
        }

        public static void ShowAchievementsUI()
        {
            Console.WriteLine("Achievements unlocked: " + string.Join(", ", UnlockedAchievements));
        }
    }
}
