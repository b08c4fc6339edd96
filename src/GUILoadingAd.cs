/*
 * Waits for a rewarded video from a list of ad systems, trying them one at a time. Show resets the
 * count and picks the first entry of CommonDB.ADSystems. Update polls that system each frame,
 * shows its ad and hides this object once it is ready, and after LifeTime unscaled seconds moves
 * on to the next entry. When every system has had its turn, or the exclusive flag is set, a
 * not-available toast appears and the object hides.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class GUILoadingAd : MonoBehaviour
{
    public float LifeTime = 5;

    private int MaxADSystems;
    private int CheckedADSystems;
    private float showTime;

    private ADSystem CurAdSystem;

    void Update()
    {
        // Once time runs out, it either gives up or moves to the next system, which gets its own
        // LifeTime.
        if (Time.unscaledTime - showTime > LifeTime)
        {
            // CheckedADSystems already counts the current system, so with three systems and a
            // LifeTime of 5 each entry gets 5 seconds and the toast comes at about 15.
            if (CheckedADSystems >= MaxADSystems || CommonDB.ExclusiveAd)
            {
                GUIManager.ShowToast(GameDic.tr(Dic.ad_not_available), 1f);
                Hide();
                return;
            }
            else
            {
                showTime = Time.unscaledTime;
                CheckADSystems();
            }
        }

        // Without the manager no system can be shown, so the loader closes at once.
        if (VideoADManager.Me == null)
        {
            Hide();
            return;
        }

        switch (CurAdSystem)
        {
            case ADSystem.Tapsell:
                if (VideoADManager.TapsellAvailable)
                {
                    VideoADManager.Me.ShowTapsellAd();
                    Hide();
                }
                break;
            case ADSystem.Tapligh:
                if (VideoADManager.TaplighAvailable)
                {
                    VideoADManager.Me.ShowTaplighAd();
                    Hide();
                }
                break;
            case ADSystem.Deema:
                if (VideoADManager.DeemaAvailable)
                {
                    VideoADManager.Me.ShowDeemaAd();
                    Hide();
                }
                break;
            case ADSystem.Rayka:
                if (VideoADManager.RaykaAvailable)
                {
                    VideoADManager.Me.ShowRaykaAD();
                    Hide();
                }
                break;
            case ADSystem.UnityAds:
                if (Advertisement.IsReady())
                {
                    ShowOptions options = new ShowOptions();
                    // The show result goes to the manager's handler through ShowOptions.
                    options.resultCallback = VideoADManager.Me.HandleUnityADsShowResult;
                    Advertisement.Show(VideoADManager.ADSystemUnitId(ADSystem.UnityAds), options);
                    Hide();
                }
                break;
            case ADSystem.AdMob:
                if (VideoADManager.AdMobVideo != null && VideoADManager.AdMobVideo.IsLoaded())
                {
                    VideoADManager.AdMobVideo.Show();
                    Hide();
                }
                break;
        }
    }

    public void Show()
    {
        // Unscaled time keeps the countdown running even while the time scale is zero.
        showTime = Time.unscaledTime;
        gameObject.SetActive(true);
        CheckedADSystems = 0;
        MaxADSystems = CommonDB.ADSystems.Length;
        CheckADSystems();
    }

    private void CheckADSystems()
    {
        // Reads the entry at the current count, advances the count and asks the manager to reload
        // all systems; Show needs at least one entry.
        CurAdSystem = CommonDB.ADSystems[CheckedADSystems];
        CheckedADSystems++;
        VideoADManager.ReloadALLSystems();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
