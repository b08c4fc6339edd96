/*
 * Configures a Java video-ad builder through chained setters and returns a Video that holds the
 * built Java object. SetVideoCallback stores the delegates in static fields and also passes them
 * to the Java builder, wrapped in an OnVideoCallback proxy. The public On* methods take string
 * arguments, look up the static delegates and invoke them. Because those fields are static, the
 * component added in DeemaSDK.Awake reads the delegates set on whichever builder instance was
 * configured last.
 */
using System;
using UnityEngine;

namespace Deema
{
    public class BuilderVideo : MonoBehaviour
    {
        private static OnVideoReadyDelegate _onVideoReadyCallback;
        private static OnVideoErrorCallbackDelegate _onVideoErrorCallback;
        private static OnVideoClickCallbackDelegate _onVideoClickCallback;
        private static OnVideoDismissDelegate _onVideoDismissCallback;
        private static OnVideoCompleteDelegate _onVideoCompleteCallback;
       
        /// <summary>
        /// Each setter reassigns this field with the Java call's return value, so the next call
        /// acts on whatever builder the previous call returned.
        /// </summary>
        private AndroidJavaObject videoBuilder;
        private Video video;
        public BuilderVideo(AndroidJavaObject activity, AndroidJavaObject _builder)
        {
            videoBuilder = _builder;
            videoBuilder = videoBuilder.Call<AndroidJavaObject>("setActivity", activity);
            video = new Video(activity);
        }


        public BuilderVideo SetPlacementId(string id)
        {
            videoBuilder = videoBuilder.Call<AndroidJavaObject>("setPlacementId", id);
            return this;
        }

        public BuilderVideo SetAutoPlay(bool autoplay)
        {
            videoBuilder = videoBuilder.Call<AndroidJavaObject>("setAutoPlay", autoplay);

            return this;
        }

       

        /// <summary>
        /// Only the complete callback is required, while error and ready default to null. Passing
        /// null clears any delegate stored by an earlier call, because the static fields are
        /// overwritten each time.
        /// </summary>
        public BuilderVideo SetVideoCallback(
           OnVideoCompleteDelegate videoCompleteCallback,
           OnVideoErrorCallbackDelegate ecallback= null,
           OnVideoReadyDelegate videoReady = null)
        {

            // We assign the coressponding callbacks
            _onVideoReadyCallback = videoReady;
            _onVideoErrorCallback = ecallback;          
            _onVideoCompleteCallback = videoCompleteCallback;
            videoBuilder = videoBuilder.Call<AndroidJavaObject>(
                    "setCallBack",
                    new OnVideoCallback(videoReady,ecallback, videoCompleteCallback)
            );
            return this;
        }

        public Video Build()
        {
            // The Video instance is created in the constructor, so repeated Build calls return the
            // same object with its videoObject replaced.
            video.videoObject = videoBuilder.Call<AndroidJavaObject>("build");
            return video;
        }

        public delegate void OnVideoReadyDelegate();
        public void OnVideoReady()
        {
            if (_onVideoReadyCallback == null)
            {
                Debug.LogError("DeemaSDKLog :: Unity:: onVideoReady in Builder Video Creashed !!!!");
                return;
            }

            _onVideoReadyCallback();
        }


        public delegate void OnVideoErrorCallbackDelegate(Exception ex);
        /// <summary>
        /// The error text arrives as a string and is wrapped in an Exception, so the delegate gets
        /// the same signature the other error callbacks use.
        /// </summary>
        public void OnError(string error)
        {
            if (_onVideoErrorCallback == null)
            {
                Debug.LogError("DeemaSDKLog :: Unity:: OnError in Builder Video Creashed !!!!");
                return;
            }

            Exception exception = new Exception(message: error);
            _onVideoErrorCallback(ex: exception);
        }


        public delegate void OnVideoDismissDelegate();
        public void OnVideoDismiss()
        {
            if (_onVideoDismissCallback == null)
            {
                Debug.LogError("DeemaSDKLog :: Unity:: OnVideoDismiss in Builder Video Creashed !!!!");
                return;
            }

            _onVideoDismissCallback();
        }


        public delegate void OnVideoCompleteDelegate(bool onCompleted);
        public void OnCompleteVideo(string onCompleted)
        {
            if (_onVideoCompleteCallback == null)
            {
                Debug.LogError("DeemaSDKLog :: Unity:: OnCompleteVideo in Builder Video Creashed !!!!");
            }

            // Only the exact lowercase string "true" counts as completed, so "True", "1" or null
            // all map to false.
            bool complete = onCompleted == "true" ? true : false;

            _onVideoCompleteCallback(complete);

        }

        public delegate void OnVideoClickCallbackDelegate();
        public void OnVideoClick()
        {
            if (_onVideoClickCallback == null)
            {
                Debug.LogError("DeemaSDKLog :: Unity:: OnVideoClick in Builder Video Creashed !!!!");
                return;
            }

            _onVideoClickCallback();
        }

   
    }
}
