/*
 * Shop laid out as one horizontal strip of items cloned from a hidden sample: 5 card offers, 3
 * video-ad offers, gold packs only for the Persian language, gold-to-money exchanges and chests,
 * in that order. SetData initializes every item, scrolls to the section named in its data and asks
 * the server to refresh the sale. Each frame, Update fades the panel, refreshes the timers once
 * per second, toggles the end arrows and lights the tab button that matches the scroll position.
 */
using System;
using UnityEngine;

public class WidgetShop : MenuWidget
{

    public bool DebugScroll;
    public GUIVIPContainer VIPItem;
    public GUIShopItemContainer SampleShopItem;
    /// <summary>
    /// Horizontal gap between neighbouring clones.
    /// </summary>
    public int ItemDistant;
    /// <summary>
    /// Update lights button 0 for daily, 1 for video, 2 for gold or money and 3 for chests.
    /// </summary>
    public UIButton[] buttons;
    GUIShopItemContainer[] CardItems;
    GUIShopItemContainer[] GoldItems;
    GUIShopItemContainer[] MoneyItems;
    GUIShopItemContainer[] VidAdItems;
    GUIShopItemContainer[] ChestItems;
    public UIScrollBar scrBottom;
    /// <summary>
    /// Sale end on the GameManager.CurrentTimeRough scale; UpdateGUIInfo shows the time left until
    /// it.
    /// </summary>
    int SaleFinishTime;
    public UILabel lblSaleFinishTime;
    public UILabel lblDailySaleFinishTime;
    UIWidget CenterContainer;

    /// <summary>
    /// Scrollbar values (0..1) that bring each section into view, used both to jump to a section
    /// and to pick which tab to light.
    /// </summary>
    public float VIPScrollPos;
    public float VideoScrollPos;
    public float DailyScrollPos;
    public float GoldScrollPos;
    public float MoneyScrollPos;
    public float ChestScrollPos;
    public GameObject objLeftArrow;
    public GameObject objRightArrow;

    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();

        // CardPosition starts at the sample's x, and each clone is placed at the sample position
        // plus CardPosition. With a sample at x 100 and ItemDistant 300, the clones land at x 200,
        // 500, 800 and so on.
        int CardPosition = (int)SampleShopItem.transform.localPosition.x;
        // Only the clones are shown; each one is activated after cloning.
        SampleShopItem.gameObject.SetActive(false);

        CardItems = new GUIShopItemContainer[5];
        for (int i = 0; i < CardItems.Length; i++)
        {
            // Cloned without a parent, then re-parented, and scale and local position are set in
            // the parent's space.
            var ShopItem = Instantiate(SampleShopItem.gameObject,
                SampleShopItem.transform.position, SampleShopItem.transform.rotation).GetComponent<GUIShopItemContainer>();

            ShopItem.gameObject.SetActive(true);
            ShopItem.transform.SetParent(SampleShopItem.transform.parent);
            ShopItem.transform.localScale = SampleShopItem.transform.localScale;
            ShopItem.transform.localPosition = SampleShopItem.transform.localPosition + new Vector3(CardPosition, 0, 0);
            CardPosition += ItemDistant;
            CardItems[i] = ShopItem;
            
        }

        VidAdItems = new GUIShopItemContainer[3];
        for (int i = 0; i < VidAdItems.Length; i++)
        {
            var ShopItem = Instantiate(SampleShopItem.gameObject,
                SampleShopItem.transform.position, SampleShopItem.transform.rotation).GetComponent<GUIShopItemContainer>();

            ShopItem.gameObject.SetActive(true);
            ShopItem.transform.SetParent(SampleShopItem.transform.parent);
            ShopItem.transform.localScale = SampleShopItem.transform.localScale;
            ShopItem.transform.localPosition = SampleShopItem.transform.localPosition + new Vector3(CardPosition, 0, 0);
            CardPosition += ItemDistant;
            VidAdItems[i] = ShopItem;

        }

        // GoldItems is built only for Persian, and SetData uses the same check before touching it,
        // so the language must match between Start and SetData.
        if(GameDic.CurEnumLang == EnumLangs.Fa)
        {
            GoldItems = new GUIShopItemContainer[CommonDB.BuyGoldItems.Length];
            for (int i = 0; i < GoldItems.Length; i++)
            {
                var ShopItem = Instantiate(SampleShopItem.gameObject,
                    SampleShopItem.transform.position, SampleShopItem.transform.rotation).GetComponent<GUIShopItemContainer>();

                ShopItem.gameObject.SetActive(true);
                ShopItem.transform.SetParent(SampleShopItem.transform.parent);
                ShopItem.transform.localScale = SampleShopItem.transform.localScale;
                ShopItem.transform.localPosition = SampleShopItem.transform.localPosition + new Vector3(CardPosition, 0, 0);
                CardPosition += ItemDistant;
                GoldItems[i] = ShopItem;

            }
        }
        {
            // Money items are always built, and their positions continue after whatever came
            // before them.
            MoneyItems = new GUIShopItemContainer[CommonDB.ExGold2MoneyItems.Length];
            for (int i = 0; i < MoneyItems.Length; i++)
            {
                var ShopItem = Instantiate(SampleShopItem.gameObject,
                    SampleShopItem.transform.position, SampleShopItem.transform.rotation).GetComponent<GUIShopItemContainer>();

                ShopItem.gameObject.SetActive(true);
                ShopItem.transform.SetParent(SampleShopItem.transform.parent);
                ShopItem.transform.localScale = SampleShopItem.transform.localScale;
                ShopItem.transform.localPosition = SampleShopItem.transform.localPosition + new Vector3(CardPosition, 0, 0);
                CardPosition += ItemDistant;
                MoneyItems[i] = ShopItem;

            }
        }
        {
            ChestItems = new GUIShopItemContainer[CommonDB.Chests.Length];
            for (int i = 0; i < ChestItems.Length; i++)
            {
                var ShopItem = Instantiate(SampleShopItem.gameObject,
                    SampleShopItem.transform.position, SampleShopItem.transform.rotation).GetComponent<GUIShopItemContainer>();

                ShopItem.gameObject.SetActive(true);
                ShopItem.transform.SetParent(SampleShopItem.transform.parent);
                ShopItem.transform.localScale = SampleShopItem.transform.localScale;
                ShopItem.transform.localPosition = SampleShopItem.transform.localPosition + new Vector3(CardPosition, 0, 0);
                CardPosition += ItemDistant;
                ChestItems[i] = ShopItem;

            }
        }


    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // All three video items use index 0 and differ only in type.
        VidAdItems[0].Initialize(0, GUIShopItemContainer.Type.VideoChest);
        VidAdItems[1].Initialize(0, GUIShopItemContainer.Type.VideoGold);
        VidAdItems[2].Initialize(0, GUIShopItemContainer.Type.VideoMoney);

        // The data names the section to open on; any other value leaves the scrollbar where it
        // was.
        if (serializedData == "Daily")
        {
            scrBottom.value = DailyScrollPos;
        }
        else if (serializedData == "Video")
        {
            scrBottom.value = VideoScrollPos;
        }
        else if (serializedData == "Gold")
        {
            scrBottom.value = GoldScrollPos;
        }
        else if (serializedData == "Money")
        {
            scrBottom.value = MoneyScrollPos;
        }
        else if (serializedData == "Chest") {
            scrBottom.value = ChestScrollPos;
        }

        // Asks the server to refresh the sale before the card offers are re-initialized.
        PacketManager.ShopRefreshSale();
        for (int i = 0; i < CardItems.Length; i++) {
            CardItems[i].Initialize(i, GUIShopItemContainer.Type.BuyCard);
        }

        if (GameDic.CurEnumLang == EnumLangs.Fa)
        {
            for (int i = 0; i < GoldItems.Length; i++)
            {
                GoldItems[i].Initialize(i, GUIShopItemContainer.Type.BuyGold);
            }
        }
        for (int i = 0; i < MoneyItems.Length; i++)
        {
            MoneyItems[i].Initialize(i, GUIShopItemContainer.Type.Exchange);
        }
        for (int i = 0; i < ChestItems.Length; i++)
        {
            ChestItems[i].Initialize(i, GUIShopItemContainer.Type.Chest);
        }

    }

    public void GotoDaily()
    {
        scrBottom.value = DailyScrollPos;
    }
    public void GotoVideo()
    {
        scrBottom.value = VideoScrollPos;
    }

    public void GotoMoney()
    {
        scrBottom.value = MoneyScrollPos;
    }

    public void GotoGold()
    {
        scrBottom.value = GoldScrollPos;
    }

    public void GotoChest()
    {
        scrBottom.value = ChestScrollPos;
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
        lblSaleFinishTime.text = GUIManager.TimeToString2(SaleFinishTime - GameManager.CurrentTimeRough);
        var leftTime = GameManager.Client.dailysale_end_time - GameManager.CurrentTimeRough;
        // Once the daily sale has ended, the refresh and card re-initialization repeat on every
        // per-second update until dailysale_end_time lies in the future again.
        if(leftTime <= 0)
        {
            PacketManager.ShopRefreshSale();
            for (int i = 0; i < CardItems.Length; i++)
            {
                CardItems[i].Initialize(i, GUIShopItemContainer.Type.BuyCard);
            }
        }
        // leftTime is shown even when it is zero or negative.
        lblDailySaleFinishTime.text = GUIManager.TimeToStringEn(leftTime);

        VIPItem.UpdateGUIInfo();

        foreach (var item in VidAdItems)
        {
            item.UpdateGUIInfo();
        }
    }

    
    /// <summary>
    /// Resets every tab to its off sprite; Update then turns a single one on.
    /// </summary>
    void OffAllButtons()
    {
        foreach (var btn in buttons)
        {
            btn.normalSprite = "slice Main Button Off";
        }
    }

    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;

        if (DebugScroll)
        {
            Debug.Log(scrBottom.value);
        }

        if(UpdateOnSecond)
        {
            UpdateGUIInfo();
        }

        // The left arrow shows once the strip is scrolled past 5%, and the right arrow until it
        // reaches 95%. The activeInHierarchy checks avoid calling SetActive every frame.
        if(scrBottom.value > .05f && !objLeftArrow.activeInHierarchy)
        {
            objLeftArrow.SetActive(true);
        }
        else if(scrBottom.value <= .05f && objLeftArrow.activeInHierarchy)
        {
            objLeftArrow.SetActive(false);
        }
        
        if (scrBottom.value < .95f && !objRightArrow.activeInHierarchy)
        {
            objRightArrow.SetActive(true);
        }
        else if(scrBottom.value >= .95f && objRightArrow.activeInHierarchy)
        {
            objRightArrow.SetActive(false);
        }
        
        // Lights the first section, in the order daily, video, gold/money, chest, whose position
        // is within 0.1 of the scrollbar. For example, value 0.42 with GoldScrollPos 0.35 lights
        // button 2. When none match, the previous highlight stays.
        if(Mathf.Abs(scrBottom.value - DailyScrollPos) < 0.1f)
        {
            OffAllButtons();
            buttons[0].normalSprite = "slice Main Button On";
        }else if(Mathf.Abs(scrBottom.value - VideoScrollPos) < 0.1f)
        {
            OffAllButtons();
            buttons[1].normalSprite = "slice Main Button On";
        }else if(Mathf.Abs(scrBottom.value - GoldScrollPos) < 0.1f || Mathf.Abs(scrBottom.value - MoneyScrollPos) < 0.1f)
        {
            OffAllButtons();
            buttons[2].normalSprite = "slice Main Button On";
        }else if(Mathf.Abs(scrBottom.value - ChestScrollPos) < 0.1f)
        {
            OffAllButtons();
            buttons[3].normalSprite = "slice Main Button On";
        }
    }
    
}
