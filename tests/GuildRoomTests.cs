/*
 * Checks guild chat over Socket.IO inside Game.WithServer. The game creates a guild from its
 * screen, and a second SocketIOComponent joins the same room as another member. A chat sent from
 * the screen must arrive in that member's chatChanged event, show on screen as the player's own
 * line, and be kept with the guild on the server. The player's client must also answer an
 * online-status request from the room. In finally the player is left guildless and the second
 * socket is closed and destroyed.
 */
using System;
using System.Collections.Generic;
using SocketIO;
using UnityEngine;
using Xunit;

public class GuildRoomTests
{
    [Fact]
    public void ChatSentFromTheGuildScreenReachesAnotherMemberOfTheRoomAndStaysOnTheGuild()
    {
        Game.WithServer(() =>
        {
            var other = new GameObject("other member").AddComponent<SocketIOComponent>();
            try
            {
                GuildTests.AtHome();
                Game.Type("tap WidgetHome.btnGuilds_Clicked", "wait 1", "tap WidgetGuilds.GotoCreateGuild_Clicked",
                    "type WidgetGuilds.txtGuilName Guild " + Guid.NewGuid().ToString("N").Substring(0, 8),
                    "tap WidgetGuilds.btnCreateGuild_Clicked", "wait 1");
                string guild = GameManager.Client.guildId;
                Assert.NotEqual("none", guild);

                // a second member's client in the same room
                string messages = null, online = null;
                other.url = "http://" + Scene.ServerAddress + ":80/socket";
                // The join is emitted only from the connected handler, so it goes out once the
                // socket is open.
                other.On("connected", e => other.Emit("joinGuild", new JSONObject(new Dictionary<string, string> { ["guild"] = guild })));
                other.On("chatChanged", e => messages = e.data["messages"].ToString());
                other.On("resOnlineStat", e => online = e.data["_id"] + " " + e.data["online"]);
                other.Connect();
                // One second lets the second socket connect and join before the chat is sent.
                Engine.Run(1f);

                Game.Type("type WidgetGuilds.txtMessage hello guild", "tap WidgetGuilds.btnSendChat_Clicked", "wait 1");
                // A chat line has the form sender id, name and text joined by colons.
                string sent = GameClient.MainId + ":" + GameManager.Client.name + ":hello guild";
                Assert.Equal("[\"" + sent + "\"]", messages);
                Assert.Contains("lblNameMe: " + GameManager.Client.name + " | lblMessageMe: hello guild", Scene.Describe());

                // the guild keeps it, and the screen's member answers when asked whether it is online
                Dictionary<string, object> loaded = null;
                PacketManager.GuildLoad(guild, body => loaded = body);
                other.Emit("reqOnlineStat", new JSONObject(new Dictionary<string, string> { ["guild"] = guild }));
                Engine.Run(1.5f);
                // The stored messages form a JSON array of strings, so splitting on quotes puts
                // the first message in the second piece, for example ["a"] splits to [, a and ].
                Assert.Equal(sent, loaded["messages"].ToString().Split('"')[1]);
                // Both values come back as JSON strings with their quotes; "1" means online.
                Assert.Equal("\"" + GameClient.MainId + "\" \"1\"", online);
            }
            finally
            {
                GameManager.Client.guildId = "none";
                other.Close();
                UnityEngine.Object.Destroy(other.gameObject);
            }
        });
    }
}
