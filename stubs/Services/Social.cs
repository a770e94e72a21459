// Stand-in for the leaderboard service behind UnityEngine.Social: no service is reached; the
// request is logged.
namespace UnityEngine
{
    public static class Social
    {
        public static void ShowLeaderboardUI()
        {
            Debug.Log("leaderboard: shown");
        }
    }
}
