// Stand-in for the Chartboost ad SDK: no ad network is reached. It caches an interstitial when asked,
// raises the events that an SDK raises (cached, asked whether to display, displayed), and "shows"
// one by printing `ad interstitial shown at LOCATION`.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
    public enum CBImpressionError { Internal, NoAdFound }

    public sealed class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");
        readonly string name;
        CBLocation(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public static class Chartboost
    {
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;

        static bool autoCache;
        static readonly HashSet<CBLocation> cached = new HashSet<CBLocation>();

        public static void setAutoCacheAds(bool autoCacheAds) { autoCache = autoCacheAds; }

        public static void cacheInterstitial(CBLocation location)
        {
            if (cached.Add(location) && didCacheInterstitial != null) didCacheInterstitial(location);
        }

        public static bool hasInterstitial(CBLocation location) { return cached.Contains(location); }

        public static void showInterstitial(CBLocation location)
        {
            if (!cached.Contains(location)) return;
            if (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(location)) return;
            cached.Remove(location);
            UnityEngine.Engine.Print("ad interstitial shown at " + location);
            if (didDisplayInterstitial != null) didDisplayInterstitial(location);
            if (autoCache) cacheInterstitial(location);
        }
    }
}
