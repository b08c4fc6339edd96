/*
 * Wraps a built Java video ad; each method posts the matching Java call to the activity's UI
 * thread through runOnUiThread. videoObject must be set by BuilderVideo.Build before any of these
 * methods run.
 */
using UnityEngine;

namespace Deema
{
    public class Video
    {
        public AndroidJavaObject videoObject;
        public AndroidJavaObject currentActivity;
        public Video(AndroidJavaObject _activity)
        {
            currentActivity = _activity;
        }
        public void Show()
        {
            currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() => videoObject.Call("show")));
        }

        public void ShowFromCache()
        {
            currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() => videoObject.Call("showFromCache")));
        }

        public void Play()
        {
            currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() => videoObject.Call("play")));
        }
    }
}
