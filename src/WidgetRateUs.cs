/*
 * Rate-us prompt that shows the CommonDB.RateGold reward. Each choice writes a client field, sends
 * it to the server by name through PacketManager.ClientUpdate and then closes the popup.
 */
using UnityEngine;

public class WidgetRateUs : MenuWidget
{
    public UILabel lblRateGold;

    UIWidget Container;

    void Start()
    {
        Container = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    void Update()
    {
        base.Update();
        Container.alpha = ShowPercent;
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        lblRateGold.text = string.Format("+{0}", CommonDB.RateGold);
    }

    public void btnRateUS_Clicked()
    {
        AndroidPlugin.RateUs();
        GameManager.Client.rate_us = 1;
        PacketManager.ClientUpdate("rate_us");
        GUIManager.GoBacK();
        
    }

    public void btnLater_Clicked()
    {
        // Later leaves rate_us untouched and only resets win_no to 0.
        GameManager.Client.win_no = 0;
        PacketManager.ClientUpdate("win_no");
        GUIManager.GoBacK();
    }

    public void btnNever_Clicked()
    {
        // Never stores -1, while rating stores 1.
        GameManager.Client.rate_us = -1;
        PacketManager.ClientUpdate("rate_us");
        GUIManager.GoBacK();
    }
}
