/*
 * Data classes and option codes for the Tapsell ad SDK. The error, ad and finished-result records
 * are marked Serializable so Unity's serializer can fill their public fields. The rest are integer
 * codes for rotation, gravity and banner size.
 */
using System;

namespace TapsellSDK
{
    [Serializable]
    public class TapsellError
    {
        public string error;
        public string zoneId;
    }

    [Serializable]
    public class TapsellAd
    {
        public string adId;
        public string zoneId;
    }

    [Serializable]
    public class TapsellAdFinishedResult
    {
        public string adId;
        public string zoneId;
        /// <summary>
        /// completed and rewarded are independent flags, so a result can carry either one without
        /// the other.
        /// </summary>
        public bool completed;
        public bool rewarded;
    }

    public class TapsellShowOptions
    {
        public static int ROTATION_LOCKED_PORTRAIT = 1;
        public static int ROTATION_LOCKED_LANDSCAPE = 2;
        public static int ROTATION_UNLOCKED = 3;
        public static int ROTATION_LOCKED_REVERSED_PORTRAIT = 4;
        public static int ROTATION_LOCKED_REVERSED_LANDSCAPE = 5;

        /// <summary>
        /// A new options object defaults to unlocked rotation with the back button enabled, and
        /// with immersive mode and the dialog turned off.
        /// </summary>
        public int rotationMode = ROTATION_UNLOCKED;
        public bool backDisabled = false;
        public bool immersiveMode = false;
        public bool showDialog = false;
    }

    public class Gravity
    {
        public static int TOP = 1;
        public static int BOTTOM = 2;
        public static int LEFT = 3;
        public static int RIGHT = 4;
        public static int CENTER = 5;
    }

    public class BannerType
    {
        public static int BANNER_320x50 = 1;
        public static int BANNER_320x100 = 2;
        public static int BANNER_250x250 = 3;
        public static int BANNER_300x250 = 4;
    }
}
