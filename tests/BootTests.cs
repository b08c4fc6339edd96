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
        // The splash bar full once the data is in.
        Assert.Equal(1f, GUIManager.Section<WidgetSplashScreen>().progress.value);

        // With a font pair set, the language swaps that bitmap font; the scene's labels of a dynamic font (no bitmap font) keep theirs.
        var pair = new GameLang.LangFont { SrcFont = new GameObject("Src").AddComponent<UIFont>(), DesFont = new GameObject("Des").AddComponent<UIFont>() };
        var label = new GameObject("label").AddComponent<UILabel>();
        label.bitmapFont = pair.SrcFont;
        GameDic.Lang.Fonts.Add(pair);
        try { GameDic.Lang.Init(); }
        finally { GameDic.Lang.Fonts.Remove(pair); }
        Assert.Same(pair.DesFont, label.bitmapFont);
        foreach (var c in new Component[] { pair.SrcFont, pair.DesFont, label }) Object.Destroy(c.gameObject);
    }
}
