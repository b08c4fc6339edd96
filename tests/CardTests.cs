/*
 * Drives the cards, card-upgrade and arenas screens with Game.Type taps and checks both the
 * widgets and the client data they change. The widgets' internal fields, such as the store and
 * deck card arrays and a card's UID, are read by reflection through HomeTests.Get. Each test
 * starts at Home and saves the client values it overwrites: deck slot, levels, parts, money, gold
 * and trophies. It puts them back in finally and returns Home, because every test shares the same
 * client.
 */
using System;
using System.Linq;
using Xunit;

public class CardTests
{
    static WidgetCards OpenCards()
    {
        // Waiting two seconds gives the store time to fill its cards before callers read the
        // arrays.
        Game.Type("tap WidgetHome.btnCards_Clicked", "wait 2");
        return GUIManager.Section<WidgetCards>();
    }

    static T Get<T>(object o, string field) => HomeTests.Get<T>(o, field);
    static CardMain[] Store(WidgetCards cards) => Get<CardMain[]>(cards, "StoreCards");
    static CardMain[] Deck(WidgetCards cards) => Get<CardMain[]>(cards, "DeckCards");

    /// <summary>
    /// Hidden store entries are skipped, and the result is the array index that a tap command
    /// names. It is -1 when no shown card has that UID.
    /// </summary>
    static int StoreIndex(WidgetCards cards, int uid) => Array.FindIndex(Store(cards), c => c.gameObject.activeSelf && Get<int>(c, "UID") == uid);

    [Fact]
    public void CardsListOwnedFirstFilterShowInfoAndPutACardIntoTheDeck()
    {
        HomeTests.AtHome();
        var client = GameManager.Client;
        int inDeck = client.deck_data[0].CardID, oldDeck2 = client.deck_data[2].CardID;
        // The spare card has a rarity in use, is released for the running version and sits in no
        // deck slot, so putting it into slot 2 is a real change.
        var spare = CommonDB.AllUnits.First(u => u.Rarity != CardMain.Rarity.NotUsed && u.ReleaseVer <= GameManager.Me.Version
            && client.deck_data.All(d => d.CardID != u.UID));
        int spareLevel = client.units_data[spare.UID].Level;
        try
        {
            // Level 0 counts as not owned here, as the ordering check below shows. Raising it to 1
            // lets the card be used, and finally restores the old level.
            if (spareLevel == 0) client.units_data[spare.UID].Level = 1;
            var cards = OpenCards();
            var shown = Store(cards).Where(c => c.gameObject.activeSelf).ToList();
            Assert.NotEmpty(shown);
            int firstUnowned = shown.FindIndex(c => client.units_data[Get<int>(c, "UID")].Level == 0);
            // Owned cards come first: once the first unowned card is found, every card after it
            // must be unowned too. -1 means every shown card is owned.
            Assert.True(firstUnowned < 0 || shown.Skip(firstUnowned).All(c => client.units_data[Get<int>(c, "UID")].Level == 0));

            Game.Type("tap WidgetCards.btnVehicle_Clicked");
            // The filter buttons show their state only through the sprite name, so the vehicle
            // filter reads On and All reads Off.
            Assert.Equal("slice Main Button On", cards.btnVehicles.normalSprite);
            Assert.Equal("slice Main Button Off", cards.btnAll.normalSprite);
            Game.Type("tap WidgetCards.btnAll_Clicked", "wait 1");

            // A card already in the deck.
            Game.Type($"tap WidgetCards.StoreCards[{StoreIndex(cards, inDeck)}].Clicked");
            Assert.True(cards.MyCardInfo.gameObject.activeInHierarchy);
            Assert.Same(Store(cards)[StoreIndex(cards, inDeck)], HomeTests.Get<CardMain>(cards.MyCardInfo, "MyCard"));
            Game.Type("tap CardInfo.BtnUse_Clicked");
            // Using a card already in the deck gives the already-in-deck message and closes the
            // info panel, without starting the deck choice.
            Assert.Contains(GameDic.tr(Dic.already_in_deck), Scene.Describe());
            Assert.False(cards.MyCardInfo.gameObject.activeInHierarchy);

            // A card out of the deck goes into the deck card tapped next.
            Game.Type($"tap WidgetCards.StoreCards[{StoreIndex(cards, spare.UID)}].Clicked", "tap CardInfo.BtnUse_Clicked");
            // After Use on a card outside the deck, every deck card waits for a click that picks
            // the slot it replaces.
            Assert.All(Deck(cards), c => Assert.Equal(CardMain.Type.AwaitingForClick, c.MyType));
            Game.Type("tap WidgetCards.DeckCards[2].Clicked");
            Assert.Equal(spare.UID, (int)client.deck_data[2].CardID);
            Assert.Equal(spare.UID, Get<int>(Deck(cards)[2], "UID"));
            Assert.All(Deck(cards), c => Assert.Equal(CardMain.Type.CardDeck, c.MyType));

            // A filter tapped while the cards still fill in: the earlier fill stops, the filter's fill alone shows them.
            HomeTests.AtHome();
            // Both taps go in one Type call with no wait, so the fill started by opening the
            // screen is still running when the filter is tapped.
            Game.Type("tap WidgetHome.btnCards_Clicked", "tap WidgetCards.btnVehicle_Clicked");
            int filling = Store(cards).Count(c => c.gameObject.activeSelf);
            Game.Type("wait 1");
            // More cards showing after a second than right after the tap means the filter's own
            // fill went on to add them.
            Assert.True(filling < Store(cards).Count(c => c.gameObject.activeSelf));
        }
        finally
        {
            client.deck_data[2].CardID = oldDeck2;
            client.units_data[spare.UID].Level = spareLevel;
            HomeTests.AtHome();
        }
    }

    [Fact]
    public void CardUpgradeWithMoneyOrSoonerWithGoldRefusesWhatIsShortAndStopsAtTheTopLevel()
    {
        HomeTests.AtHome();
        var client = GameManager.Client;
        var unit = client.units_data[0];
        var db = CommonDB.AllUnits[0];
        int level = unit.Level, parts = unit.Parts, money = client.money, gold = client.gold;
        try
        {
            unit.Level = 1;
            // The card holds the parts that level 2 needs plus 3, so exactly 3 parts should be
            // left after one upgrade.
            unit.Parts = CommonDB.LevelToParts(2) + 3;
            client.money = 10000;
            int xp = client.xp;
            var cards = OpenCards();
            string info = $"tap WidgetCards.StoreCards[{StoreIndex(cards, 0)}].Clicked";

            Game.Type(info, "tap CardInfo.BtnUpgrade_Clicked");
            Assert.Equal(POPUP.CardUpgrade, GUIManager.CurrentPopup.Popup);
            // Game.Type throws ArgumentException for this tap, which shows the sooner button
            // cannot be used while enough parts are held.
            Assert.Throws<ArgumentException>(() => Game.Type("tap WidgetCardUpgrade.btnUpgradeSooner_Clicked"));
            Game.Type("tap WidgetCardUpgrade.btnUpgrade_Clicked");
            Assert.Equal(2, (int)unit.Level);
            Assert.Equal(3, (int)unit.Parts);
            // Example: money starts at 10000 and drops by the level-2 cost for this card's rarity,
            // while xp rises by the level-2 xp.
            Assert.Equal(10000 - CommonDB.LevelToUpgradeCost(2, db.Rarity), (int)client.money);
            Assert.Equal(xp + CommonDB.LevelToUpgradeXP(2), (int)client.xp);

            // Too few parts: only sooner, for the gold it shows.
            unit.Parts = 0;
            client.gold = 1000;
            Game.Type(info, "tap CardInfo.BtnUpgrade_Clicked");
            Assert.Throws<ArgumentException>(() => Game.Type("tap WidgetCardUpgrade.btnUpgrade_Clicked"));
            // The gold price is read from the popup's label and must match exactly what the sooner
            // upgrade then takes.
            int price = int.Parse(GUIManager.Popup<WidgetCardUpgrade>().lblUpgradeSoonerCost.text);
            Assert.True(price > 0);
            Game.Type("tap WidgetCardUpgrade.btnUpgradeSooner_Clicked");
            Assert.Equal(3, (int)unit.Level);
            Assert.Equal(1000 - price, (int)client.gold);

            // Short of money, then of gold: the message, nothing changes.
            unit.Parts = 1000;
            client.money = 0;
            // Parts are plentiful but money is 0, so the regular upgrade shows the
            // not-enough-money message.
            Game.Type(info, "tap CardInfo.BtnUpgrade_Clicked", "tap WidgetCardUpgrade.btnUpgrade_Clicked");
            Assert.Contains(GameDic.tr(Dic.not_enogh_money), Scene.Describe());
            // Each refused case starts again from Home and a reopened cards screen.
            HomeTests.AtHome();
            unit.Parts = 0;
            client.gold = 0;
            OpenCards();
            Game.Type(info, "tap CardInfo.BtnUpgrade_Clicked", "tap WidgetCardUpgrade.btnUpgradeSooner_Clicked");
            Assert.Contains(GameDic.tr(Dic.not_enough_gold), Scene.Describe());
            // Level 3 is still the level from the sooner upgrade, so neither refused upgrade
            // changed it.
            Assert.Equal(3, (int)unit.Level);
            HomeTests.AtHome();

            // 18 is the top level here: Upgrade shows the max-upgrade message and the upgrade
            // popup stays closed.
            unit.Level = 18;
            OpenCards();
            Game.Type(info, "tap CardInfo.BtnUpgrade_Clicked");
            Assert.Contains(GameDic.tr(Dic.max_upgrade), Scene.Describe());
            Assert.False(GUIManager.Popup<WidgetCardUpgrade>().gameObject.activeInHierarchy);
        }
        finally
        {
            unit.Level = level; unit.Parts = parts; client.money = money; client.gold = gold;
            HomeTests.AtHome();
        }
    }

    [Fact]
    public void ArenasBrowseWithTheirMinimumTrophiesAndUnlockedCards()
    {
        HomeTests.AtHome();
        var client = GameManager.Client;
        int trophy = client.trophy;
        try
        {
            // Zero trophies makes the screen open on the first arena, where no left arrow shows.
            client.trophy = 0;
            Game.Type("tap WidgetHome.btnArenas_Clicked", "wait 1");
            var arenas = GUIManager.Section<WidgetArenas>();
            Assert.Equal(CommonDB.Arenas[0].Name, arenas.lblArenaName.text);
            Assert.False(arenas.objLeftArrow.activeInHierarchy);

            Game.Type("tap WidgetArenas.ArrowRight_Clicked");
            var arena = CommonDB.Arenas[1];
            Assert.Equal(arena.Name, arenas.lblArenaName.text);
            // N0 groups the digits by the current culture, so 1000 shows as 1,000 under an English
            // culture.
            Assert.Equal($"{arena.MinTrophy:N0}+", arenas.lblMinTrophy.text);
            // The names must match the units with UnlockArena 1 in CommonDB order, not only as a
            // set.
            Assert.Equal(CommonDB.AllUnits.Where(u => u.UnlockArena == 1).Select(u => u.Name),
                arenas.GetComponentsInChildren<CardMain>().Select(c => c.lblNameFull.text));
            Assert.True(arenas.objLeftArrow.activeInHierarchy);
        }
        finally { client.trophy = trophy; HomeTests.AtHome(); }
    }
}
