/*
 * Wraps a Java banner object that BuilderBanner.Build supplies. Show posts the Java show call onto
 * the Android UI thread and stores the error delegate. OnErrorBanner wraps incoming error text in
 * an Exception and passes it to that delegate, or only logs when none is stored.
 */
using System;
using UnityEngine;

namespace Deema
{
    public class Banner : MonoBehaviour
    {
        public delegate void ErrorDeemaBannerListenerDelegate(Exception ex);
        private static ErrorDeemaBannerListenerDelegate _errorCallback;
        public AndroidJavaObject bannerObject;
        public AndroidJavaObject currentActivity;

        public Banner(AndroidJavaObject _activity)
        {
            currentActivity = _activity;
        }

        public void Show(ErrorDeemaBannerListenerDelegate ecallback)
        {
            // The field is static, so the delegate from the latest Show call serves every Banner
            // instance.
            _errorCallback = ecallback;
            currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                // bannerObject stays null until BuilderBanner.Build assigns it, so Show and
                // IsShowing need Build first.
                bannerObject.Call("show");
            }));
        }

        public bool IsShowing()
        {
            return bannerObject.Call<bool>("isShowing");
        }

        public void OnErrorBanner(string error)
        {
            if (_errorCallback != null)
            {
                _errorCallback(new Exception(error));
            }
            else
            {
                Debug.Log("DeemaSDKLog-->  _errorCallback is null");
            }
        }
    }
}
