/*
 * Drives one shop entry whose kind is given by Type: a card sale, a gold pack bought with real
 * money, a gold-to-money exchange, a free video reward or a chest. Initialize stores the id and
 * kind, hides every optional part, then fills labels, icons and the price for that kind from
 * CommonDB tables or stored player data. btnMain_Clicked checks funds and starts the matching
 * purchase, exchange, chest or ad. UpdateGUIInfo refreshes the video cooldown display and the
 * button's enabled state. Initialize must run first, because it fetches btnMe and sets Price, and
 * the other two methods use both.
 */
using UnityEngine;

public class GUIShopItemContainer : MonoBehaviour
{
    public UILabel lblDescription;
    public UILabel lblAdAmount;
    public UILabel lblPrice;
    public UILabel lblSalePercent;
    public UILabel lblPriceInit;
    public UISprite iconMain;

    public UISprite iconCard;
    public UISprite iconSoldOut;
    public UILabel lblCardName, lblCardCount;

    public UISprite iconGold, iconMoney;

    public GameObject objSale;
    public GameObject objFree;
    public GameObject objInstant;
    public GameObject objSale2;
    public GameObject objPriceBlink;
    public GameObject objNextPrize;

    /// <summary>
    /// Index into the table for the current Type; only Initialize sets it.
    /// </summary>
    private int ItemId;
    private Type MyType = Type.BuyGold;

    /// <summary>
    /// Account has no case in the switches below, so such an entry keeps the hidden state that
    /// Initialize sets up.
    /// </summary>
    public enum Type { Account, BuyGold, Exchange, VideoChest, VideoGold, VideoMoney, Chest, BuyCard }

    public AudioClip clipBuy;

    internal UIButton btnMe;

    private bool _ItemIsOnSale;

    /// <summary>
    /// Gold icon numbers by BuyGold item id; with seven entries, the id must be 0 to 6.
    /// </summary>
    private int[] sprNo = new int[] { 0, 0, 2, 2, 2, 5, 5 };

    void Start()
    {
        
    }

    public void Initialize(int itemId, Type myType)
    {
        ItemId = itemId;
        MyType = myType;

        // Hiding every optional part first lets Initialize run again on the same entry, as the
        // card purchase does, without leftovers from the previous state.
        btnMe = GetComponent<UIButton>();
        iconMain.gameObject.SetActive(false);
        iconCard.gameObject.SetActive(false);
        iconGold.gameObject.SetActive(false);
        iconMoney.gameObject.SetActive(false);
        objSale.SetActive(false);
        objFree.SetActive(false);
        objInstant.SetActive(false);
        objSale2.SetActive(false);
        objPriceBlink.SetActive(false);
        objNextPrize.SetActive(false);

        // Reward scale for the player's current level; only the gold and money video texts use it.
        float adPrizeMultiplier = CommonDB.LevelADPrizeMltplyr(CommonDB.XPToLevel(GameManager.Client.xp));

        switch (MyType)
        {
            case Type.BuyCard:
                // The card sale is stored as UID, amount and sold-out flag separated by
                // semicolons; for example 12;3;0 means unit 12, three copies, not sold out. A
                // missing key or field makes the parsing throw.
                string[] cardInfo = PlayerPrefs.GetString(string.Format("Card{0}Prop", ItemId)).Split(';');
                int UID = int.Parse(cardInfo[0]);
                int amount = int.Parse(cardInfo[1]);
                int soldOut = int.Parse(cardInfo[2]);

                CommonDB.UnitData UD = CommonDB.AllUnits[UID];

                iconCard.gameObject.SetActive(true);
                iconCard.spriteName = string.Format("Card ({0})", UD.SprNo);
                lblCardName.text = UD.Name;
                lblCardCount.text = string.Format("x{0}", amount);

                objSale2.SetActive(true);
                lblDescription.gameObject.SetActive(false);

                // Common and rare cards cost money per copy and epic cards cost gold per copy, so
                // three rare copies at a RareMoney of 100 give 300; any other rarity leaves Price
                // at 0.
                Price = 0;

                if (UD.Rarity == CardMain.Rarity.Common)
                {
                    Price = amount * CommonDB.CommonMoney;
                }
                else if (UD.Rarity == CardMain.Rarity.Rare)
                {
                    Price = amount * CommonDB.RareMoney;
                }
                else if (UD.Rarity == CardMain.Rarity.Epic)
                {
                    Price = amount * CommonDB.EpicGold;
                }

                if (UD.Rarity == CardMain.Rarity.Epic)
                {
                    iconGold.gameObject.SetActive(true);
                    lblPrice.color = GUIManager.GoldColor(Price);
                }
                else
                {
                    iconMoney.gameObject.SetActive(true);
                    lblPrice.color = GUIManager.MoneyColor(Price);
                }

                // Any nonzero flag shows the sold-out icon.
                if (soldOut == 0)
                {
                    iconSoldOut.gameObject.SetActive(false);
                }
                else
                {
                    iconSoldOut.gameObject.SetActive(true);
                }

                lblPrice.text = string.Format("{0:N0}", Price);
                
                break; 
            case Type.BuyGold:
                {
                    CommonDB.BuyGoldData item = CommonDB.BuyGoldItems[ItemId];
                    
                    // The item description is a format pattern that receives the gold amount.
                    lblDescription.text = string.Format(item.Description, item.GoldAmount);
                    lblPrice.text = string.Format(GameDic.tr(Dic.price), item.TomanAmount);
                    lblPriceInit.text = string.Format(GameDic.tr(Dic.price), item.InitTomanAmount);
                    iconMain.gameObject.SetActive(true);
                    iconMain.spriteName = string.Format("icon Gold ({0})", sprNo[ItemId]);
                    // The discount is the share taken off the initial price, so 800 against 1000
                    // shows 20; objSale appears only when the two prices differ.
                    lblSalePercent.text = string.Format("{0:N0}", (1f - (float)item.TomanAmount / item.InitTomanAmount) * 100f);
                    if (item.TomanAmount != item.InitTomanAmount)
                    {
                        objSale.SetActive(true);
                    }
                } break;
            case Type.Exchange:
               {
                   CommonDB.BuyMoneyData xchItem = CommonDB.ExGold2MoneyItems[ItemId];
                    
                    lblDescription.text = string.Format(xchItem.Description, xchItem.MoneyAmount);
                    lblPrice.text = string.Format("{0:N0}", xchItem.GoldAmount);
                    iconGold.gameObject.SetActive(true);
                    lblPrice.color = GUIManager.GoldColor(xchItem.GoldAmount);
                    iconMain.gameObject.SetActive(true);
                    // The money icon number is the item id itself.
                    iconMain.spriteName = string.Format("icon Money ({0})", ItemId);
                    // The bonus is measured on the money received rather than the gold paid,
                    // e.g. 1200 of 1000 shows 20.
                    lblSalePercent.text = string.Format("{0:N0}", ((float)xchItem.MoneyAmount / xchItem.InitMoneyAmount - 1f) * 100f);
                    if (xchItem.InitMoneyAmount != xchItem.MoneyAmount)
                    {
                        objSale.SetActive(true);
                    }
                } break;
            case Type.VideoChest:
                lblDescription.text = GameDic.tr(Dic.vid_description);
                lblAdAmount.text = GameDic.tr(Dic.vid_chest_desc);
                iconMain.spriteName = "icon Chest Close (2)";
                iconMain.gameObject.SetActive(true);
                iconMain.height = 170;
                objFree.SetActive(true);
                // Video entries fill only their texts and icon here and leave the price label,
                // colors and button state to UpdateGUIInfo.
                UpdateGUIInfo();
                break;
            case Type.VideoGold:
                lblDescription.text = GameDic.tr(Dic.vid_description);
                // The shown gold prize is the base amount times the level multiplier, so 10 times
                // 1.5 shows 15.
                lblAdAmount.text = string.Format(GameDic.tr(Dic.vid_gold_desc), CommonDB.VidGoldAmount * adPrizeMultiplier);
                iconMain.gameObject.SetActive(true);
                iconMain.spriteName = "icon Gold (0)";
                objFree.SetActive(true);
                UpdateGUIInfo();
                break;
            case Type.VideoMoney:
                lblDescription.text = GameDic.tr(Dic.vid_description);
                lblAdAmount.text = string.Format(GameDic.tr(Dic.vid_money_desc), CommonDB.VidMoneyAmount * adPrizeMultiplier);
                iconMain.gameObject.SetActive(true);
                iconMain.spriteName = "icon Money (0)";
                objFree.SetActive(true);
                UpdateGUIInfo();
                break;
            case Type.Chest:
                CommonDB.ChestData cd = CommonDB.Chests[ItemId];
                iconGold.gameObject.SetActive(true);
                lblDescription.text = cd.Name;
                // Chest icons are numbered from 1, so item 0 uses frame 1.
                iconMain.spriteName = string.Format("icon Chest Close ({0})",itemId + 1);
                iconMain.gameObject.SetActive(true);
                iconMain.height = 170;
                objInstant.SetActive(true);
                iconGold.gameObject.SetActive(true);
                lblPrice.text = cd.BuyGold.ToString();
                lblPrice.color = GUIManager.GoldColor(cd.BuyGold);
                UpdateGUIInfo();
                    break;
        }
    }
    /// <summary>
    /// Runs the action for this entry's kind and then refreshes the cooldown display; a sold-out
    /// card returns before that refresh.
    /// </summary>
    public void btnMain_Clicked()
    {
        switch (MyType)
        {
            case Type.BuyCard:
                // The card data is read again from storage instead of being kept from Initialize,
                // so the sold-out check sees the latest stored flag.
                string[] cardInfo = PlayerPrefs.GetString(string.Format("Card{0}Prop", ItemId)).Split(';');
                int UID = int.Parse(cardInfo[0]);
                int amount = int.Parse(cardInfo[1]);
                int soldOut = int.Parse(cardInfo[2]);
                
                if (soldOut != 0)
                {
                    return;
                }


                CommonDB.UnitData UD = CommonDB.AllUnits[UID];

                bool isEpicCard = false;
                if (UD.Rarity == CardMain.Rarity.Epic)
                {
                    isEpicCard = true;
                }

                // Epic cards are checked against gold and all others against money, matching how
                // Initialize priced them.
                if (UD.Rarity == CardMain.Rarity.Epic)
                {
                    // Price is the value computed by the last Initialize.
                    if (GameManager.Client.gold >= Price)
                    {
                        PacketManager.ShopBuySaleCard(ItemId, Price, isEpicCard);
                        AudioManager.Me.PlaySound(clipBuy);
                        // Initialize runs again to redraw the entry after the purchase call.
                        Initialize(ItemId, MyType);
                    }
                    else
                    {
                        GUIManager.ShowStandardMessage(STANDARD_MSG.NotEnoughGold);
                    }
                }
                else
                {
                    if (GameManager.Client.money >= Price)
                    {
                        PacketManager.ShopBuySaleCard(ItemId, Price, isEpicCard);
                        AudioManager.Me.PlaySound(clipBuy);
                        Initialize(ItemId, MyType);
                    }
                    else
                    {
                        GUIManager.ShowStandardMessage(STANDARD_MSG.NotEnoughMoney);
                    }
                }

                break;
            case Type.BuyGold:
                // Real-money gold packs go straight to the store call with the item id, with no
                // balance check.
                IAPManager.BuyMarketItem(IAPManager.ItemType.Gold, ItemId);
                break;
            case Type.Exchange:
                CommonDB.BuyMoneyData bd = CommonDB.ExGold2MoneyItems[ItemId];
                if (GameManager.Client.gold < bd.GoldAmount)
                {
                    GUIManager.ShowStandardMessage(STANDARD_MSG.NotEnoughGold);
                }
                else
                {
                    // Goes back first, then asks for confirmation; the dialog receives the money
                    // to be received, the gold cost, the exchange type and the item id.
                    GUIManager.GoBacK();
                    GUIManager.ShowSureMessage(
                        GameDic.tr(Dic.sure_ex_header),
                        GameDic.tr(Dic.sure_ex_content),
                        string.Format("{0:N0}", bd.MoneyAmount),
                        bd.GoldAmount,
                        WidgetSure.Type.ExchangeMoney, ItemId);
                }
                break;
            case Type.VideoChest:
                ShowAD(ADReason.Chest);
                break;
            case Type.VideoGold:
                ShowAD(ADReason.Gold);
                break;
            case Type.VideoMoney:
                ShowAD(ADReason.Money);
                break;
            case Type.Chest:
                CommonDB.ChestData cd = CommonDB.Chests[ItemId];
                if (GameManager.Client.gold < cd.BuyGold)
                {
                    GUIManager.ShowStandardMessage(STANDARD_MSG.NotEnoughGold);
                }
                else
                {
                    GUIManager.GoBacK();
                    // The open-chest popup receives -1 and the chest UID joined by a semicolon.
                    GUIManager.ShowPopupMessage(POPUP.OpenChest, string.Format("-1;{0}", cd.UID));
                }
                break;
        }

        // Runs for every kind; for kinds without a cooldown it only hides the blink and next-prize
        // markers.
        UpdateGUIInfo();
    }

    private void ShowAD(ADReason reasonZoneID)
    {
        VideoADManager.ShowAD(reasonZoneID);
    }

    /// <summary>
    /// Set by Initialize for card sales only; other kinds leave it at its last value.
    /// </summary>
    private int Price;

    /// <summary>
    /// Refreshes the video cooldown state. When the next allowed time has been reached, the price
    /// label turns yellow, the button is enabled and the blink marker shows. Otherwise the label is
    /// white, the button is disabled and the next-prize marker shows. In both cases the remaining
    /// time and the translated ready text go to TimeToString2 for the label.
    /// </summary>
    public void UpdateGUIInfo()
    {
        objPriceBlink.SetActive(false);
        objNextPrize.SetActive(false);

        switch (MyType)
        {
            case Type.VideoChest:
                // A zero or negative difference means the cooldown is over.
                if (GameManager.Client.nxt_vid_chest_time - GameManager.CurrentTimeRough <= 0)
                {
                    lblPrice.color = Color.yellow;
                    btnMe.isEnabled = true;
                        objPriceBlink.SetActive(true);
                }
                else
                {
                    lblPrice.color = Color.white;
                    btnMe.isEnabled = false;
                    objNextPrize.SetActive(true);
                }
                lblPrice.text = GUIManager.TimeToString2(GameManager.Client.nxt_vid_chest_time - GameManager.CurrentTimeRough, GameDic.tr(Dic.ready));
                lblPrice.fontSize = 23;

                break;
            case Type.VideoGold:
                // Same rule as the chest case, checked against the gold video time.
                if (GameManager.Client.nxt_vid_gold_time - GameManager.CurrentTimeRough <= 0)
                {
                    lblPrice.color = Color.yellow;
                    btnMe.isEnabled = true;
                    objPriceBlink.SetActive(true);
                }
                else
                {
                    lblPrice.color = Color.white;
                    btnMe.isEnabled = false;
                    objNextPrize.SetActive(true);
                }
                lblPrice.text = GUIManager.TimeToString2(GameManager.Client.nxt_vid_gold_time - GameManager.CurrentTimeRough, GameDic.tr(Dic.ready));
                lblPrice.fontSize = 23;
                break;
            case Type.VideoMoney:
                // Same rule again, checked against the money video time.
                if (GameManager.Client.nxt_vid_money_time - GameManager.CurrentTimeRough <= 0)
                {
                    lblPrice.color = Color.yellow;
                    btnMe.isEnabled = true;
                    objPriceBlink.SetActive(true);
                }
                else
                {
                    lblPrice.color = Color.white;
                    btnMe.isEnabled = false;
                    objNextPrize.SetActive(true);
                }
                lblPrice.text = GUIManager.TimeToString2(GameManager.Client.nxt_vid_money_time - GameManager.CurrentTimeRough, GameDic.tr(Dic.ready));
                lblPrice.fontSize = 23;
                break;
        }
        // The two flips leave isEnabled as set above, or as it was for kinds without a cooldown.
        btnMe.isEnabled = !btnMe.isEnabled;
        btnMe.isEnabled = !btnMe.isEnabled;

    }

   
}
