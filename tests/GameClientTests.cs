using Xunit;

public class GameClientTests
{
    [Fact]
    public void InviteCodeRoundTripsAndRejectsABadCheckDigit()
    {
        Assert.Equal("25kg8f9", GameClient.ClientNoToInvID(0));
        foreach (int no in new[] { 1, 100, 123456, 2000000000 })
            Assert.Equal(no, GameClient.InvID2ClientNo(GameClient.ClientNoToInvID(no).ToUpper()));

        string code = GameClient.ClientNoToInvID(4242);
        string tampered = code.Substring(0, 6) + (code[6] == 'a' ? 'b' : 'a');
        Assert.Equal(-1, GameClient.InvID2ClientNo(tampered));
        Assert.Equal("-", GameClient.ClientNoToInvID(-1));
    }
}
