using Ads;
using UnityEngine;

namespace ZendaRa
{
    public enum AdsPosition
    {
        GameEnd
    }

    /// <summary>
    /// The outside services: the leaderboard and the ad network.
    /// </summary>
    public class PluginManager : Singleton<PluginManager>
    {
        public void ShowLeaderBoard()
        {
            Social.ShowLeaderboardUI();
        }

        public void RequestInterstitial(AdsPosition position)
        {
            AdNetwork.RequestInterstitial(position.ToString());
        }
    }
}
