using System;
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

        Assert.Equal(SECTION.Home, GUIManager.CurrentSection.Section);
        var top = GUIManager.Me.TopWidget;
        Assert.StartsWith("Commander ", top.lblClientName.text);
        Assert.Equal("1", top.lblClientLevel.text);
        Assert.Equal("50", top.lblGold.text);
        Assert.Equal("500", top.lblMoney.text);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "playerprefs.txt")));
    }
}
