// Stand-in for the Rayka ad plugin (raykaadplugin.AdPlugin): plain, never answers.
namespace raykaadplugin
{
    public class AdPlugin
    {
        /// <summary>The callbacks the plugin would call; src/RaykaCallbacks.cs implements them.</summary>
        public interface AdCallback
        {
            void onVideoFail();
            void onVideoReady();
            void onVideoResult(bool state);
            void onVideoClick();
            void onVideoRequest();
            void onVideoStart();
            void onPopupClick();
            void onPopupClose();
            void onPopupFail();
            void onPopupReady();
            void onPopupRequest();
            void onPopupShow();
        }

        public void initializeAd(AdCallback callback) { }
        public void cacheVideo(string zoneId) { }
        public void showVideo(string zoneId) { }
    }
}
