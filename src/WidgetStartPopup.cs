/*
 * Start popup that lists the active events from EventManager as buttons. Choosing one shows its
 * image and the controls for its type, and the indicator slides toward the chosen button.
 * btnEvent_Clicked sets CurrentIndex before ShowEvent because ShowEvent highlights by that index.
 * The action buttons then act on CurrentEvent.
 */
using UnityEngine;
using Firebase.Analytics;

public class WidgetStartPopup : MenuWidget
{
    public UILabel LblTitle;
    public UITexture TexBackground;
    public Transform transButtons;
    public UILabel lblOneButton;
    public GameObject ObjOneButton;
    public GameObject ObjGiftCode;
    public GameObject ObjRateUs;
    public GameObject ObjUpgrade;
    public GUIEventButton[] EventButtons;
    public Transform Indicator;
    UIWidget CenterContainer;
    EventManager.GameEvent CurrentEvent;
    int CurrentIndex;
    /// <summary>
    /// Target y for the indicator; Update moves the indicator toward it a little each frame.
    /// </summary>
    float DesIndicatorY;
    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
        DesIndicatorY = EventButtons[0].transform.localPosition.y;


    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        foreach (var btn in EventButtons)
        {
            btn.gameObject.SetActive(false);
        }

        // One button per active event, so EventButtons needs at least as many entries as there are
        // active events; the spare buttons stay hidden.
        for (int i = 0; i < EventManager.Me.ActiveGameEvents.Count; i++)
        {
            EventButtons[i].gameObject.SetActive(true);
            EventButtons[i].Index = i;
            EventButtons[i].lblText.text = GUIManager.LangFix(EventManager.Me.ActiveGameEvents[i].Title);
        }
    }

    public void btnEvent_Clicked(int index)
    {
        CurrentIndex = index;
        ShowEvent(EventManager.Me.ActiveGameEvents[index]);
    }

    public void btnOneButton_Clicked()
    {
        // AdditionalInfo is split on '#', and only the first part is used, as the app id or the
        // URL.
        var urls = CurrentEvent.AdditionalInfo.Split('#');
        // Types not listed here, such as GiftCode and RateUs, have their own buttons and do
        // nothing on this one.
        switch(CurrentEvent.Type)
        {
            case "Cafe":
            case "Upgrade":
                AndroidPlugin.ShowApp(urls[0]);
                break;
                
            case "Telegram":
                AndroidPlugin.ShowTelegramChannel();
                break;

            case "Website":
                Application.OpenURL(urls[0]);
                break;
        }
    }

    public void btnTelegram_Clicked()
    {
        AndroidPlugin.ShowTelegramChannel();
    }

    public void btnRedeem_Clicked()
    {
        // This popup closes before the gift-code popup opens.
        GUIManager.GoBacK();
        GUIManager.ShowPopupMessage(POPUP.GiftCode, string.Empty);
    }

    public void btnRateUs_Clicked()
    {
        AndroidPlugin.RateUs();
        // The rate_us tag is 1 after rating and 2 after declining.
        ZenrilorAnalytics.SetTag("rate_us", 1);
        GUIManager.GoBacK();
    }

    public void btnNotRateUs_Clicked()
    {
        ZenrilorAnalytics.SetTag("rate_us", 2);
        GUIManager.GoBacK();
    }

    public void ShowEvent(EventManager.GameEvent ev)
    {
        CurrentEvent = ev;

        TexBackground.mainTexture = ev.Image;

        for (int i = 0; i < EventManager.Me.ActiveGameEvents.Count; i++)
        {
            var btn = EventButtons[i].GetComponent<UIButton>();
            // Only the button at CurrentIndex gets the toggled colour and sets the indicator
            // target.
            if (i == CurrentIndex)
            {
                DesIndicatorY = btn.transform.localPosition.y;
                btn.defaultColor = GameColors.Me.ButtonToggled;
            }
            else
            {
                btn.defaultColor = GameColors.Me.ButtonDefault;
            }
        }

        ObjOneButton.SetActive(false);
        ObjGiftCode.SetActive(false);
        ObjRateUs.SetActive(false);
        ObjUpgrade.SetActive(false);
        // An unknown type leaves all four control groups hidden.
        switch (CurrentEvent.Type)
        {
            case "Cafe":
            case "Telegram":
            case "Website":
                ObjOneButton.SetActive(true);
                lblOneButton.text = GUIManager.LangFix(CurrentEvent.ButtonText);
                break;
            case "Upgrade":
                ObjUpgrade.SetActive(true);
                break;
            case "GiftCode":
                ObjGiftCode.SetActive(true);
                break;
            case "RateUs":
                ObjRateUs.SetActive(true);
                break;
        }

        // Moves the button group horizontally for each event and keeps its y.
        transButtons.localPosition = new Vector3(CurrentEvent.ButtonPosX, transButtons.localPosition.y, 0);

        ZenrilorDebug.Log("Showing Event : " + CurrentEvent.Type);
    }

    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;

        // Each frame covers a fraction 10*deltaTime of the remaining distance; at 60 fps that is
        // about one sixth.
        Indicator.localPosition = new Vector3(Indicator.localPosition.x, Mathf.Lerp(Indicator.localPosition.y, DesIndicatorY, 10 * Time.deltaTime), Indicator.localPosition.z);
    }
}
