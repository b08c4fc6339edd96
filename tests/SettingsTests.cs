/*
 * Checks the settings popup, the start-of-session event popup and its rules for which events show,
 * the gift code, the rate-us prompt, the other-games install prize, the exit prompt, the version
 * gate at startup, request resending and the no-connection sign. The game's requests to the device
 * are written to the console as lines such as "[android] ..." or "[open url] ...". `Device`
 * captures that output while commands run, and tests search it. Several tests change shared
 * settings such as `CommonDB` versions, analytics tags or the server address, and restore them in
 * `finally`.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Settings, events and the start popup, gift code, rate us, our games, exit, the version gate, no connection.</summary>
public class SettingsTests
{
    /// <summary>
    /// Reports the current popup only while its widget is active in the hierarchy; a popup that is
    /// hidden or absent reads as `POPUP.None`.
    /// </summary>
    static POPUP Shown => GUIManager.CurrentPopup != null && GUIManager.CurrentPopup.PopupWidget.gameObject.activeInHierarchy ? GUIManager.CurrentPopup.Popup : POPUP.None;

    /// <summary>What the game asked of the device while the commands ran.</summary>
    static string Device(params string[] lines) => Device(() => Game.Type(lines));

    /// <summary>
    /// Redirects `Console.Out` to a buffer while `act` runs and restores the previous writer in
    /// `finally`, even if `act` throws. The text returned is only what was written during the call.
    /// </summary>
    internal static string Device(Action act)
    {
        var screen = Console.Out;
        var device = new StringWriter();
        Console.SetOut(device);
        try { act(); }
        finally { Console.SetOut(screen); }
        return device.ToString();
    }

    /// <summary>The device's answer to an install check, as its UnitySendMessage delivers it.</summary>
    static void Installed(bool installed) =>
        typeof(AndroidPlugin).GetMethod("onAppCheckedInstall", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(AndroidPlugin.Me, new object[] { installed ? "true" : "false" });

    /// <summary>
    /// The text of the toast that was shown last.
    /// </summary>
    static string Toast => GUIManager.Me.ToastScreen.lblMainText.text;

    [Fact]
    public void GraphicsAndVolumesAreStoredAndApplied()
    {
        Game.Home();
        Game.Type("tap GUITopContainer.btnSetting_clicked");
        Assert.Equal(POPUP.Setting, Shown);

        Game.Type("tap GUISettingState.btnStateOne_Clicked",
            "type GameSettings.AllSettings[1].objSlider.Slider 0.3", "type GameSettings.AllSettings[2].objSlider.Slider 0.6", "wait 2");
        // Graphics state one stores and applies quality level 0. State three, further down,
        // applies level 2.
        Assert.Equal(0, PlayerPrefs.GetInt("Graphics"));
        Assert.Equal(0, QualitySettings.qualityLevel);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("MusicVol"));
        Assert.Equal(0.3f, GUIManager.GuiCamera.GetComponent<AudioSource>().volume);
        Assert.Equal(0.6f, PlayerPrefs.GetFloat("AudioVol"));
        // The listener volume is compared to 2 decimal places.
        Assert.Equal(0.6f, AudioListener.volume, 2);

        Game.Type("tap GUISettingState.btnStateThree_Clicked", "type GameSettings.AllSettings[1].objSlider.Slider 1", "type GameSettings.AllSettings[2].objSlider.Slider 1", "back");
        Assert.Equal(2, QualitySettings.qualityLevel);
        // Back closes the settings popup.
        Assert.Equal(POPUP.None, Shown);
    }

    [Fact]
    public void StartPopupListsTheServersEventsAndItsButtonsAct()
    {
        Game.Home();
        // The image's cache can't be written (a folder in its place): the popup opens all the same.
        string cache = Path.Combine(Application.persistentDataPath, "event.png");
        // The cache file is deleted and a directory is created at the same path, so any attempt to
        // write the image file fails. The directory is deleted at the end of the test.
        File.Delete(cache);
        Directory.CreateDirectory(cache);
        Game.WithServer(() =>
        {
            // An empty gift code means none has been redeemed, so the gift-code event qualifies
            // and shows.
            GameManager.Client.gift_code = "";
            PacketManager.EventLoad();
            Game.Type("wait 1");
            Assert.Equal(POPUP.StartPopup, Shown);
            var popup = GUIManager.Popup<WidgetStartPopup>();
            // src/Data/Events.info: the upgrade event is only for an older version than the recommended one.
            Assert.Equal(new[] { "Gift code", "News channel" }, popup.EventButtons.Where(b => b.gameObject.activeSelf).Select(b => b.lblText.text));

            Assert.Contains("[android] showTelegramChannel: " + CommonDB.TelegramChannelID,
                Device("tap WidgetStartPopup.btnEvent_Clicked 1", "tap WidgetStartPopup.btnOneButton_Clicked"));
            // The first event button (index 0) leads, through Redeem, to the gift-code popup.
            Game.Type("tap WidgetStartPopup.btnEvent_Clicked 0", "tap WidgetStartPopup.btnRedeem_Clicked");
            Assert.Equal(POPUP.GiftCode, Shown);
        });
        Directory.Delete(cache);
    }

    [Fact]
    public void EventRowsFollowTheirCriteriaAndThePopupOpensWhenEveryImageIsIn()
    {
        Game.Home();
        int recommended = CommonDB.RecomandedVersion;
        // A cached image loads at once, inside the row loop's StartCoroutine.
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "rule-event.png"), new byte[] { 1, 2, 3 });
        File.Delete(Path.Combine(Application.persistentDataPath, "rule-missing.png"));
        try
        {
            // The popup waits for every event's image, and a failed download counts: here the second one fails.
            EventManager.Me.ResetFromDB(new[] { "1,true,,Website,Here,rule-event.png,https://example.com,Open,0", "2,true,,Website,Missing,rule-missing.png,https://example.com,Open,0" });
            // Nothing shows at once; the popup opens only after the wait, when both images have
            // finished, including the one that failed.
            Assert.Equal(POPUP.None, Shown);
            Game.Type("wait 1");
            Assert.Equal(POPUP.StartPopup, Shown);
            Assert.Equal(new[] { "Here", "Missing" }, GUIManager.Popup<WidgetStartPopup>().EventButtons.Where(b => b.gameObject.activeSelf).Select(b => b.lblText.text));
            Game.Type("back");

            // With the recommended version one above the game's, the `hasLastVer` criterion is
            // false. So "Latest" is hidden and "Upgrade" shows.
            CommonDB.RecomandedVersion = GameManager.Me.Version + 1;
            // The client already holds the gift code, so the `giftCode` event is hidden.
            GameManager.Client.gift_code = CommonDB.GiftCode;
            ZenrilorAnalytics.SetTag("sessions", 1);
            // One session and no rate-us choice yet let the `rateUs` event show.
            ZenrilorAnalytics.SetTag("rate_us", 0);
            EventManager.Me.ResetFromDB(new[]
            {
                "1,true,hasLastVer,Website,Latest,rule-event.png,https://example.com/latest,Open,0",
                "2,true,!hasLastVer,Upgrade,Upgrade,rule-event.png,com.example.lanebattle,Update,0",
                "3,true,giftCode,GiftCode,Gift,rule-event.png,,Redeem,0",
                "4,true,rateUs,RateUs,Rate,rule-event.png,,Rate,0",
                "5,false,,Cafe,Hidden,rule-event.png,com.example.cafe,Go,0",
                "6,true,,Website,Site,rule-event.png,https://example.com/site#https://example.com/other,Open,0",
            });
            Game.Type("wait 1");
            Assert.Equal(POPUP.StartPopup, Shown);
            var popup = GUIManager.Popup<WidgetStartPopup>();
            // "Latest" and "Gift" fail their criteria, and "Hidden" is turned off by its second
            // field ("false"). That leaves Upgrade, Rate and Site, in row order.
            Assert.Equal(new[] { "Upgrade", "Rate", "Site" }, popup.EventButtons.Where(b => b.gameObject.activeSelf).Select(b => b.lblText.text));

            Assert.Contains("[android] showApp: com.example.lanebattle", Device("tap WidgetStartPopup.btnEvent_Clicked 0", "tap WidgetStartPopup.btnOneButton_Clicked"));
            // The link field holds two addresses joined by '#'. The check, which ends with a
            // newline, requires that only the part before '#' is opened.
            Assert.Contains("[open url] https://example.com/site" + Environment.NewLine, Device("tap WidgetStartPopup.btnEvent_Clicked 2", "tap WidgetStartPopup.btnOneButton_Clicked"));
            Game.Type("tap WidgetStartPopup.btnEvent_Clicked 1", "tap WidgetStartPopup.btnRateUs_Clicked");
            // Rate us sets the `rate_us` tag to 1 and closes the popup. The tag is reset in
            // `finally`.
            Assert.Equal(1, ZenrilorAnalytics.GetTag<int>("rate_us", 0));
            Assert.Equal(POPUP.None, Shown);
        }
        finally
        {
            CommonDB.RecomandedVersion = recommended;
            ZenrilorAnalytics.SetTag("rate_us", 0);
        }
    }

    [Fact]
    public void GiftCodeGrantsItsGoldOnceAndTellsWrongAndUsedCodes()
    {
        Game.Home();
        var client = GameManager.Client;
        client.gift_code = "";
        client.gold = 50;
        GUIManager.ShowPopupMessage(POPUP.GiftCode);

        // An empty field matches the empty code of a player who never redeemed one: "used", no gold.
        Game.Type("type WidgetGiftCode.lblInput", "tap WidgetGiftCode.btnRedeem_Clicked");
        // The empty input equals the player's empty stored code, so it reports "used" rather than
        // "incorrect".
        Assert.Equal(GameDic.tr(Dic.gift_used), Toast);
        Game.Type("wait 2", "type WidgetGiftCode.lblInput nope", "tap WidgetGiftCode.btnRedeem_Clicked");
        Assert.Equal(GameDic.tr(Dic.gift_incorrect), Toast);
        // Neither failed attempt changes the 50 gold.
        Assert.Equal(50, (int)client.gold);

        // The code is typed in upper case and still grants the gold, so the match ignores case.
        Game.Type("wait 2", "type WidgetGiftCode.lblInput " + CommonDB.GiftCode.ToUpper(), "tap WidgetGiftCode.btnRedeem_Clicked");
        Assert.Equal(50 + CommonDB.GiftGold, (int)client.gold);
        Assert.Equal(POPUP.None, Shown);

        GUIManager.ShowPopupMessage(POPUP.GiftCode);
        // Redeeming the same code again only reports "used"; the gold stays at 50 plus one grant.
        Game.Type("wait 2", "type WidgetGiftCode.lblInput " + CommonDB.GiftCode, "tap WidgetGiftCode.btnRedeem_Clicked");
        Assert.Equal(GameDic.tr(Dic.gift_used), Toast);
        Assert.Equal(50 + CommonDB.GiftGold, (int)client.gold);
        Game.Type("back");
    }

    [Fact]
    public void RateUsComesAfterThreeWinsAndSavesTheChoice()
    {
        Game.Home();
        var client = GameManager.Client;
        int rated = client.rate_us, won = client.win_no;
        try
        {
            // Each case gives the button tapped, then the `rate_us` value and win count expected
            // in the saved prefs. Later saves 0 and resets wins to 0. Never saves -1 and keeps 3
            // wins. Rate saves 1, keeps 3 wins and sends the bundle ID to the device.
            foreach (var (choice, rate, wins) in new[] { ("btnLater_Clicked", 0, 0), ("btnNever_Clicked", -1, 3), ("btnRateUS_Clicked", 1, 3) })
            {
                client.rate_us = 0;
                client.win_no = 3;
                // `MissionTrophy` is set to 1 for each reload; `finally` puts it back to 0.
                MissionManager.MissionTrophy = 1;
                GameManager.Me.LoadMainBase();
                Game.Type("wait 2");
                Assert.Equal(POPUP.RateUs, Shown);

                var device = Device("tap WidgetRateUs." + choice);
                Assert.Equal(POPUP.None, Shown);
                // A fresh client loaded from PlayerPrefs shows that the choice was saved and not
                // only held in memory.
                var saved = new GameClient(false);
                saved.LoadFromPrefs();
                Assert.Equal((rate, wins), ((int)saved.rate_us, (int)saved.win_no));
                // Only the Rate choice writes the bundle ID to the device output.
                Assert.Equal(rate == 1, device.Contains(CommonDB.BundleID));
            }

            // Fewer than three wins: no prompt.
            client.rate_us = 0;
            client.win_no = 2;
            GameManager.Me.LoadMainBase();
            Game.Type("wait 2");
            Assert.Equal(POPUP.None, Shown);
        }
        finally
        {
            MissionManager.MissionTrophy = 0;
            client.rate_us = rated;
            client.win_no = won;
        }
    }

    [Fact]
    public void OurGamesPaysTheInstallPrizeOnlyWhenTheDeviceHasTheApp()
    {
        Game.Home();
        var game = CommonDB.OurGames[0];
        var client = GameManager.Client;
        // Clearing the game's tag makes its prize unpaid at the start of the test.
        ZenrilorAnalytics.SetTag(game.Bundle, 0);
        int gold = client.gold;

        // Opening the popup asks the device whether the app is installed. The answer comes back
        // through `Installed`.
        Assert.Contains("[android] isAppAvailable: AndroidPlugin | " + game.Bundle, Device("tap WidgetHome.btnZenrilorGames_Clicked"));
        var widget = GUIManager.Popup<WidgetOurGames>();
        Installed(false);
        Assert.Equal("+" + game.Prize, widget.lblPrize.text);
        Assert.Equal(GameDic.tr(Dic.install_get_prize), widget.lblInstall.text);

        // Not installed: the store page opens and nothing is paid.
        Game.Type("tap WidgetOurGames.btnInstall_Clicked");
        // Tapping install and then answering "not installed" opens the store page for the bundle.
        Assert.Contains("[android] showApp: " + game.Bundle, Device(() => Installed(false)));
        Assert.Equal(gold, (int)client.gold);

        Game.Type("tap WidgetOurGames.btnInstall_Clicked");
        // With an answer of "installed" after the tap, the prize is paid, and the popup closes
        // after a second.
        Installed(true);
        Assert.Equal(gold + (int)game.Prize, (int)client.gold);
        Game.Type("wait 1");
        Assert.Equal(POPUP.None, Shown);

        // Paid once: the prize button gives way to the installed badge.
        Game.Type("tap WidgetHome.btnZenrilorGames_Clicked");
        Assert.False(widget.btnInstallPrize.gameObject.activeSelf);
        Assert.True(widget.objInstalled.activeSelf);
        Game.Type("back");
    }

    [Fact]
    public void BackOnHomeAsksToExitAndExitQuits()
    {
        Game.Home();
        bool quit = false;
        Action quitting = () => quit = true;
        // The handler is removed in `finally`, so later tests do not set this local. The last back
        // closes the exit popup if it is still open.
        Application.quitting += quitting;
        try
        {
            Game.Type("back");
            Assert.Equal(POPUP.Exit, Shown);
            Game.Type("tap WidgetExit.btnExit_Clicked");
            Assert.True(quit);
        }
        finally
        {
            Application.quitting -= quitting;
            Game.Type("back");
        }
    }

    /// <summary>GameManager.Start again, on a second GameManager of the same version, as a new launch reaches it.</summary>
    static string StartAgain() => Device(() =>
    {
        // The new object copies the running game's version, so the second `GameManager` sees the
        // same version checks as a new launch.
        var go = new GameObject("GameManager again");
        go.AddComponent<GameManager>().Version = GameManager.Me.Version;
        // One frame runs the new component's `Start`. The object is then destroyed, and a further
        // frame lets the destroy finish.
        Engine.Frame();
        UnityEngine.Object.Destroy(go);
        Engine.Frame();
    });

    [Fact]
    public void VersionGateStopsTheStartOnForcedUpgradeAndGoesOnAfterOptional()
    {
        Game.Boot();
        int min = CommonDB.MinVersion, recommended = CommonDB.RecomandedVersion;
        var client = GameManager.Client;
        var opponent = GameManager.Opponent;
        try
        {
            CommonDB.MinVersion = CommonDB.RecomandedVersion = GameManager.Me.Version + 1;
            // Both limits above the game's version force an upgrade. `Start` stops before loading
            // a client, so the same client object remains.
            Assert.Contains("[android] showUpgradeMessage: " + CommonDB.BundleID, StartAgain());
            Assert.Same(client, GameManager.Client);

            CommonDB.MinVersion = GameManager.Me.Version;
            // The game is at the minimum but below the recommended version, so only the optional
            // message appears. The start goes on and loads a new client, which is why the
            // originals are put back in `finally`.
            var device = StartAgain();
            Assert.Contains("[android] showOptionalUpgradeMessage: " + CommonDB.BundleID, device);
            Assert.DoesNotContain("showUpgradeMessage", device);
            Assert.NotSame(client, GameManager.Client);

            CommonDB.RecomandedVersion = GameManager.Me.Version;
            // At the recommended version, no upgrade message of either kind appears.
            Assert.DoesNotContain("Upgrade", StartAgain());
        }
        finally
        {
            CommonDB.MinVersion = min;
            CommonDB.RecomandedVersion = recommended;
            GameManager.Client = client;
            GameManager.Opponent = opponent;
        }
    }

    [Fact]
    public void ARequestSentAgainAfterItsTimeoutIsAnsweredOnceAndTheNextOneStillGoesOut()
    {
        Game.Home();
        var packets = (PacketManager)Resources.FindObjectsOfTypeAll(typeof(PacketManager)).Single();
        float timeOut = packets.TimeOut;
        var answers = new System.Collections.Generic.List<string>();
        try
        {
            // The first reply is slower than the timeout: two frames send the request before it lands.
            packets.TimeOut = 0;
            PacketManager.ClientLoad("first", new GameClient(false), b => answers.Add("first"));
            PacketManager.ClientLoad("second", new GameClient(false), b => answers.Add("second"));
            // `Update` is private and is called through reflection, so the two resends happen
            // before any reply can arrive.
            var update = typeof(PacketManager).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic);
            update.Invoke(packets, null);
            update.Invoke(packets, null);
            Game.Type("wait 0.5");
        }
        finally { packets.TimeOut = timeOut; }
        // Each callback runs exactly once and in order, even though the first request went out
        // more than once.
        Assert.Equal(new[] { "first", "second" }, answers);
    }

    [Fact]
    public void NoConnectionShowsWhenAnOnlineRequestFails()
    {
        Game.Home();
        // The no-connection sign is read from the single `PacketManager` the scene holds.
        var sign = ((PacketManager)Resources.FindObjectsOfTypeAll(typeof(PacketManager)).Single()).NoConnection;
        string address = ServerManager.IPAdress;
        // Nothing listens there, with or without the server stand-in.
        ServerManager.IPAdress = "127.0.0.2";
        try
        {
            Game.Type("tap WidgetHome.btnLeaderBoard_Clicked", "wait 1");
            Assert.True(sign.gameObject.activeInHierarchy);
        }
        finally
        {
            ServerManager.IPAdress = address;
            Game.Type("back");
        }
    }
}
