// Stand-in for the leaderboard service behind UnityEngine.Social: no service is reached; the
// request is recorded and logged.
namespace UnityEngine
{
    public static class Social
    {
        /// <summary>How many times the leaderboard was asked for.</summary>
        public static int LeaderboardRequests { get; private set; }

        public static void ShowLeaderboardUI()
        {
            LeaderboardRequests++;
            Debug.Log("leaderboard: shown");
        }
    }
}
