// Stand-in for the Chartboost ad plugin: no ad is ever shown; caching and showing only log.
using UnityEngine;

namespace Chartboost
{
    public static class CBBinding
    {
        /// <summary>
        /// Ignores appId and appSignature and starts nothing, where the Chartboost plugin starts
        /// its session with them.
        /// </summary>
        public static void init(string appId, string appSignature)
        {
        }

        public static void cacheInterstitial(string location)
        {
            Debug.Log("Chartboost interstitial not cached: " + location);
        }

        public static void showInterstitial(string location)
        {
            Debug.Log("Chartboost interstitial not shown: " + location);
        }

        public static void cacheMoreApps()
        {
            Debug.Log("Chartboost more apps not cached");
        }

        public static void showMoreApps()
        {
            Debug.Log("Chartboost more apps not shown");
        }

        public static bool isImpressionVisible()
        {
            return false;
        }

        public static bool onBackPressed()
        {
            return false;
        }
    }
}

public static class CBEventListener
{
    public static string lastInterstitial;
}
