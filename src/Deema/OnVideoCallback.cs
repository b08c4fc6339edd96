/*
 * Proxy for the Java video listener interface that forwards each Java event to the matching
 * BuilderVideo delegate. The constructor receives the ready, error and complete delegates. Each
 * handler checks its delegate for null before calling it, so an event with no delegate is simply
 * dropped.
 */
using System;
using UnityEngine;

namespace Deema
{
    public class OnVideoCallback : AndroidJavaProxy
    {
        private BuilderVideo.OnVideoErrorCallbackDelegate ecallback;
        private BuilderVideo.OnVideoClickCallbackDelegate videoclickcallback;

        private BuilderVideo.OnVideoCompleteDelegate videoCompletecallback;

        private BuilderVideo.OnVideoDismissDelegate dismissCallback;
        private BuilderVideo.OnVideoReadyDelegate videoReadyCallback;


        public OnVideoCallback(BuilderVideo.OnVideoReadyDelegate videoReady,
            BuilderVideo.OnVideoErrorCallbackDelegate ecallback, 
            BuilderVideo.OnVideoCompleteDelegate videoCompletecallback
            )
            : base("angency.deema.sdk.DeemaVideoListener")
        {
            videoReadyCallback = videoReady;
            this.ecallback = ecallback;

            this.videoCompletecallback = videoCompletecallback;
        }
        private void videoError(String error)
        {
            if(ecallback != null)
            {
                // The Java error text is wrapped in an Exception to match the delegate signature.
                ecallback(new Exception(error));
            }
        }
        
        /// <summary>
        /// Unlike BuilderVideo.OnCompleteVideo, which parses a string, this handler receives the
        /// completion flag as a bool and passes it through unchanged.
        /// </summary>
        private void videoComplete(bool onCompleted)
        {
            if (videoCompletecallback != null)
            {
                videoCompletecallback(onCompleted);
            }
        }

        private void videoDismiss()
        {
            if (dismissCallback != null)
            {
                dismissCallback();
            }
        }

        private void videoClick()
        {
            if (videoclickcallback != null)
            {
                videoclickcallback();
            }
        }

        private void videoReady()
        {
            if (videoReadyCallback != null)
            {
                videoReadyCallback();
            }
        }
      
    }
}
