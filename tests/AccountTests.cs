/*
 * Drives the booted game through its account screens and, inside Game.WithServer, against a
 * running server, checking both the client's state and the record the server loads back. All tests
 * share one booted game, so the constructor boots it and copies the player's record, and Dispose
 * puts that record back, saves it and refreshes the shown name and avatar. Relaunch reruns the
 * game's start on whatever PlayerPrefs hold. NewPlayer deletes the saved ClientId first so the
 * start creates a player, and OnServer reads a record by id into a fresh GameClient. UI steps go
 * through Game.Type scripts, and Engine.Run advances game time so that replies and toasts arrive
 * before the asserts.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>The account jobs: new and returning player, profile, name, avatar, restore, invite, server-side updates.</summary>
public class AccountTests : IDisposable
{
    // The player as the test found it, given back after it (the tests share one booted game).
    readonly Dictionary<string, object> player;

    public AccountTests()
    {
        Game.Boot();
        // The constructor copies the entries, so changes the test makes through GameManager.Client
        // don't reach this saved copy.
        player = new Dictionary<string, object>(GameManager.Client.MongoClient);
    }

    public void Dispose()
    {
        // The record is put back before UpdateLocalClient and SaveToPrefs, so both the live client
        // and the PlayerPrefs that a later Relaunch reads hold the original player. The final
        // Engine.Run lets a second of game time pass before the next test.
        Game.Home();
        GameManager.Client.MongoClient = player;
        GameManager.Client.UpdateLocalClient();
        GameManager.Client.SaveToPrefs();
        GUIFiller.UpdateClientName();
        GUIFiller.UpdateClientAvatar();
        Engine.Run(1f);
    }

    /// <summary>The game's start again (GameManager.Start), as a relaunch runs it on the saved PlayerPrefs.</summary>
    static void Relaunch()
    {
        // Start is non-public, so it is found by reflection and invoked on the live
        // GameManager.Me. The 1.5 seconds of Engine.Run leave time for the start's server exchange
        // to finish.
        typeof(GameManager).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(GameManager.Me, null);
        Engine.Run(1.5f);
    }

    /// <summary>A new player on the running server: the start without a saved id creates one.</summary>
    static void NewPlayer()
    {
        // With no saved id the start creates a new player, and the assert checks that it stored
        // the new id again.
        PlayerPrefs.DeleteKey("ClientId");
        Relaunch();
        Assert.True(PlayerPrefs.HasKey("ClientId"));
    }

    /// <summary>The player's record as the server holds it.</summary>
    static GameClient OnServer(string id)
    {
        // The record is filled by ClientLoad's reply. body changes only if the callback runs, so
        // NotNull fails both when no answer came and when the answer was null, which is what an
        // unknown id gives in the first test.
        var loaded = new GameClient(false);
        string body = null;
        PacketManager.ClientLoad(id, loaded, b => body = b);
        Engine.Run(0.5f);
        Assert.NotNull(body);
        return loaded;
    }

    /// <summary>
    /// This is null while the toast screen is hidden, so an assert against a message also fails
    /// when no toast is showing.
    /// </summary>
    static string Toast => GUIManager.Me.ToastScreen.gameObject.activeInHierarchy ? GUIManager.Me.ToastScreen.lblMainText.text : null;

    [Fact]
    public void NewPlayerIsCreatedOnTheServerAndAReturningPlayerKeepsItsDataAndUpdatesIt()
    {
        Game.WithServer(() =>
        {
            // The server's reply comes later than a second: the start waits for the id.
            var packets = ServerManager.Me.GetComponent<PacketManager>();
            PlayerPrefs.DeleteKey("ClientId");
            GameManager.AllDataGatheredFromServer = false;
            // The PacketManager is disabled across Relaunch, so the start is still waiting when
            // the assert below runs. The finally turns it back on even if Relaunch throws, because
            // the later steps and tests need it.
            packets.enabled = false;
            try { Relaunch(); }
            finally { packets.enabled = true; }
            Assert.False(GameManager.AllDataGatheredFromServer);
            Engine.Run(1.5f);
            Assert.True(GameManager.AllDataGatheredFromServer);
            Assert.True(PlayerPrefs.HasKey("ClientId"));
            string id = GameClient.MainId;
            Assert.Equal(GameManager.Client.name, OnServer(id).name);
            Assert.Equal(GameManager.Client.name, GUIManager.Me.TopWidget.lblClientName.text);

            // The gold is set locally and saved to PlayerPrefs only. Reading back 1234 after the
            // relaunch, both locally and from the server, shows that the returning player keeps
            // its saved data and that the server ends up holding it too.
            GameManager.Client.gold = 1234;
            GameManager.Client.SaveToPrefs();
            Relaunch();
            Assert.Equal(id, GameClient.MainId);
            Assert.Equal(1234, (int)GameManager.Client.gold);
            Assert.Equal(1234, (int)OnServer(id).gold);

            // A client the server doesn't know: the load fails and says so.
            string body = "";
            // body starts as "" rather than null, so the Null assert passes only if the callback
            // really ran and was given null.
            PacketManager.ClientLoad("unknown", new GameClient(false), b => body = b);
            Engine.Run(0.5f);
            Assert.Null(body);
        });
    }

    [Fact]
    public void ProfileShowsNameCodeTrophiesAndLevel()
    {
        Game.Home();
        // The trophy is set directly before the profile opens, so "Trophies: 123" shows that the
        // popup reads the live client's value.
        GameManager.Client.trophy = 123;
        Game.Type("tap GUITopContainer.btnClient_Clicked");

        var profile = GUIManager.Popup<WidgetClientProperties>();
        Assert.Equal(GameManager.Client.name, profile.lblClientName.text);
        Assert.Equal(GameClient.ClientNoToInvID(GameClient.MainNo), profile.lblClientID.text);
        Assert.Equal("Trophies: 123", profile.lblTrophy.text);
        Assert.Equal("Level " + CommonDB.XPToLevel(GameManager.Client.xp), profile.lblLevel.text);
    }

    [Fact]
    public void ChangedNameIsUnmarkedShownAndSavedAndAnEmptyNameIsRefused()
    {
        Game.WithServer(() =>
        {
            NewPlayer();
            Game.Home();
            // The input "Bob: the #1" comes out as "Bob the 1": the colon and the hash are dropped
            // and the spaces kept. The same result shows in the top widget and in the record the
            // server loads.
            Game.Type("tap GUITopContainer.btnClient_Clicked", "tap WidgetClientProperties.btnChangeName_Clicked",
                "type WidgetChangeName.lblInput Bob: the #1", "tap WidgetChangeName.btnOK_Clicked");
            Assert.Equal("Bob the 1", GUIManager.Me.TopWidget.lblClientName.text);
            Assert.Equal("Bob the 1", OnServer(GameClient.MainId).name);

            // With no text typed, OK is disabled, and tapping it makes Game.Type throw
            // ArgumentException; the name stays as it was.
            Game.Type("tap WidgetClientProperties.btnChangeName_Clicked", "type WidgetChangeName.lblInput");
            Assert.False(GUIManager.Popup<WidgetChangeName>().btnOK.isEnabled);
            Assert.Throws<ArgumentException>(() => Game.Type("tap WidgetChangeName.btnOK_Clicked"));
            Assert.Equal("Bob the 1", GameManager.Client.name);
        });
    }

    [Fact]
    public void SelectedAvatarIsSavedAndShown()
    {
        Game.WithServer(() =>
        {
            NewPlayer();
            Game.Home();
            // Adding one and wrapping picks an avatar different from the current one: 3 gives 4,
            // and 14 gives 0.
            int avatar = (GameManager.Client.avatar_no + 1) % 15;
            Game.Type("tap WidgetHome.btnAvatar_Clicked", "tap WidgetSelectAvatar.Avatars[" + avatar + "].btnClicked", "tap WidgetSelectAvatar.btnOk_Clicked");
            Assert.Equal(avatar, GameManager.Client.avatar_no);
            Assert.Equal("avatar_" + avatar, GUIManager.Popup<WidgetClientProperties>().iconAvatar.spriteName);
            Assert.Equal(avatar, OnServer(GameClient.MainId).avatar_no);
        });
    }

    [Fact]
    public void RestoreCodeBringsBackAnotherAccountAndRefusesWrongAndOwnCodes()
    {
        Game.WithServer(() =>
        {
            NewPlayer();
            // The name is changed through PacketManager rather than the UI. Alice's id and code
            // are read before the second NewPlayer replaces the main client.
            PacketManager.ClientChangeName("Alice");
            string aliceId = GameClient.MainId, aliceCode = GameClient.MainUsername;
            NewPlayer();
            PacketManager.ClientChangeName("Bob");
            Engine.Run(0.5f);
            Game.Home();

            Game.Type("tap GUITopContainer.btnClient_Clicked", "tap WidgetClientProperties.btnManualRecovery_Clicked");
            Assert.Equal(GameClient.MainUsername, GUIManager.Popup<WidgetSaveRestore>().lblMyCode.text);
            // Only the part of Alice's code before its first '-' is given, which is refused as
            // restore_incorrect_id. Next, the full code with a 1 added is refused as
            // inv_incorrect_id, and the player's own code as inv_my_code; the name stays "Bob"
            // through all three.
            Game.Type("type WidgetSaveRestore.lblInput " + aliceCode.Split('-')[0], "tap WidgetSaveRestore.btnRestore_Clicked");
            Assert.Equal(GameDic.tr(Dic.restore_incorrect_id), Toast);
            Game.Type("wait 2", "type WidgetSaveRestore.lblInput " + aliceCode + "1", "tap WidgetSaveRestore.btnRestore_Clicked");
            Assert.Equal(GameDic.tr(Dic.inv_incorrect_id), Toast);
            Game.Type("wait 2", "type WidgetSaveRestore.lblInput " + GameClient.MainUsername, "tap WidgetSaveRestore.btnRestore_Clicked");
            Assert.Equal(GameDic.tr(Dic.inv_my_code), Toast);
            Assert.Equal("Bob", GameManager.Client.name);

            // Alice's code in upper case still restores her, so the code is matched whatever its
            // case. The client then takes on her name, id and code at once, while the toast asks
            // for a restart.
            Game.Type("wait 2", "tap GUITopContainer.btnClient_Clicked", "tap WidgetClientProperties.btnManualRecovery_Clicked",
                "type WidgetSaveRestore.lblInput " + aliceCode.ToUpper(), "tap WidgetSaveRestore.btnRestore_Clicked");
            Assert.Equal(GameDic.tr(Dic.restart_to_take_effect), Toast);
            Assert.Equal("Alice", GameManager.Client.name);
            Assert.Equal("Alice", GUIManager.Me.TopWidget.lblClientName.text);
            Assert.Equal(aliceId, GameClient.MainId);
            Assert.Equal(aliceCode, GameClient.MainUsername);
        });
    }

    [Fact]
    public void InviteCodeIsRedeemedOnceForGoldAndRefusesWrongAndOwnCodes()
    {
        // Offline the request fails: another player's code is refused and pays nothing.
        Game.Home();
        // inv_redeem is cleared first so that a refusal can't come from an earlier redemption.
        // MainNo + 1 gives another player's invite code, which offline is refused without any gold
        // being paid.
        GameManager.Client.inv_redeem = false;
        int before = GameManager.Client.gold;
        Game.Type("tap GUITopContainer.btnClient_Clicked", "tap WidgetClientProperties.btnInviteFriend_Clicked",
            "type WidgetInviteCode.lblInput " + GameClient.ClientNoToInvID(GameClient.MainNo + 1), "tap WidgetInviteCode.btnRedeem_Clicked", "wait 0.5");
        Assert.Equal(GameDic.tr(Dic.inv_incorrect_id), Toast);
        Assert.Equal(before, (int)GameManager.Client.gold);
        Assert.False(GameManager.Client.inv_redeem);

        Game.WithServer(() =>
        {
            NewPlayer();
            string inviterCode = GameClient.ClientNoToInvID(GameClient.MainNo);
            NewPlayer();
            GameManager.Client.inv_redeem = false;
            Game.Home();
            int gold = GameManager.Client.gold;

            Game.Type("tap GUITopContainer.btnClient_Clicked", "tap WidgetClientProperties.btnInviteFriend_Clicked");
            Assert.Equal(GameClient.ClientNoToInvID(GameClient.MainNo), GUIManager.Popup<WidgetInviteCode>().lblMyCode.text);
            // A made-up code is refused as inv_incorrect_id, and the player's own code next as
            // inv_my_code.
            Game.Type("type WidgetInviteCode.lblInput zzzzzzz", "tap WidgetInviteCode.btnRedeem_Clicked");
            Assert.Equal(GameDic.tr(Dic.inv_incorrect_id), Toast);
            Game.Type("wait 2", "tap WidgetClientProperties.btnInviteFriend_Clicked",
                "type WidgetInviteCode.lblInput " + GameClient.ClientNoToInvID(GameClient.MainNo), "tap WidgetInviteCode.btnRedeem_Clicked");
            Assert.Equal(GameDic.tr(Dic.inv_my_code), Toast);
            // The inviter's code, in upper case and with a trailing space, is accepted, and it
            // pays CommonDB.InviteRedeemGold once. The server's record then has inv_redeem set,
            // and the same code again gives inv_used_before with the gold unchanged at gold +
            // InviteRedeemGold.
            Game.Type("wait 2", "tap WidgetClientProperties.btnInviteFriend_Clicked",
                "type WidgetInviteCode.lblInput " + inviterCode.ToUpper() + " ", "tap WidgetInviteCode.btnRedeem_Clicked");
            Assert.Equal(string.Format(GameDic.tr(Dic.inv_success), CommonDB.InviteRedeemGold), Toast);
            Assert.Equal(gold + CommonDB.InviteRedeemGold, (int)GameManager.Client.gold);
            Assert.True(OnServer(GameClient.MainId).inv_redeem);
            Game.Type("wait 2", "tap WidgetClientProperties.btnInviteFriend_Clicked",
                "type WidgetInviteCode.lblInput " + inviterCode, "tap WidgetInviteCode.btnRedeem_Clicked");
            Assert.Equal(GameDic.tr(Dic.inv_used_before), Toast);
            Assert.Equal(gold + CommonDB.InviteRedeemGold, (int)GameManager.Client.gold);
        });
    }

    [Fact]
    public void LaterUpdatesSetAndAddTheClientsValuesAndALockedAccountShowsTheLockedDialog()
    {
        Game.WithServer(() =>
        {
            NewPlayer();
            string id = GameClient.MainId;
            int gold = GameManager.Client.gold;
            // later_set replaces the values and later_add adds to them, each written as a
            // "type$value" string. So trophy becomes 300, the name becomes "Renamed", and gold
            // goes from g to g + 25, both locally and on the server.
            Operator(id, new { later_set = new { trophy = "int$300", name = "string$Renamed" }, later_add = new { gold = "int$25" } });
            PacketManager.ClientLaterUpdate();
            Engine.Run(0.5f);
            Assert.Equal(300, (int)GameManager.Client.trophy);
            Assert.Equal("Renamed", GameManager.Client.name);
            Assert.Equal(gold + 25, (int)GameManager.Client.gold);
            Assert.Equal(gold + 25, (int)OnServer(id).gold);

            // The support answer is stored in PlayerPrefs under "SupportAnswer".
            Operator(id, new { later_support = "Answered" });
            PacketManager.ClientLaterUpdate();
            Engine.Run(0.5f);
            Assert.Equal("Answered", PlayerPrefs.GetString("SupportAnswer"));

            // Once the account is locked, the next update reaches the device's exit message with
            // the id and the account_locked text, captured by SettingsTests.Device. The gold stays
            // at gold + 25, so the earlier later_add isn't applied a second time.
            Operator(id, new { locked = true });
            Assert.Contains("[android] showExitMessage: " + id + " | " + GameDic.tr(Dic.account_locked), SettingsTests.Device(() =>
            {
                PacketManager.ClientLaterUpdate();
                Engine.Run(0.5f);
            }));
            Assert.Equal(gold + 25, (int)GameManager.Client.gold);
        });
    }

    /// <summary>What the game's operators queue on the server for a client (PUT later/{id}).</summary>
    static void Operator(string id, object changes)
    {
        // The changes are sent as JSON by PUT to the local server's later/{id} route for
        // ServerManager.ProjectName, and the test fails unless the server answers with the body
        // "ok".
        using (var web = new WebClient())
        {
            web.Headers[HttpRequestHeader.ContentType] = "application/json";
            Assert.Equal("ok", web.UploadString("http://127.0.0.1/api/" + ServerManager.ProjectName + "/later/" + id, "PUT", JsonConvert.SerializeObject(changes)));
        }
    }
}
