// Stand-in for the Google Play Games plugin's GooglePlayGames.PlayGamesPlatform (plugin not rebuilt):
// a sign-in service that is never signed in; SignOut does nothing but count.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public int SignOutCount { get; private set; }

        public bool IsAuthenticated() => false;

        public void SignOut() { SignOutCount++; }
    }
}
