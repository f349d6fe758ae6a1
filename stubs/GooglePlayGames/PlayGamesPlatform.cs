// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): activating it makes it the Social platform.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool Activated { get; private set; }

        public static PlayGamesPlatform Instance { get; private set; }

        public static PlayGamesPlatform Activate()
        {
            Activated = true;
            Instance = new PlayGamesPlatform();
            return Instance;
        }
    }
}
