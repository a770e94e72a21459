// Stand-in for the ad network: a request is logged, and no ad is ever shown.
using UnityEngine;

namespace Ads
{
    public static class AdNetwork
    {
        public static void RequestInterstitial(string placement)
        {
            Debug.Log("ads: interstitial requested for " + placement + ", none shown");
        }
    }
}
