/*
 * Connects to the Java ad SDK. The constructor fetches the current Unity activity and creates the
 * Java Ads object, and the Create methods ask that object for a banner, video or native builder
 * and wrap it together with the activity. Awake sets up a shared message GameObject once.
 */
using System;
using UnityEngine;

namespace Deema
{
    public class DeemaSDK : Singleton<DeemaSDK>
    {

        AndroidJavaObject currentActivity;
        AndroidJavaObject adsObject;
       
        AndroidJavaClass activityClass;
        public static GameObject gameOBJ;
        public DeemaSDK()
        {
            // Any failure while reaching the Java side is only logged, yet the Create methods
            // below still call adsObject.
            try
            {
                activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                currentActivity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
                adsObject = new AndroidJavaObject("angency.deema.sdk.Ads", currentActivity);
                
            }
            catch (Exception ex)
            {
                Debug.Log("DeemaSDKLog :: Unity::" +ex.Message);
            }
        }
        
       

        void Awake()
        {
            // gameOBJ is static, so only the first Awake creates DeemaMessage with its
            // BuilderVideo, Native and Banner components.
            if (gameOBJ == null)
            {
                gameOBJ = new GameObject("DeemaMessage");
                gameOBJ.AddComponent<BuilderVideo>();
                gameOBJ.AddComponent<Native>();
                gameOBJ.AddComponent<Banner>();
            }
        }

        public BuilderBanner CreateBanner()
        {
            var banner = adsObject.Call<AndroidJavaObject>("createBanner");
            return new BuilderBanner(currentActivity, banner);
        }

    
        public BuilderVideo CreateVideo()
        {
            var video = adsObject.Call<AndroidJavaObject>("createVideo");
            return new BuilderVideo(currentActivity, video);
        }


        public BuilderNative CreateNative()
        {
            var nativeB = adsObject.Call<AndroidJavaObject>("createNative");
            return new BuilderNative(currentActivity,nativeB);
        }



      
    }
}
