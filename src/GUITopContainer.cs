/*
 * Holds the top bar's widgets, which GUIFiller fills, and handles its buttons by opening popups or
 * going back. The three shop buttons open the same shop popup, each with a different string
 * argument.
 */
using UnityEngine;

public class GUITopContainer : MonoBehaviour
{
    public UILabel lblClientName;
    public UILabel lblClientLevel;
    public UIProgressBar prgLevel;
    public UILabel lblGold;
    public UILabel lblMoney;
    public GameObject objBanner;
    public UIButton btnSetting;
    public UIButton btnBack;

    public void btnClient_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.ClientProperties, string.Empty);
    }

    public void btnFreeVid_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.Shop, "Video");
    }

    public void btnGold_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.Shop, "Gold");
    }

    public void btnMoney_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.Shop, "Money");
    }

    public void btnClose_Clicked()
    {
        // Closing uses the shared back step rather than closing one specific popup.
        GUIManager.GoBacK();
    }

    public void btnSetting_clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.Setting, string.Empty);
    }

}
