/*
 * Tests the guild screens against a running server reached over HTTP. Other players and their
 * guilds are made by direct API requests, while the game's own player is made on the server the
 * way its first start does. Each test runs inside Game.WithServer and starts from AtHome. It
 * drives the guild widgets with Game.Type, then checks the screen text from Scene.Describe and the
 * guild record read back from the server. Names carry a random token, so guilds left on the server
 * by earlier runs do not match the searches or asserts. xUnit makes a new instance for each test
 * and disposes it, which runs Dispose after every test.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The guild jobs from Home's guild button, against the server stand-in; other players are
/// other devices' plain requests to it.</summary>
public class GuildTests : IDisposable
{
    /// <summary>The player in no guild again after each test.</summary>
    public void Dispose() => GameManager.Client.guildId = "none";

    /// <summary>Another device's request to the server stand-in (the path after /api/).</summary>
    internal static string Request(string path, object body = null)
    {
        using (var web = new WebClient())
        {
            string url = "http://" + Scene.ServerAddress + ":80/api/" + path;
            // With no body the call is a GET that returns the response text. With a body the
            // object is serialized to JSON and sent as a PUT. An error status makes WebClient
            // throw, which fails the test.
            if (body == null) return web.DownloadString(url);
            web.Headers[HttpRequestHeader.ContentType] = "application/json";
            return web.UploadString(url, "PUT", JObject.FromObject(body).ToString());
        }
    }

    /// <summary>Another player on the server; its id.</summary>
    internal static string OtherPlayer(string name, int trophy) =>
        (string)JObject.Parse(Request(ServerManager.ProjectName + "/client", new { name, trophy, xp = 0, avatar_no = 1 }))["client_id"];

    /// <summary>The player made anew on the running server, as the game's first start makes it.</summary>
    internal static void PlayerOnServer()
    {
        string body = null;
        GameManager.Client.UpdateMongoClient();
        PacketManager.ClientNew(b => body = b);
        // Half a second of game time must be enough for the callback to set body, because MainId
        // is parsed from it next.
        Engine.Run(0.5f);
        GameClient.MainId = (string)JObject.Parse(body)["client_id"];
    }

    /// <summary>Home with no popup, the player in no guild, the guild search box empty: where each test starts.</summary>
    internal static void AtHome()
    {
        Game.Home();
        GameManager.Client.guildId = "none";
        // Clearing the search box keeps a list opened next from being narrowed by an earlier
        // test's text.
        GUIManager.Section<WidgetGuilds>().txtSearch.value = "";
    }

    /// <summary>A guild that another player leads and is in; its id.</summary>
    static string OtherGuild(string name, string leader)
    {
        string id = Request("Guilds/guild/new/" + ServerManager.ProjectName, new { leader, name, description = "the guild of " + name, flag = 2 });
        // The second request moves the leader from no guild (prevId null) into this one, so the
        // guild starts with one member.
        Request("Guilds/guild/clients/" + id, new { prevId = (string)null, afterId = leader });
        return id;
    }

    /// <summary>
    /// Returns the server's guild record, whose leader, members and aids the tests compare.
    /// </summary>
    static JObject GuildOnServer(string id) => JObject.Parse(Request("Guilds/guild/id/" + id));

    /// <summary>
    /// Eight hex characters from a new Guid make each test's names unique on a shared server.
    /// </summary>
    static string Token() => Guid.NewGuid().ToString("N").Substring(0, 8);

    [Fact]
    public void GuildListShowsTheGuildsAndSearchFindsThemByName()
    {
        Game.WithServer(() =>
        {
            AtHome();
            string token = Token(), leader = OtherPlayer("Leader " + token, 100);
            OtherGuild("Alpha " + token, leader);
            OtherGuild("Bravo " + token, leader);

            Game.Type("tap WidgetHome.btnGuilds_Clicked", "wait 1");
            Assert.Equal(SECTION.Guilds, GUIManager.CurrentSection.Section);
            Assert.Contains("lblGuildName: ", Scene.Describe());

            Game.Type("type WidgetGuilds.txtSearch " + token, "tap WidgetGuilds.btnSearchGuild_Clicked", "wait 1");
            string both = Scene.Describe();
            Assert.Contains("lblGuildName: Alpha " + token, both);
            Assert.Contains("lblGuildName: Bravo " + token, both);

            // The lower-case "bravo" still finds "Bravo", so the search ignores case. Only that
            // guild then shows, with 0 trophies and 1 of 50 members.
            Game.Type("type WidgetGuilds.txtSearch bravo " + token, "tap WidgetGuilds.btnSearchGuild_Clicked", "wait 1");
            string one = Scene.Describe();
            Assert.DoesNotContain("Alpha " + token, one);
            Assert.Contains("lblGuildName: Bravo " + token + " | lblGuildTrophy: 0 | lblGuildMembers: 1 / 50", one);

            // A search with no match shows the no-guild label and no rows at all.
            Game.Type("type WidgetGuilds.txtSearch nothing " + token, "tap WidgetGuilds.btnSearchGuild_Clicked", "wait 1");
            Assert.Contains("lblNoGuildFounded: No guild found", Scene.Describe());
            Assert.DoesNotContain("lblGuildName", Scene.Describe());
        });
    }

    [Fact]
    public void CreatedGuildOpensWithItsNameDescriptionAndThePlayerAsItsMember()
    {
        Game.WithServer(() =>
        {
            AtHome();
            PlayerOnServer();
            string name = "Guild " + Token();
            // A guild without a name is refused, and the player is told.
            Game.Type("tap WidgetHome.btnGuilds_Clicked", "wait 1", "tap WidgetGuilds.GotoCreateGuild_Clicked",
                "type WidgetGuilds.txtGuilName", "tap WidgetGuilds.btnCreateGuild_Clicked", "wait 0.5");
            Assert.True(GUIManager.Me.ToastScreen.gameObject.activeInHierarchy);
            // The refusal shows as a toast with the unexpected-error text, and the player stays in
            // no guild.
            Assert.Equal(GameDic.tr(Dic.unexpected_error), GUIManager.Me.ToastScreen.lblMainText.text);
            Assert.Equal("none", GameManager.Client.guildId);
            Game.Type("type WidgetGuilds.txtGuilName " + name, "type WidgetGuilds.txtGuildDesc we hold the bridge",
                "tap WidgetGuilds.btnCreateGuild_Clicked", "wait 1.5");

            string id = GameManager.Client.guildId;
            Assert.NotEqual("none", id);
            Assert.Contains("[WidgetGuilds] lblMyGuilName: " + name + " | lblMyGuildDescription: we hold the bridge | lblMyGuildMemberCount: 1 / 50", Scene.Describe());
            // lblNo ".1" is the member's place in the list, here the only member.
            Assert.Contains("lblNo: .1 | lblClientName: " + GameManager.Client.name, Scene.Describe());
            var guild = GuildOnServer(id);
            Assert.Equal(GameClient.MainId, (string)guild["leader"]);
            // The creator is both the leader and the only member on the server.
            Assert.Equal(new[] { GameClient.MainId }, guild["members"].Select(m => (string)m));
        });
    }

    [Fact]
    public void JoiningAGuildFromTheListShowsItsMembersByTrophiesAndTheirSum()
    {
        Game.WithServer(() =>
        {
            AtHome();
            PlayerOnServer();
            // The leader's 100000 trophies put them first. With the player at 300 trophies, the
            // score would show 100,300 under an English culture.
            string token = Token(), leader = OtherPlayer("Leader " + token, 100000);
            string id = OtherGuild("Charlie " + token, leader);

            Game.Type("tap WidgetHome.btnGuilds_Clicked", "wait 1", "type WidgetGuilds.txtSearch " + token,
                "tap WidgetGuilds.btnSearchGuild_Clicked", "wait 1", "tap WidgetGuilds.GuildList[0].btnJoin_Clicked", "wait 1.5");

            Assert.Equal(id, GameManager.Client.guildId);
            // Joining adds the player after the leader in the members array.
            Assert.Equal(new[] { leader, GameClient.MainId }, GuildOnServer(id)["members"].Select(m => (string)m));
            string screen = Scene.Describe();
            Assert.Contains("lblMyGuilName: Charlie " + token + " | lblMyGuildDescription: the guild of Charlie " + token
                + " | lblMyGuildMemberCount: 2 / 50 | lblMyGuildScore: " + string.Format("{0:N0}", 100000 + GameManager.Client.trophy), screen);
            Assert.Contains("lblNo: .1 | lblClientName: Leader " + token, screen);
            Assert.Contains("lblNo: .2 | lblClientName: " + GameManager.Client.name, screen);
        });
    }

    [Fact]
    public void CardAskedForInTheGuildShowsInItsAidList()
    {
        Game.WithServer(() =>
        {
            AtHome();
            PlayerOnServer();
            string id = OtherGuild("Delta " + Token(), GameClient.MainId);
            GameManager.Client.guildId = id;
            // The first card with a level above 0 is taken, and its index is used both in
            // units_data and in the request popup's Cards.
            int card = Enumerable.Range(0, CommonDB.AllUnits.Length).First(i => GameManager.Client.units_data[i].Level > 0);

            Game.Type("tap WidgetHome.btnGuilds_Clicked", "wait 1.5", "tap WidgetGuilds.btnAidRequest_Clicked", "wait 1");
            Assert.Equal(POPUP.Aid, GUIManager.CurrentPopup.Popup);
            Game.Type("tap WidgetRequestCard.Cards[" + card + "].Clicked", "tap WidgetRequestCard.btnOk_Clicked", "wait 1",
                "tap WidgetGuilds.ShowAidList");

            Assert.Contains("lblCardName: " + CommonDB.AllUnits[card].Name + " | lblSenderName: " + GameManager.Client.name, Scene.Describe());
            // The aid is kept as sender id, name, "Card", card index, 0 and 0, joined by colons.
            Assert.Equal(new[] { GameClient.MainId + ":" + GameManager.Client.name + ":Card:" + card + ":0:0" },
                GuildOnServer(id)["aids"].Select(a => (string)a));

            // Asked with no card picked: the list still shows it, as the first card.
            Game.Type("tap WidgetGuilds.btnAidRequest_Clicked", "wait 1", "tap WidgetRequestCard.btnOk_Clicked", "wait 1");
            // Splitting on the sender label gives one piece more than it has matches, so the count
            // of 2 means two aids show.
            Assert.Equal(2, Scene.Describe().Split(new[] { "lblSenderName: " }, StringSplitOptions.None).Length - 1);
        });
    }

    [Fact]
    public void LeavingTheGuildTakesThePlayerOutAndBackToTheGuildListAndANewGuildShowsNoneOfItsRows()
    {
        // Offline the leave request fails: the player stays in the guild.
        Game.Home();
        // This part runs outside Game.WithServer, so the leave request for "offline" gets no
        // answer, and half a second later guildId is unchanged.
        GameManager.Client.guildId = "offline";
        PacketManager.GuildChange("offline", false, null);
        Game.Type("wait 0.5");
        Assert.Equal("offline", GameManager.Client.guildId);

        Game.WithServer(() =>
        {
            AtHome();
            PlayerOnServer();
            string name = "Echo " + Token(), id = OtherGuild(name, OtherPlayer("Leader of " + name, 10));
            // The player is added to the members on the server directly, and guildId is set to
            // match, so the screen opens as a member's.
            Request("Guilds/guild/clients/" + id, new { prevId = (string)null, afterId = GameClient.MainId });
            GameManager.Client.guildId = id;

            Game.Type("tap WidgetHome.btnGuilds_Clicked", "wait 1.5");
            Assert.Contains("lblMyGuilName: " + name, Scene.Describe());
            // A chat line and an aid are made in this guild so the new guild below can be checked
            // for them.
            Game.Type("type WidgetGuilds.txtMessage old news", "tap WidgetGuilds.btnSendChat_Clicked", "wait 1",
                "tap WidgetGuilds.btnAidRequest_Clicked", "wait 1", "tap WidgetRequestCard.btnOk_Clicked", "wait 1");
            Game.Type("tap WidgetGuilds.btnExitGuild_Clicked", "wait 1");

            Assert.Equal("none", GameManager.Client.guildId);
            // Leaving also removes the player from the guild's members on the server, not only on
            // the client.
            Assert.DoesNotContain(GameClient.MainId, GuildOnServer(id)["members"].Select(m => (string)m));
            Assert.DoesNotContain("lblMyGuilName", Scene.Describe());
            Assert.Contains("lblGuildName: ", Scene.Describe());

            // A new guild shows none of the old one's chat and aids.
            Game.Type("tap WidgetGuilds.GotoCreateGuild_Clicked", "type WidgetGuilds.txtGuilName Foxtrot " + Token(), "tap WidgetGuilds.btnCreateGuild_Clicked", "wait 1.5");
            Assert.DoesNotContain("old news", Scene.Describe());
            Game.Type("tap WidgetGuilds.ShowAidList");
            Assert.DoesNotContain("lblSenderName", Scene.Describe());
        });
    }
}
