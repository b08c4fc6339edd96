using System.IO;
using UnityEngine;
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
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "playerprefs.txt")));
    }
}
