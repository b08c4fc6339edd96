using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests
{
    [Fact]
    public void NewPlayerBootsToHomeWithTheDefaultClientInTheTopBar()
    {
        Game.Boot();

        Assert.StartsWith("section: Home", Game.BootScreen);
        Assert.True(System.Text.RegularExpressions.Regex.IsMatch(Game.BootScreen,
            @"\[GUITopContainer\] lblClientName: Commander \d+ \| lblClientLevel: 1 \| lblGold: 50 \| lblMoney: 500"), Game.BootScreen);
        // The splash bar full once the data is in.
        Assert.Equal(1f, GUIManager.Section<WidgetSplashScreen>().progress.value);
    }
}
