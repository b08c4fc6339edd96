/*
 * Fluent builder over a Java banner builder. Each setter replaces the held builder with the Java
 * call's return value and returns this wrapper for chaining. Build creates the Java banner and
 * attaches it to the Banner made in the constructor.
 */
using UnityEngine;

namespace Deema
{
    public class BuilderBanner
    {
        private AndroidJavaObject bannerBuilder;
        private Banner banner;
        public BuilderBanner(AndroidJavaObject activity, AndroidJavaObject _builder)
        {
            bannerBuilder = _builder;
            bannerBuilder = bannerBuilder.Call<AndroidJavaObject>("setActivity", activity);
            banner = new Banner(activity);
        }

        public BuilderBanner SetPlacementId(string id)
        {
            bannerBuilder = bannerBuilder.Call<AndroidJavaObject>("setPlacementId", id);
            return this;
        }

        public BuilderBanner SetBannerPosition(BannerPosition bannerPosition)
        {
            bannerBuilder = bannerBuilder.Call<AndroidJavaObject>("setBannerPosition", bannerPosition.EnumToJava());
            return this;
        }

        public Banner Build()
        {
            // Calling Build again returns the same Banner with its Java object replaced.
            banner.bannerObject = bannerBuilder.Call<AndroidJavaObject>("build");
            return banner;
        }
    }
}
