/*
 * Maps a BannerPosition value to the Java enum constant whose name matches its ToString text.
 */
using UnityEngine;

namespace Deema
{
    public static class BannerPositionExtension
    {
        public static AndroidJavaObject EnumToJava(this BannerPosition bannerPosition)
        {
            AndroidJavaClass enumJC = new AndroidJavaClass("angency.deema.sdk.BannerPosition");
            return enumJC.GetStatic<AndroidJavaObject>(bannerPosition.ToString());
        }
    }
}
