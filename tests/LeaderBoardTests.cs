/*
 * Checks that the leader board shows players in trophy order with the player's own rank. It reads
 * the current top score from the server, then places the player and two rivals just above it, so
 * the three of them hold ranks 1 to 3 whatever the board held before.
 */
using System;
using Newtonsoft.Json.Linq;
using Xunit;

public class LeaderBoardTests
{
    [Fact]
    public void LeaderBoardListsThePlayersByTrophiesWithThePlayersOwnRank()
    {
        Game.Boot();
        int trophy = GameManager.Client.trophy;
        Game.WithServer(() =>
        {
            Game.Home();
            // the top of the board as it stands; then a rival above the player and one below, a comma in its name
            var board = JArray.Parse(GuildTests.Request(ServerManager.ProjectName + "/leader_board/0/1/none"));
            int top = board.Count > 1 ? (int)board[1]["trophy"] : 0;
            // The eight-character random token makes both rival names unique on each run, so
            // earlier runs' rows cannot match the assertions.
            string token = Guid.NewGuid().ToString("N").Substring(0, 8);
            // With a top score of 500, the player gets 502, the rival above 503 and the rival
            // below 501, which fills ranks 1, 2 and 3.
            GameManager.Client.trophy = top + 2;
            GuildTests.PlayerOnServer();
            GuildTests.OtherPlayer("Above " + token, top + 3);
            GuildTests.OtherPlayer("Below, " + token, top + 1);

            Game.Type("tap WidgetHome.btnLeaderBoard_Clicked", "wait 1");

            string screen = Scene.Describe();
            Assert.Contains("lblMyName: " + GameManager.Client.name + " | lblMyScore: Trophies: " + (top + 2) + " | lblMyRank: Rank: 2", screen);
            Assert.Contains("lblNo: .1 | lblClientName: Above " + token, screen);
            Assert.Contains("lblNo: .2 | lblClientName: " + GameManager.Client.name, screen);
            // The below rival's score is checked in "N0" format, so a score of 1501 must read
            // "1,501".
            Assert.Contains("lblNo: .3 | lblClientName: Below, " + token + " | lblClientScore: " + (top + 1).ToString("N0"), screen);
        });
        // The player's trophies are put back so later tests start from the same count.
        GameManager.Client.trophy = trophy;
    }
}
