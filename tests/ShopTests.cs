/*
 * Drives the shop popup and checks its tabs, daily sale, gold-for-money exchange, chests, reward
 * videos, ad loading overlay and in-app purchase flow. xUnit creates a new instance for each test,
 * so the constructor and `Dispose` wrap every test and put back the player's gold and money.
 * `Player` brings up a clean Home with set balances before each scenario. `Shop` and `Tile` read
 * the open shop widget, so they are valid only while the shop is the current popup.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ShopTests : IDisposable
{
    readonly int gold, money;

    /// <summary>Each test leaves the player's gold and money as it found them.</summary>
    public ShopTests()
    {
        Game.Boot();
        (gold, money) = (GameManager.Client.gold, GameManager.Client.money);
    }

    public void Dispose()
    {
        (GameManager.Client.gold, GameManager.Client.money) = (gold, money);
        // The one-second wait after restoring the balances lets the game run a frame with them
        // before the next test starts.
        Game.Type("wait 1");
    }

    /// <summary>Home shown with no popup and no chest opening; the player holds the gold and money given.</summary>
    static GameClient Player(int gold, int money)
    {
        Game.Home();
        var client = GameManager.Client;
        client.gold = gold;
        client.money = money;
        return client;
    }

    /// <summary>
    /// The cast fails if the current popup is not the shop.
    /// </summary>
    static WidgetShop Shop => (WidgetShop)GUIManager.CurrentPopup.PopupWidget;

    /// <summary>
    /// Reads a private array field of the shop by name and returns the element at index i.
    /// </summary>
    static T Tile<T>(string group, int i) where T : class =>
        ((T[])typeof(WidgetShop).GetField(group, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Shop))[i];

    [Fact]
    public void ShopOpensOnTheCallersTabWithTheDailySaleAndItsTimer()
    {
        var client = Player(100, 1000);
        // With the sale's end at 0, opening the shop starts a new daily sale that ends
        // `DailyChestTime` seconds from now. The range allows 2 seconds of drift.
        client.dailysale_end_time = 0;
        Game.Type("tap GUITopContainer.btnMoney_Clicked", "wait 1");

        Assert.Equal(POPUP.ShopEn, GUIManager.CurrentPopup.Popup);
        Assert.Equal(Shop.MoneyScrollPos, Shop.scrBottom.value);
        Assert.InRange((int)client.dailysale_end_time, GameManager.CurrentTimeRough + CommonDB.DailyChestTime - 2, GameManager.CurrentTimeRough + CommonDB.DailyChestTime);
        for (int i = 0; i < 5; i++)
        {
            // Each sale slot is stored as a ';'-separated string whose first field is the unit's
            // UID.
            var unit = CommonDB.AllUnits[int.Parse(PlayerPrefs.GetString("Card" + i + "Prop").Split(';')[0])];
            Assert.Equal(unit.Name, Tile<GUIShopItemContainer>("CardItems", i).lblCardName.text);
        }
        Game.Type("wait 2");
        int left = client.dailysale_end_time - GameManager.CurrentTimeRough;
        // A second may tick between reading the time and the label, so either value is accepted.
        Assert.Contains(Shop.lblDailySaleFinishTime.text, new[] { GUIManager.TimeToStringEn(left), GUIManager.TimeToStringEn(left + 1) });

        Game.Type("tap WidgetShop.GotoChest", "back", "tap WidgetHome.btnShop_Clicked");
        // Home's shop button opens the shop on the daily tab, while the money button opened it on
        // the money tab.
        Assert.Equal(Shop.DailyScrollPos, Shop.scrBottom.value);
    }

    [Fact]
    public void ASaleCardIsBoughtOnceAndWithoutTheMoneyTheShopPointsAtMoneyOrAVideo()
    {
        var client = Player(0, 10000);
        client.dailysale_end_time = GameManager.CurrentTimeRough + 1000;
        var common = CommonDB.AllUnits.First(u => u.Rarity == CardMain.Rarity.Common);
        var epic = CommonDB.AllUnits.First(u => u.Rarity == CardMain.Rarity.Epic);
        // The second field is the number of parts sold, 20 here. The third field stays ";0" when a
        // buy fails.
        PlayerPrefs.SetString("Card0Prop", common.UID + ";20;0");
        PlayerPrefs.SetString("Card1Prop", epic.UID + ";2;0");
        int parts = client.units_data[common.UID].Parts;
        Game.Type("tap WidgetHome.btnShop_Clicked", "tap WidgetShop.CardItems[0].btnMain_Clicked");

        // Twenty common parts cost 20 × `CommonMoney`; with a `CommonMoney` of 5, 10000 becomes
        // 9900.
        Assert.Equal(10000 - 20 * CommonDB.CommonMoney, (int)client.money);
        Assert.Equal(parts + 20, (int)client.units_data[common.UID].Parts);
        Assert.True(Tile<GUIShopItemContainer>("CardItems", 0).iconSoldOut.gameObject.activeSelf);
        // A second tap on the sold-out slot takes no money.
        Game.Type("tap WidgetShop.CardItems[0].btnMain_Clicked");
        Assert.Equal(10000 - 20 * CommonDB.CommonMoney, (int)client.money);

        // An epic card costs gold: none, and the gold video waits, so the shop points at gold.
        client.nxt_vid_gold_time = GameManager.CurrentTimeRough + 100;
        Game.Type("tap WidgetShop.CardItems[1].btnMain_Clicked");
        Assert.Equal(GameDic.tr(Dic.not_enough_gold), GUIManager.Me.ToastScreen.lblMainText.text);
        Assert.Equal(Shop.GoldScrollPos, Shop.scrBottom.value);
        Assert.Equal(0, (int)client.gold);
        // The failed epic buy leaves the slot's last field at 0.
        Assert.EndsWith(";0", PlayerPrefs.GetString("Card1Prop"));

        // Without money while the money video is ready, it points at the videos.
        client.money = 0;
        client.nxt_vid_money_time = 0;
        PlayerPrefs.SetString("Card0Prop", common.UID + ";20;0");
        // With no money and the money video ready, the shop scrolls to the videos, and no parts
        // are added.
        Game.Type("tap GUITopContainer.btnGold_Clicked", "tap WidgetShop.CardItems[0].btnMain_Clicked");
        Assert.Equal(Shop.VideoScrollPos, Shop.scrBottom.value);
        Assert.Equal(parts + 20, (int)client.units_data[common.UID].Parts);
    }

    [Fact]
    public void GoldIsExchangedForMoneyOnlyThroughTheSurePopup()
    {
        var client = Player(100, 0);
        var item = CommonDB.ExGold2MoneyItems[1];
        Game.Type("tap GUITopContainer.btnMoney_Clicked", "tap WidgetShop.MoneyItems[1].btnMain_Clicked");

        Assert.Equal(POPUP.Sure, GUIManager.CurrentPopup.Popup);
        Assert.Equal(100, (int)client.gold);
        Game.Type("tap WidgetSure.btnYes_Clicked");
        Assert.Equal(100 - item.GoldAmount, (int)client.gold);
        Assert.Equal(item.MoneyAmount, (int)client.money);

        // One gold short of the price, the tap brings no confirmation and no money.
        client.gold = item.GoldAmount - 1;
        Game.Type("tap GUITopContainer.btnMoney_Clicked", "tap WidgetShop.MoneyItems[1].btnMain_Clicked");
        Assert.NotEqual(POPUP.Sure, GUIManager.CurrentPopup.Popup);
        Assert.Equal(item.MoneyAmount, (int)client.money);
    }

    [Fact]
    public void AShopChestIsPaidInGoldAndOpened()
    {
        var client = Player(1000, 0);
        var chest = CommonDB.Chests[1];
        Game.Type("tap GUITopContainer.btnGold_Clicked", "tap WidgetShop.GotoChest", "tap WidgetShop.ChestItems[1].btnMain_Clicked");

        Assert.Equal(POPUP.OpenChest, GUIManager.CurrentPopup.Popup);
        Game.Type("tap WidgetChest.btnOK_Clicked", "wait 1");
        Assert.True(GUIManager.Me.OpeningChestEffect.gameObject.activeSelf);
        // The chest's price in gold is taken and its gold reward added. Money started at 0, so it
        // equals the chest's money.
        Assert.Equal(1000 - chest.BuyGold + chest.Gold, (int)client.gold);
        Assert.Equal(chest.Money, (int)client.money);
    }

    [Fact]
    public void AWatchedVideoGrantsItsRewardAndDisablesTheTileUntilTheNextOne()
    {
        var client = Player(0, 0);
        client.nxt_vid_money_time = client.nxt_vid_chest_time = 0;
        // Video rewards scale with the player's level multiplier and are rounded to the nearest
        // whole number.
        float mult = CommonDB.LevelADPrizeMltplyr(CommonDB.XPToLevel(client.xp));
        Game.Type("tap GUITopContainer.btnFreeVid_Clicked");
        // Ready the moment the wait ends.
        client.nxt_vid_gold_time = GameManager.CurrentTimeRough;
        // Refreshes the tiles so the gold video, ready now, shows as available.
        Shop.UpdateGUIInfo();
        Game.Type("tap WidgetShop.VidAdItems[1].btnMain_Clicked", "tap WidgetShop.VidAdItems[2].btnMain_Clicked");

        Assert.Equal(Mathf.RoundToInt(CommonDB.VidGoldAmount * mult), (int)client.gold);
        Assert.Equal(Mathf.RoundToInt(CommonDB.VidMoneyAmount * mult), (int)client.money);
        // Watching sets the next gold video `VidGoldTime` seconds ahead, allowing 2 seconds of
        // drift.
        Assert.InRange((int)client.nxt_vid_gold_time, GameManager.CurrentTimeRough + CommonDB.VidGoldTime - 2, GameManager.CurrentTimeRough + CommonDB.VidGoldTime);
        Assert.False(Tile<GUIShopItemContainer>("VidAdItems", 1).GetComponent<UIButton>().isEnabled);
        // Tapping the disabled tile makes `Game.Type` throw, and no second reward is paid.
        Assert.Throws<ArgumentException>(() => Game.Type("tap WidgetShop.VidAdItems[1].btnMain_Clicked"));
        Assert.Equal(Mathf.RoundToInt(CommonDB.VidGoldAmount * mult), (int)client.gold);

        Game.Type("tap WidgetShop.VidAdItems[0].btnMain_Clicked", "wait 1");
        Assert.True(GUIManager.Me.OpeningChestEffect.gameObject.activeSelf);
        Assert.InRange((int)client.nxt_vid_chest_time, GameManager.CurrentTimeRough + CommonDB.VidChestTime - 2, GameManager.CurrentTimeRough + CommonDB.VidChestTime);
    }

    [Fact]
    public void TheAdOverlayMovesPastNetworksThatNeverAnswerAndGivesUpAtTheEnd()
    {
        var client = Player(0, 0);
        var systems = CommonDB.ADSystems;
        try
        {
            // The first network never answers and the second one pays within the 5-second wait,
            // after which the overlay hides.
            CommonDB.ADSystems = new[] { ADSystem.Tapsell, ADSystem.UnityAds };
            client.nxt_vid_gold_time = 0;
            Game.Type("tap GUITopContainer.btnFreeVid_Clicked", "tap WidgetShop.VidAdItems[1].btnMain_Clicked");
            Assert.Equal(0, (int)client.gold);
            Assert.True(GUIManager.Me.LoadingAd.gameObject.activeSelf);
            Game.Type("wait 5");
            Assert.True(client.gold > 0);
            Assert.False(GUIManager.Me.LoadingAd.gameObject.activeSelf);

            // Each network that never answers gets its own wait before the overlay gives up.
            CommonDB.ADSystems = new[] { ADSystem.Tapsell, ADSystem.AdMob };
            client.gold = 0;
            client.nxt_vid_money_time = 0;
            Game.Type("wait 1", "tap WidgetShop.VidAdItems[2].btnMain_Clicked", "wait 6");
            // After 6 seconds the overlay still waits for the second network. By 11 seconds it
            // gives up, and no money is paid.
            Assert.True(GUIManager.Me.LoadingAd.gameObject.activeSelf);
            Game.Type("wait 5");
            Assert.False(GUIManager.Me.LoadingAd.gameObject.activeSelf);
            Assert.Equal(0, (int)client.money);
        }
        finally { CommonDB.ADSystems = systems; }
    }

    [Fact]
    public void APurchaseStopsUnpaidAndOnlyTheStoresCallbackGrantsItWithItsToken()
    {
        var client = Player(10, 0);
        // The VIP tap and `BuyMarketItem` only start purchases. With no store callback, no gold is
        // granted and no purchase key is stored.
        Game.Type("tap WidgetHome.btnShop_Clicked", "tap WidgetShop.VIPItem.btnMainClicked");
        Game.Type("tap WidgetHome.btnShop_Clicked");
        IAPManager.BuyMarketItem(IAPManager.ItemType.Gold, 2);
        Game.Type("wait 1");
        Assert.Equal(10, (int)client.gold);
        Assert.False(PlayerPrefs.HasKey("subs_item"));
        Assert.False(PlayerPrefs.HasKey("iap_item"));

        // The store's callback: native code stores "payload;token", then calls onBuyMarketItemFinished.
        PlayerPrefs.SetString("iap_item", "Gold,2;token-42");
        typeof(IAPManager).GetMethod("onBuyMarketItemFinished", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(IAPManager.Me, null);
        var queue = (Queue)typeof(PacketManager).GetField("PacketQueue", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        // The callback queues a request to the server that carries the item type, item ID and
        // token.
        Assert.Contains(queue.Cast<PacketManager.Packet>(), p => p.Url == "client_id/" + GameClient.MainId
            && p.ExtraInfo == "extra=iap&itemType=Gold&itemId=2&token=token-42");
        Assert.Equal(10 + CommonDB.BuyGoldItems[2].GoldAmount, (int)client.gold);
        // Once granted, the purchase key is removed, so the purchase is not granted a second time.
        Assert.False(PlayerPrefs.HasKey("iap_item"));
        Game.Type("wait 1");
    }
}
