/*
 * Runs rewarded video ads from several ad networks through one component, whose static Me Awake
 * sets. Keys and unit ids come from the inspector ADStructs array, looked up by ADSystem. Start
 * initializes the Tapsell, Tapligh, Deema and Rayka networks only when the game language is
 * Persian. ReloadALLSystems then requests a new ad from each of them whose availability flag is
 * false. Each network's callbacks set or clear its own static flag. A completed, rewarded view
 * calls FinalizeAD with the reason ShowAD stored; FinalizeAD sends ShopAdReward and hides the
 * loading overlay.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using Deema;
using raykaadplugin;
using TapsellSDK;
using Tapligh;
using Newtonsoft;

public class VideoADManager : MonoBehaviour
{
    /// <summary>
    /// Google Mobile Ads reward singleton; InitAdMob attaches its event handlers and loads the
    /// first ad.
    /// </summary>
    static public RewardBasedVideoAd AdMobVideo;
    /// <summary>
    /// Each network's flag is true only from its ready callback until the next load, show or
    /// failure. ReloadALLSystems skips any network whose flag is true.
    /// </summary>
    static public bool DeemaAvailable;
    Deema.Video DeemaVideo;
    static public bool RaykaAvailable;
    AdPlugin RaykaAD;
    static public bool TaplighAvailable;
    static public bool TapsellAvailable;
    TapsellAd TapsellResult;
    public static VideoADManager Me;
    /// <summary>
    /// Set by ShowAD and read by every reward callback, so a reward goes to the reason from the
    /// most recent ShowAD call.
    /// </summary>
    public static ADReason CurReason;
    /// <summary>
    /// Searched in order by ADSystem; the first match wins, so later duplicate entries are ignored.
    /// </summary>
    public ADStruct[] ADStructs;

    [Serializable]
    public class ADStruct
    {
        public string Name;
        public ADSystem AdSystem;
        public string Key;
        public string UnitId;
    }

    void InitAdMob()
    {
        // The AdMob entry's Key goes to MobileAds.Initialize, and its UnitId goes to each LoadAd
        // call.
        MobileAds.Initialize(ADSystemKey(ADSystem.AdMob));
        AdMobVideo = RewardBasedVideoAd.Instance;
        AdMobVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        AdMobVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        AdMobVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        AdMobVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        AdMobVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        AdMobVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        AdMobVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        LoadAdMobAd();
    }

    void LoadAdMobAd()
    {
        AdRequest request = new AdRequest.Builder().Build();
        AdMobVideo.LoadAd(request, ADSystemUnitId(ADSystem.AdMob));
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        ZenrilorDebug.Log("HandleRewardBasedVideoLoaded event received");
    }
    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        ZenrilorDebug.Log("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
        ZenrilorDebug.Log(ADSystemUnitId(ADSystem.AdMob).ToString());
    }
    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        ZenrilorDebug.Log("HandleRewardBasedVideoOpened event received");
    }
    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        ZenrilorDebug.Log("HandleRewardBasedVideoStarted event received");
    }
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        ZenrilorDebug.Log("HandleRewardBasedVideoClosed event received");
        // Requests the next ad as soon as one closes, so another is loading for the next view.
        LoadAdMobAd();
    }
    public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        ZenrilorDebug.Log("HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);
        // The reward amount and type are only logged; what is granted depends on CurReason alone.
        FinalizeAD(CurReason);
    }
    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        ZenrilorDebug.Log("HandleRewardBasedVideoLeftApplication event received");
    }

    void InitDeema()
    {
    }
    public void LoadDeemaAd()
    {
        ZenrilorDebug.Log("Start Loading Deema AD ...");
        // Cleared before building, so ReloadALLSystems will request again unless the ready
        // callback fires.
        DeemaAvailable = false;
        // The three callbacks are, in order, completion (which grants only when completed is
        // true), error and ready.
        DeemaVideo = Deema.DeemaSDK.Instance.CreateVideo().
        SetPlacementId(ADSystemUnitId(ADSystem.Deema)).
        SetVideoCallback(completed =>
        {
            DeemaAvailable = false;
            if (completed)
                FinalizeAD(CurReason);
            ZenrilorDebug.Log("DeemaSDKLog–> OnUnityCallback -> OnComplete status : " + completed);
        },
                                                     ex =>
                                                        {
                                                            DeemaAvailable = false;
                                                            ZenrilorDebug.Log("DeemaSDKLog–> OnUnityCallback -> OnError: " + ex.Message);
                                                        },
                                                     () =>
                                                    {
                                                        DeemaAvailable = true;
                                                        ZenrilorDebug.Log("DeemaSDKLog–> OnUnityCallback -> OnReady");
                                                    }).
        SetAutoPlay(false).
        Build();
        // Show runs right after building; playback happens later in ShowDeemaAd through Play.
        DeemaVideo.Show();
    }

    public void ShowDeemaAd()
    {
        DeemaAvailable = false;
        ZenrilorDebug.Log("Playing Deema AD");
        // DeemaVideo is assigned only in LoadDeemaAd, so that must run before this.
        DeemaVideo.Play();
    }

    void InitRayka()
    {
        RaykaAD = new AdPlugin();
        // Rayka events go to a RaykaCallBacks instance rather than to methods of this class.
        RaykaAD.initializeAd(new RaykaCallBacks());
    }
    public void LoadRaykaAD()
    {
        RaykaAvailable = false;
        RaykaAD.cacheVideo(ADSystemUnitId(ADSystem.Rayka));
    }
    public void ShowRaykaAD()
    {
        RaykaAvailable = false;
        RaykaAD.showVideo(ADSystemUnitId(ADSystem.Rayka));
        ZenrilorDebug.Log("Show Rayka Ad");
    }


    void InitTapligh()
    {
        Tapligh.Reward.Initialize(ADSystemKey(ADSystem.Tapligh), false);
        // Of these four listeners, only OnAdReady sets TaplighAvailable to true; the rest clear
        // it.
        Tapligh.Reward.OnAdListener = OnAdResult;
        Tapligh.Reward.OnRewardReadyListener = OnRewardReady;
        Tapligh.Reward.OnLoadReadyListener = OnAdReady;
        Tapligh.Reward.OnLoadErrorListener = OnLoadError;
    }
    public void LoadTaplighAd()
    {
        TaplighAvailable = false;
        Tapligh.Reward.LoadAd(ADSystemUnitId(ADSystem.Tapligh));
    }
    public void ShowTaplighAd()
    {
        TaplighAvailable = false;
        Tapligh.Reward.ShowAd(ADSystemUnitId(ADSystem.Tapligh));
        ZenrilorDebug.Log("Show Tapligh Ad");
    }
    void OnAdResult(AdResult result, string token)
    {
        TaplighAvailable = false;
        string res = null;
        // The switch only picks a log label. A result with no case leaves res null, which logs as
        // an empty label.
        switch (result)
        {
            case AdResult.NO_INTERNET_ACSSES:
                res = "NO INTERNET ACSSES";
                break;
            case AdResult.BAD_TOKEN_USED:
                res = "BAD TOKEN USED";
                break;
            case AdResult.NO_AD_READY:
                res = "NO AD READY";
                break;
            case AdResult.INTERNAL_ERROR:
                res = "INTERNAL ERROR";
                break;
            case AdResult.TOKEN_EXPIRED:
                res = "TOKEN EXPIRED";
                break;
            case AdResult.AD_CLICKED:
                res = "AD CLICKED";
                break;
            case AdResult.AD_IMAGE_CLOSED:
                res = "AD IMAGE CLOSED";
                break;
            case AdResult.AD_VIDEO_CLOSED_AFTER_FULL_VIEW:
                res = "AD VIDEO CLOSED AFTER FULL VIEW";
                break;
            case AdResult.AD_VIDEO_CLOSED_ON_VIEW:
                res = "AD VIDEO CLOSED ON VIEW";
                break;
            case AdResult.SKIP_AND_CLICKED:
                res = "SKIP AND CLICKED";
                break;
            case AdResult.SKIP_AND_CLOSED:
                res = "SKIP AND CLOSED";
                break;
            default:
                break;
        }
        ZenrilorDebug.Log("Tapligh OnAdResult :" + res);
    }
    void OnRewardReady(string reward)
    {
        TaplighAvailable = false;
        ZenrilorDebug.Log(reward);
        // reward is parsed as an integer. Non-numeric text throws FormatException, and zero or a
        // negative value grants nothing.
        if (int.Parse(reward) > 0)
            FinalizeAD(CurReason);

    }
    void OnAdReady(string unit, string token)
    {
        TaplighAvailable = true;
    }
    void OnLoadError(string zone, LoadErrorStatus error)
    {
        // Every load error clears the flag, so the next ReloadALLSystems requests a Tapligh ad
        // again.
        TaplighAvailable = false;
        switch (error)
        {
            case LoadErrorStatus.NO_INTERNET_ACCSSES: break;
            case LoadErrorStatus.APP_NOT_FOUND: break;
            case LoadErrorStatus.AD_UNIT_NOT_FOUND: break;
            case LoadErrorStatus.AD_UNIT_DISABLED: break;
            case LoadErrorStatus.AD_UNIT_NOT_READY: break;
            case LoadErrorStatus.INTERNAL_ERROR: break;
            case LoadErrorStatus.NO_AD_READY: break;
            default:
                break;
        }
        Debug.Log("Tapligh OnAdResult :" + error.ToString());
    }

    void InitTapsell()
    {
        Tapsell.initialize(ADSystemKey(ADSystem.Tapsell));
        Tapsell.setRewardListener(delegate (TapsellAdFinishedResult result)
        {
            // Only views that are both completed and rewarded grant; the listener is registered
            // once, here at initialization.
            if (result.completed && result.rewarded)
            {
                TapsellAvailable = false;
                FinalizeAD(CurReason);
            }
        });
    }
    public void LoadTapsellAd()
    {
        TapsellAvailable = false;
        string zoneId = ADSystemUnitId(ADSystem.Tapsell);
        bool cacheNewAd = false;
        // Callbacks in order: available (stores the ad for ShowTapsellAd), no ad, error, no
        // network, expiring. All but the first clear the flag.
        Tapsell.requestAd(zoneId, cacheNewAd,
            result =>
            {
                ZenrilorDebug.Log("Tapsell: onAdAvailable");
                TapsellAvailable = true;
                TapsellResult = result;
            },
            zoneId1 => { ZenrilorDebug.Log("Tapsell: No Ad Available"); TapsellAvailable = false; },
            error => { TapsellAvailable = false; },
            zoneId2 => { TapsellAvailable = false; Debug.Log("No Network: " + zoneId2); },
            result => { TapsellAvailable = false; Debug.Log("Expiring"); }
        );
    }
    public void ShowTapsellAd()
    {
        TapsellAvailable = false;
        var showOptions = new TapsellShowOptions();
        showOptions.backDisabled = true;
        showOptions.immersiveMode = false;
        showOptions.rotationMode = TapsellShowOptions.ROTATION_LOCKED_LANDSCAPE;
        showOptions.showDialog = true;
        // Uses the ad stored by the last available callback; before any such callback
        // TapsellResult is null.
        Tapsell.showAd(TapsellResult, showOptions);
    }


    /// <summary>
    /// Finished grants the reward; Skipped grants nothing; Failed shows a no-connection toast with
    /// a duration argument of 1.
    /// </summary>
    public void HandleUnityADsShowResult(UnityEngine.Advertisements.ShowResult result)
    {
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                FinalizeAD(CurReason);
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                GUIManager.ShowToast(GameDic.tr(Dic.no_connection), 1f);
                break;
        }
    }
    /// <summary>
    /// Shared end point of every network's reward path. It hides the loading overlay even when
    /// ShowAD did not open it.
    /// </summary>
    public void FinalizeAD(ADReason reason)
    {
        PacketManager.ShopAdReward(reason, 0);
        GUIManager.Me.LoadingAd.Hide();
    }
    void Awake()
    {
        Me = this;
    }

    void Start()
    {
        if (GameDic.CurEnumLang == EnumLangs.Fa) //only persian people
        {
            InitTapsell();
            InitTapligh();
            InitDeema();
            InitRayka();
        }
    }

    /// <summary>
    /// Returns the Key of the first ADStructs entry whose AdSystem matches, or the string "none"
    /// when no entry matches. It reads Me, so it fails before Awake.
    /// </summary>
    static public string ADSystemKey(ADSystem system)
    {
        foreach (ADStruct ADStruct in Me.ADStructs)
        {
            if (ADStruct.AdSystem == system)
                return ADStruct.Key;
        }
        return "none";
    }
    /// <summary>
    /// The same lookup as ADSystemKey, returning UnitId instead.
    /// </summary>
    static public string ADSystemUnitId(ADSystem system)
    {
        foreach (ADStruct ADStruct in Me.ADStructs)
        {
            if (ADStruct.AdSystem == system)
                return ADStruct.UnitId;
        }
        return "none";
    }

    static public void ShowAD(ADReason reason)
    {
        CurReason = reason;
        // Only stores the reason and, for every reason except Free1CoinOnStart, opens the loading
        // overlay; no ad is requested or shown here.
        if (reason != ADReason.Free1CoinOnStart)
            GUIManager.Me.LoadingAd.Show();
    }
    static public void ReloadALLSystems()
    {
        ZenrilorDebug.Log(string.Format("ReloadALLSystems... Tapsell:{0};Tapligh{1};Deema:{2};Rayka:{3}", TapsellAvailable, TaplighAvailable, DeemaAvailable, RaykaAvailable));
        // Uses the same language check as Start, so networks that were never initialized are not
        // loaded. Networks whose ad is already ready keep it.
        if (GameDic.CurEnumLang == EnumLangs.Fa) //only persian people
        {
            if (!TapsellAvailable)
                Me.LoadTapsellAd();
            if (!TaplighAvailable)
                Me.LoadTaplighAd();
            if (!DeemaAvailable)
                Me.LoadDeemaAd();
            if (!RaykaAvailable)
                Me.LoadRaykaAD();
        }
    }
}
