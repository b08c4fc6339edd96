/*
 * Tests the Home section: trophies, arena name and the upgradable-card count, the Back key, the
 * chest slots and the daily and victory chests. AtHome resets the screen and empties the chest
 * slots. Slots writes chest ids and finish times straight into the client's slot data, and Get
 * reads widget fields by reflection for this class and CardTests. Home shows client changes only
 * at its once-a-second refresh, so tests wait just over a second before reading labels. Times are
 * compared with GameManager.CurrentTimeRough.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeTests
{
    /// <summary>Home shown, no popup, no chest opening, no toast left; the chest slots empty.</summary>
    internal static WidgetHome AtHome()
    {
        Game.Home();
        // Home shown anew, so its slots hold the current client's chests.
        GUIManager.GoToSection(SECTION.Arenas);
        Game.Type("wait 1");
        GUIManager.GoToSection(SECTION.Home);
        PlayerPrefs.DeleteKey("subs_item");
        // ChestID -1 with finish time 0 is an empty slot, the same values an empty ClientChest
        // sorts last with.
        foreach (var slot in GameManager.Client.chestlist_data) { slot.ChestID = -1; slot.FinishTime = 0; }
        // Two seconds let the refresh show the emptied slots before a test reads them.
        Game.Type("wait 2");
        return GUIManager.Section<WidgetHome>();
    }

    /// <summary>A field the game keeps internal (the slots and cards the widgets build).</summary>
    internal static T Get<T>(object o, string field) =>
        (T)o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);

    /// <summary>
    /// Slot i takes the i-th pair, and slots past the given pairs keep their values, so callers
    /// start from AtHome's empty slots.
    /// </summary>
    static void Slots(params (int chest, int finish)[] slots)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            GameManager.Client.chestlist_data[i].ChestID = slots[i].chest;
            GameManager.Client.chestlist_data[i].FinishTime = slots[i].finish;
        }
    }

    [Fact]
    public void HomeShowsTheArenaTrophiesAndUpgradableCardsAndBackAsksToExit()
    {
        var home = AtHome();
        var client = GameManager.Client;
        int trophy = client.trophy, parts = client.units_data[0].Parts;
        try
        {
            // With 1000 parts, card 0 counts as upgradable when its level is between 1 and 17.
            client.units_data[0].Parts = 1000;
            Game.Type("tap WidgetHome.btnArenas_Clicked", "back", "wait 1");
            // Trophies changed while Home shows (a later update) appear at its next refresh.
            client.trophy = 350;
            Game.Type("wait 1.1");

            Assert.Equal(SECTION.Home, GUIManager.CurrentSection.Section);
            Assert.Equal("350", home.lbltrophy.text);
            Assert.Equal(CommonDB.Arenas[CommonDB.TrophyToArena(350)].Name, home.lblArenaName.text);
            Assert.NotEqual(CommonDB.Arenas[0].Name, home.lblArenaName.text);
            // Example: a level-5 card counts once its parts reach LevelToParts(6); cards at level
            // 0 or 18 never count.
            int upgradable = client.units_data.Count(u => u.Level > 0 && u.Level < 18 && u.Parts >= CommonDB.LevelToParts(u.Level + 1));
            Assert.True(home.lblUpgradeCards.gameObject.activeInHierarchy);
            Assert.Equal(upgradable.ToString(), home.lblUpgradeCards.text);

            Game.Type("back");
            // Back on Home opens the exit popup, and the second Back closes it again.
            Assert.Equal(POPUP.Exit, GUIManager.CurrentPopup.Popup);
            Assert.True(GUIManager.CurrentPopup.PopupWidget.gameObject.activeInHierarchy);
            Game.Type("back");
        }
        finally { client.trophy = trophy; client.units_data[0].Parts = parts; }
    }

    [Fact]
    public void ChestSlotUnlocksOneAtATimeAndOpensNowForGold()
    {
        var home = AtHome();
        var client = GameManager.Client;
        // Slot 0 holds chest 1 and slot 1 holds chest 0, both with finish time 0, which means not
        // started.
        Slots((1, 0), (0, 0));
        client.gold = 1000;
        Game.Type("wait 1.1");
        Assert.Contains("StartUnlock: Start unlock", Scene.Describe());

        Game.Type("tap WidgetHome.ChestSlots[0].OpenChest_Clicked");
        var chest = GUIManager.Popup<WidgetChest>();
        Assert.Equal(POPUP.OpenChest, GUIManager.CurrentPopup.Popup);
        Assert.True(chest.objStart.activeInHierarchy);
        Game.Type("tap WidgetChest.btnOK_Clicked");
        // The finish time is the chest's Time from now. The range allows one second less because
        // the rough clock may tick between the tap and this check.
        Assert.InRange(client.chestlist_data[0].FinishTime - GameManager.CurrentTimeRough, CommonDB.Chests[1].Time - 1, CommonDB.Chests[1].Time);
        Assert.True(Get<GUISampleChestContainer[]>(home, "ChestSlots")[0].OpenSooner.activeInHierarchy);

        // Another chest may not start while this one runs.
        Game.Type("tap WidgetHome.ChestSlots[1].OpenChest_Clicked", "tap WidgetChest.btnOK_Clicked");
        // A finish time still 0 shows that slot 1 did not start.
        Assert.Equal(0, (int)client.chestlist_data[1].FinishTime);
        Assert.Contains(GameDic.tr(Dic.another_chest_running), Scene.Describe());
        Game.Type("wait 2");

        // Not enough gold to open now: the message and the shop; nothing is spent.
        client.gold = 0;
        Game.Type("tap WidgetHome.ChestSlots[0].OpenChest_Clicked");
        // A running chest opens the popup in its open-now view.
        Assert.True(chest.objOpenNow.activeInHierarchy);
        Game.Type("tap WidgetChest.btnOK_Clicked");
        Assert.Contains(GameDic.tr(Dic.not_enough_gold), Scene.Describe());
        Assert.Equal(1, (int)client.chestlist_data[0].ChestID);
        AtHome();

        Slots((1, GameManager.CurrentTimeRough + 600));
        client.gold = 1000;
        int price = CommonDB.TimeToGold(600);
        Game.Type("tap WidgetHome.ChestSlots[0].OpenChest_Clicked");
        Assert.Equal(price.ToString(), chest.lblHurryGold.text);
        Game.Type("tap WidgetChest.btnOK_Clicked");
        // The price follows the time left, which may drop from 600 to 599 seconds by the tap. So
        // the gold lies between those two prices taken from 1000, plus the chest's own gold.
        Assert.InRange((int)client.gold, 1000 - price + CommonDB.Chests[1].Gold, 1000 - CommonDB.TimeToGold(599) + CommonDB.Chests[1].Gold);
        Assert.True(GUIManager.Me.OpeningChestEffect.gameObject.activeInHierarchy);
        Assert.Equal(-1, (int)client.chestlist_data[0].ChestID);
    }

    [Fact]
    public void OpeningADoneChestGrantsItsRowClearsTheSlotAndMovesTheOthersUp()
    {
        var home = AtHome();
        var client = GameManager.Client;
        // Slot 0 finished one second ago, slot 1 holds chest 0 and slot 2 holds chest 3.
        Slots((2, GameManager.CurrentTimeRough - 1), (0, 0), (3, 0));
        int money = client.money, gold = client.gold, parts = client.units_data.Sum(u => (int)u.Parts);
        var row = CommonDB.Chests[2];
        Game.Type("tap WidgetHome.ChestSlots[0].OpenChest_Clicked");
        Assert.True(GUIManager.Popup<WidgetChest>().objOpen.activeInHierarchy);

        Game.Type("tap WidgetChest.btnOK_Clicked");
        Assert.Equal(money + row.Money, (int)client.money);
        Assert.Equal(gold + row.Gold, (int)client.gold);
        Assert.Equal(parts + row.Common + row.Rare + row.Epic, client.units_data.Sum(u => (int)u.Parts));
        // The opened slot is cleared and the others move up: 2, 0, 3, -1, -1 becomes 0, 3, -1, -1,
        // -1.
        Assert.Equal(new[] { 0, 3, -1, -1, -1 }, client.chestlist_data.Select(c => (int)c.ChestID));
        Assert.Contains(row.Name, Scene.Describe());

        // The cards flip, then Back closes the chest.
        var opening = GUIManager.Me.OpeningChestEffect;
        // Back becomes enabled only after the cards have flipped, which takes the five-second
        // wait.
        Game.Type("wait 5");
        Assert.Equal("+" + row.Money.ToString("N0"), opening.lblOpenMoney.text);
        Assert.True(opening.BackButton.enabled);
        Game.Type("tap GUIOpeningChest.BackButton_Clicked");
        Assert.False(opening.gameObject.activeInHierarchy);
        // Slot 0 now holds the unstarted chest 0 and offers StartUnlock, while the empty slot 2
        // does not.
        Assert.True(Get<GUISampleChestContainer[]>(home, "ChestSlots")[0].StartUnlock.activeInHierarchy);
        Assert.False(Get<GUISampleChestContainer[]>(home, "ChestSlots")[2].StartUnlock.activeInHierarchy);
    }

    [Fact]
    public void DailyAndVictoryChestsOpenOnlyWhenReady()
    {
        var home = AtHome();
        var client = GameManager.Client;
        client.chest_end_time = 0;
        client.vicchest_end_time = 0;
        // Three wins give a progress of 3 / 5 = 0.6, and the victory chest stays not ready until
        // the count reaches 5, as set below.
        client.vicchest_winno = 3;
        // Home refreshes once a second.
        Game.Type("wait 1.5");
        Assert.True(home.objDailyChestReady.activeInHierarchy);
        Assert.False(home.objVictoryChestReady.activeInHierarchy);
        Assert.Equal(0.6f, home.prgVictoryChestWinNo.value, 3);
        // Game.Type throws for a button that cannot be tapped, here the victory chest that is not
        // ready.
        Assert.Throws<System.ArgumentException>(() => Game.Type("tap WidgetHome.btnVictoryChest_Clicked"));

        int money = client.money;
        Game.Type("tap WidgetHome.btnDailyChest_Clicked", "wait 1");
        Assert.Equal(money + CommonDB.Chests[2].Money, (int)client.money);
        Assert.True(home.objDailyChestRemain.activeInHierarchy);
        Assert.NotEqual("", home.lblDailyChestTimer.text);
        // Back cannot be tapped until the cards finish flipping.
        Assert.Throws<System.ArgumentException>(() => Game.Type("tap GUIOpeningChest.BackButton_Clicked"));
        Game.Type("wait 5", "tap GUIOpeningChest.BackButton_Clicked");
        Assert.Throws<System.ArgumentException>(() => Game.Type("tap WidgetHome.btnDailyChest_Clicked"));

        client.vicchest_winno = 5;
        Game.Type("wait 1.5", "tap WidgetHome.btnVictoryChest_Clicked", "wait 1");
        Assert.Equal(money + CommonDB.Chests[2].Money + CommonDB.Chests[3].Money, (int)client.money);
        // Opening the victory chest resets the win count to 0 and starts its timer.
        Assert.Equal(0, (int)client.vicchest_winno);
        Assert.True(home.lblVictoryChestTimer.gameObject.activeInHierarchy);
    }
}
