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
        string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
        Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1");
        Scene.Start();
        Engine.Run(5f);

        Assert.Equal(SECTION.Home, GUIManager.CurrentSection.Section);
        var top = GUIManager.Me.TopWidget;
        Assert.StartsWith("Commander ", top.lblClientName.text);
        Assert.Equal("1", top.lblClientLevel.text);
        Assert.Equal("50", top.lblGold.text);
        Assert.Equal("500", top.lblMoney.text);
        Assert.True(File.Exists(Path.Combine(data, "playerprefs.txt")));
    }
}
