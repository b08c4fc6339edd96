/*
 * Boots the game and checks where it lands. It must reach the Home section with the default client
 * in the top bar and a full splash bar. A language font pair must swap labels that use a bitmap
 * font. CommonDB.info must read the same under a comma-decimal culture. A plain-text address
 * answer must leave the stored address unchanged while the data still loads. Every test drives the
 * same static game, so the assembly turns off parallel runs, and each test puts back the culture,
 * font list, PlayerPrefs or CommonDB values it changes in a finally block.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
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
        // The pair is removed in finally, so later Init calls elsewhere do not keep swapping this
        // font, even when Init throws.
        try { GameDic.Lang.Init(); }
        finally { GameDic.Lang.Fonts.Remove(pair); }
        Assert.Same(pair.DesFont, label.bitmapFont);
        foreach (var c in new Component[] { pair.SrcFont, pair.DesFont, label }) Object.Destroy(c.gameObject);
    }

    [Fact]
    public void TheDataReadsItsDecimalsOnADeviceThatWritesThemWithAComma()
    {
        Game.Boot();
        var culture = Thread.CurrentThread.CurrentCulture;
        string db = File.ReadAllText(Path.Combine(Scene.DataFolder, "CommonDB.info"));
        try
        {
            // The de-DE culture writes decimals with a comma, so a parse that followed the current
            // culture would not give these values from a file written with dots.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            CommonDB.LoadInfo(db);
            Assert.Equal(0.1f, CommonDB.MoneyToXPMul);
            Assert.Equal(0.3f, CommonDB.AllUnits[0].VehicleDamageBonus);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
            // Reloading the same text under the restored culture leaves CommonDB as the other
            // tests expect it.
            CommonDB.LoadInfo(db);
        }
    }

    [Fact]
    public void AnAddressAnswerThatIsNotCipherTextIsNotKeptAndTheDataStillLoads()
    {
        Game.Boot();
        // The website answers the address in plain text.
        string answer = Path.Combine(Scene.DataFolder, ServerManager.ProjectName + ".php"), stored = PlayerPrefs.GetString("IPAdress");
        int giftGold = CommonDB.GiftGold;
        File.WriteAllText(answer, Scene.ServerAddress);
        try
        {
            Game.WithServer(() =>
            {
                // -1 is a marker: only a reload of the data puts GiftGold back, so the assert
                // below sees the original value only if the data loaded again.
                CommonDB.GiftGold = -1;
                // RefreshIPAdress is a private coroutine, so it is found by reflection and started
                // on the ServerManager instance. Engine.Run then advances one second so it can
                // finish.
                ServerManager.Me.StartCoroutine((IEnumerator)typeof(ServerManager).GetMethod("RefreshIPAdress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ServerManager.Me, null));
                Engine.Run(1f);
                Assert.Equal(stored, PlayerPrefs.GetString("IPAdress"));
                Assert.Equal(giftGold, CommonDB.GiftGold);
            });
        }
        finally
        {
            File.Delete(answer);
            PlayerPrefs.SetString("IPAdress", stored);
            CommonDB.GiftGold = giftGold;
        }
    }
}
