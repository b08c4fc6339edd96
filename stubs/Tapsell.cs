// Stand-in for the Tapsell Unity SDK (TapsellSDK.Tapsell): plain, never answers. Built into Game (see Game.csproj), next to its models in src/TapsellSDK.
using System;

namespace TapsellSDK
{
    public class Tapsell
    {
        public static void initialize(string key) { }

        public static void setRewardListener(Action<TapsellAdFinishedResult> listener) { }

        public static void requestAd(string zoneId, bool cached, Action<TapsellAd> onAdAvailable,
            Action<string> onNoAdAvailable, Action<TapsellError> onError, Action<string> onNoNetwork,
            Action<TapsellAd> onExpiring) { }

        public static void showAd(TapsellAd ad, TapsellShowOptions options) { }
    }
}
