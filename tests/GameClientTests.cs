/*
 * Checks two GameClient rules without booting the game. The first is how invite codes turn a
 * client number into a short code and back, with a check character. The second is how chest slots
 * sort.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class GameClientTests
{
    [Fact]
    public void InviteCodeRoundTripsAndRejectsABadCheckDigit()
    {
        Assert.Equal("25kg8f9", GameClient.ClientNoToInvID(0));
        // Decoding the upper-cased code still returns the number, so decoding ignores letter case.
        foreach (int no in new[] { 1, 100, 123456, 2000000000 })
            Assert.Equal(no, GameClient.InvID2ClientNo(GameClient.ClientNoToInvID(no).ToUpper()));

        string code = GameClient.ClientNoToInvID(4242);
        // Only the last character changes, to a different letter, so the check fails and decoding
        // gives -1.
        string tampered = code.Substring(0, 6) + (code[6] == 'a' ? 'b' : 'a');
        Assert.Equal(-1, GameClient.InvID2ClientNo(tampered));
        Assert.Equal("-", GameClient.ClientNoToInvID(-1));
    }

    [Fact]
    public void ChestsSortByFinishTimeWithEmptySlotsLast()
    {
        var chests = new List<GameClient.ClientChest>
        {
            new GameClient.ClientChest { ChestID = 2, FinishTime = 500 },
            new GameClient.ClientChest(),
            new GameClient.ClientChest { ChestID = 1, FinishTime = 100 },
        };
        // Example: finish times 500 and 100 plus one empty slot sort to 100, then 500, then the
        // empty slot with its default ChestID of -1.
        chests.Sort();
        Assert.Equal(new[] { 1, 2, -1 }, chests.Select(c => (int)c.ChestID));
    }
}
