/*
 * Receives video and popup events from the Rayka ad plugin, and only the video handlers act. They
 * keep VideoADManager.RaykaAvailable current and finalize the ad when a result reports success.
 */
using UnityEngine;

public class RaykaCallBacks : raykaadplugin.AdPlugin.AdCallback
{
    public void onVideoFail()
    {
        VideoADManager.RaykaAvailable = false;
    }

    public void onVideoReady()
    {
        VideoADManager.RaykaAvailable = true;
        ZenrilorDebug.Log("Rayka AD Ready");
    }

    public void onVideoResult(bool state)
    {
        // The flag is cleared on any result, and FinalizeAD receives the stored CurReason only
        // when state is true.
        VideoADManager.RaykaAvailable = false;
        ZenrilorDebug.Log("Rayka AD Result:" + state.ToString());
        if (state)
            VideoADManager.Me.FinalizeAD(VideoADManager.CurReason);
    }

    public void onVideoClick()
    {

    }
    public void onVideoRequest()
    {

    }
    public void onVideoStart()
    {
    }

    public void onPopupClick()
    {

    }

    public void onPopupClose()
    {

    }

    public void onPopupFail()
    {

    }

    public void onPopupReady()
    {

    }

    public void onPopupRequest()
    {

    }

    public void onPopupShow()
    {

    }
}
