using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class ServerTests
{
    [Fact]
    public void NewPlayerIsCreatedOnTheServerAndFoundAgainByItsId()
    {
        Game.Boot();
        var server = Game.StartServer();
        try
        {
            string created = null, found = null;
            PacketManager.ClientNew(body => created = body);
            Engine.Run(0.5f);
            var ids = JsonConvert.DeserializeObject<Dictionary<string, string>>(created);
            Assert.StartsWith(GameClient.ClientNoToInvID(int.Parse(ids["client_no"])) + "-", ids["client_un"]);

            var loaded = new GameClient(false);
            loaded.name = "someone else";
            PacketManager.ClientLoad(ids["client_id"], loaded, body => found = body);
            Engine.Run(0.5f);
            Assert.NotNull(found);
            Assert.Equal(GameManager.Client.name, loaded.name);
        }
        finally { Game.StopServer(server); }
    }
}
