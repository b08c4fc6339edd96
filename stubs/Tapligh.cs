// Stand-in for the Tapligh Unity SDK (rewarded video): plain, never answers.
using System;

namespace Tapligh
{
    public enum AdResult
    {
        NO_INTERNET_ACSSES, BAD_TOKEN_USED, NO_AD_READY, INTERNAL_ERROR, TOKEN_EXPIRED, AD_CLICKED,
        AD_IMAGE_CLOSED, AD_VIDEO_CLOSED_AFTER_FULL_VIEW, AD_VIDEO_CLOSED_ON_VIEW, SKIP_AND_CLICKED,
        SKIP_AND_CLOSED
    }

    public enum LoadErrorStatus
    {
        NO_INTERNET_ACCSSES, APP_NOT_FOUND, AD_UNIT_NOT_FOUND, AD_UNIT_DISABLED, AD_UNIT_NOT_READY,
        INTERNAL_ERROR, NO_AD_READY
    }

    public static class Reward
    {
        public static Action<AdResult, string> OnAdListener;
        public static Action<string> OnRewardReadyListener;
        public static Action<string, string> OnLoadReadyListener;
        public static Action<string, LoadErrorStatus> OnLoadErrorListener;

        /// <summary>
        /// The token and testMode arguments are ignored.
        /// </summary>
        public static void Initialize(string token, bool testMode) { }
        public static void LoadAd(string unitCode) { }
        public static void ShowAd(string unitCode) { }
    }
}
