/*
 * Shows the subscription entry: a timer label when a stored subscription key exists, otherwise a
 * label offering the subscription. A click starts the subscription purchase and records an
 * analytics tag.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class GUIVIPContainer : MonoBehaviour
{
    public UILabel lblBeVIP;
    public UILabel lblTimer;

    public void UpdateGUIInfo()
    {
        // Only the key's presence matters, not its value.
        if (PlayerPrefs.HasKey("subs_item"))
        {
            lblBeVIP.gameObject.SetActive(false);
            lblTimer.gameObject.SetActive(true);
        }
        else
        {
            lblBeVIP.gameObject.SetActive(true);
            lblTimer.gameObject.SetActive(false);
        }
    }

    public void btnMainClicked()
    {
        int date2be4_int = -1;
        if (date2be4_int > 0)
        {
            return;
        }

        // Buys subscription item 0 and then adds the tag BMMonthly_Cliked with a value of 1.
        IAPManager.BuySubsItem(0);
            ParsisAnalytics.AddTag(string.Format("{0}_Cliked", "BMMonthly"), 1);
    }
}
