// Stand-in for the ad network: a request is recorded and logged, and no ad is ever shown.
using System.Collections.Generic;
using UnityEngine;

namespace Ads
{
    public static class AdNetwork
    {
        /// <summary>The placements interstitials were requested for, oldest first.</summary>
        public static readonly List<string> InterstitialRequests = new List<string>();

        public static void RequestInterstitial(string placement)
        {
            InterstitialRequests.Add(placement);
            Debug.Log("ads: interstitial requested for " + placement + ", none shown");
        }
    }
}
