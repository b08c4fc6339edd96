// The host's part: builds the scenes Unity would load (no scene file is written: each is the
// plainest set of objects the scripts ask for) and describes what the screen shows.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Scene
{
    /// <summary>Settings: GAME_SERVER (the server's address), GAME_LANG (En or Fa).</summary>
    public static string ServerAddress => Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1";
    public static EnumLangs Language => Environment.GetEnvironmentVariable("GAME_LANG") == "Fa" ? EnumLangs.Fa : EnumLangs.En;
    public static string DataFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

    /// <summary>Registers the scenes and loads the first one, as the player does at launch.</summary>
    public static void Start()
    {
        Engine.RegisterScene("GUI", BuildGUI);
        Engine.RegisterScene("MainBase", () => { });
        // One level scene an arena (src/Data/CommonDB.info has five).
        for (int n = 0; n < 5; n++) Engine.RegisterScene("Level " + n, BuildLevel);
        Engine.LoadScene(() => new GameObject("Loading").AddComponent<Loading>());
    }

    static AnimationCurve Linear() => new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    static T Add<T>(Transform parent, string name = null) where T : Component =>
        Child(parent, name ?? typeof(T).Name).AddComponent<T>();

    static T Widget<T>(Transform parent) where T : MenuWidget
    {
        var go = Child(parent, typeof(T).Name);
        go.AddComponent<UIPanel>();
        go.AddComponent<AudioSource>();
        foreach (var side in new[] { "Left", "Right", "Top", "Bottom", "Main", "Center" })
            Add<UIWidget>(go.transform, side + " Container");
        var w = go.AddComponent<T>();
        w.ShowCurve = Linear();
        w.HideCurve = Linear();
        return w;
    }

    static SectionStruct Section<T>(Transform ui, SECTION section, SECTION back) where T : MenuWidget =>
        new SectionStruct { Section = section, SectionWidget = Widget<T>(ui), BackSection = back, Name = section.ToString() };

    static PopupStruct Popup<T>(Transform ui, POPUP popup) where T : MenuWidget =>
        new PopupStruct { Popup = popup, PopupWidget = Widget<T>(ui), BackPopup = POPUP.None, Name = popup.ToString() };

    static GameLang Lang(Transform parent, string name)
    {
        var lang = Add<GameLang>(parent, name);
        lang.ProjectName = "LaneBattle";
        lang.PortNo = "3000";
        lang.IpAddress = ServerAddress;
        lang.Website = ServerAddress;
        lang.LangAlign = name == "Fa" ? GameLang.Alignment.RightToLeft : GameLang.Alignment.LeftToRight;
        return lang;
    }

    /// <summary>A card template: the card script with its collider and scroll-view drag.</summary>
    static CardMain Card(Transform parent)
    {
        var go = Child(parent, "SampleCard");
        go.AddComponent<BoxCollider>();
        go.AddComponent<UIDragScrollView>();
        go.AddComponent<AudioSource>();
        go.SetActive(false);
        return go.AddComponent<CardMain>();
    }

    /// <summary>The graphics switch: an indicator moved over one of three state buttons.</summary>
    static GUISettingState States(Transform parent)
    {
        var state = Add<GUISettingState>(parent, "Graphics");
        state.States = Enumerable.Range(0, 3).Select(i => Child(state.transform, "State " + i).transform).ToArray();
        return state;
    }

    /// <summary>The GUI scene: the managers, the UI root with every widget, the mission holders.</summary>
    public static void BuildGUI()
    {
        var commonDB = new TextAsset(File.ReadAllText(Path.Combine(DataFolder, "CommonDB.info")));

        var serverGO = new GameObject("ServerManager");
        serverGO.AddComponent<Camera>();
        var server = serverGO.AddComponent<ServerManager>();
        // The request queue lives beside the server object, which stays active while loading.
        serverGO.AddComponent<PacketManager>();
        server.CipherPassword = "lane-battle-local-store";
        server.CommonDBInfo = commonDB;

        var gmGO = new GameObject("GameManager");
        var gm = gmGO.AddComponent<GameManager>();
        server.GM = gm;
        gm.Version = 1;
        gm.DebugMode = DebugMODE.OffForRelease;
        gm.LayerLevel = 1 << 8;
        var dic = gmGO.AddComponent<GameDic>();
        dic.CurEnumLangSet = Language;
        dic.LangFa = Lang(gmGO.transform, "Fa");
        dic.LangEn = Lang(gmGO.transform, "En");
        gm.Dic = dic;
        foreach (var type in new[] { typeof(AudioManager), typeof(IAPManager), typeof(VideoADManager), typeof(EventManager),
            typeof(GameColors), typeof(GameSettings), typeof(InputManager), typeof(GUIFiller), typeof(SpecialEffectManager) })
            Child(gmGO.transform, type.Name).AddComponent(type);

        var guiGO = new GameObject("GUI");
        var gui = guiGO.AddComponent<GUIManager>();
        var ui = Child(guiGO.transform, "UI Root").transform;
        gui._UIRoot = ui;
        Child(ui, "UICamera").AddComponent<Camera>().gameObject.AddComponent<AudioListener>();
        gui.SampleCard = Card(ui);
        gui.SectionStructs = new[]
        {
            Section<WidgetSplashScreen>(ui, SECTION.SplashScreen, SECTION.None),
            Section<WidgetHome>(ui, SECTION.Home, SECTION.None),
            Section<WidgetArenas>(ui, SECTION.Arenas, SECTION.Home),
            Section<WidgetCards>(ui, SECTION.Cards, SECTION.Home),
            Section<WidgetGuilds>(ui, SECTION.Guilds, SECTION.Home),
            Section<WidgetOnlineSearch>(ui, SECTION.OnlineSearch, SECTION.Home),
            Section<WidgetMissionType>(ui, SECTION.SelectMission, SECTION.Home),
            Section<WidgetLoadMission>(ui, SECTION.LoadMission, SECTION.None),
            Section<WidgetMissionStarting>(ui, SECTION.MissionStarting, SECTION.None),
            Section<WidgetMissionAction>(ui, SECTION.MissionAction, SECTION.Pause),
            Section<WidgetPause>(ui, SECTION.Pause, SECTION.MissionAction),
            Section<WidgetMissionEnding>(ui, SECTION.MissionEnding, SECTION.None),
        };
        gui.SectionStructs.First(s => s.Section == SECTION.Guilds).SectionWidget.gameObject.AddComponent<SocketIO.SocketIOComponent>();
        gui.SubSectionStructs = new SubSectionStruct[0];
        gui.PopupStructs = new[]
        {
            Popup<WidgetRequestCard>(ui, POPUP.Aid),
            Popup<WidgetCardUpgrade>(ui, POPUP.CardUpgrade),
            Popup<WidgetChangeName>(ui, POPUP.ChangeName),
            Popup<WidgetClientProperties>(ui, POPUP.ClientProperties),
            Popup<WidgetExit>(ui, POPUP.Exit),
            Popup<WidgetGiftCode>(ui, POPUP.GiftCode),
            Popup<WidgetInviteCode>(ui, POPUP.InviteCode),
            Popup<WidgetLeaderBoard>(ui, POPUP.LeaderBoard),
            Popup<WidgetChest>(ui, POPUP.OpenChest),
            Popup<WidgetOurGames>(ui, POPUP.OurGames),
            Popup<WidgetRateUs>(ui, POPUP.RateUs),
            Popup<WidgetSaveRestore>(ui, POPUP.SaveRestore),
            Popup<WidgetSelectAvatar>(ui, POPUP.SelectAvatar),
            Popup<WidgetSetting>(ui, POPUP.Setting),
            Popup<WidgetShop>(ui, POPUP.Shop),
            Popup<WidgetShop>(ui, POPUP.ShopEn),
            Popup<WidgetStartPopup>(ui, POPUP.StartPopup),
            Popup<WidgetSure>(ui, POPUP.Sure),
            Popup<WidgetUnlockSooner>(ui, POPUP.None),
        };
        var aid = (WidgetRequestCard)gui.PopupStructs.First(p => p.Popup == POPUP.Aid).PopupWidget;
        aid.SampleCard = Card(aid.transform);
        var start = (WidgetStartPopup)gui.PopupStructs.First(p => p.Popup == POPUP.StartPopup).PopupWidget;
        start.EventButtons = Enumerable.Range(0, 3).Select(i => Add<GUIEventButton>(start.transform, "Event " + i)).ToArray();
        var setting = gui.PopupStructs.First(p => p.Popup == POPUP.Setting).PopupWidget.transform;
        gmGO.GetComponentInChildren<GameSettings>().AllSettings = new System.Collections.Generic.List<GameSettings.GameSetting>
        {
            new GameSettings.GameSetting { Name = "Graphics", Kind = GameSettings.SettingKind.State, objState = States(setting), DefaultState = GameSettings.SettingState.Three },
            new GameSettings.GameSetting { Name = "MusicVol", Kind = GameSettings.SettingKind.Slider, objSlider = Add<GUISettingSlider>(setting, "MusicVol"), DefaultSlider = 1f },
            new GameSettings.GameSetting { Name = "AudioVol", Kind = GameSettings.SettingKind.Slider, objSlider = Add<GUISettingSlider>(setting, "AudioVol"), DefaultSlider = 1f },
        };
        gui.OpeningChestEffect = Add<GUIOpeningChest>(ui);
        gui.TopWidget = Add<GUITopContainer>(ui);
        gui.FreeTouch = Add<GUIFreeTouch>(ui);
        gui.ToastScreen = Widget<WidgetToast>(ui);
        gui.LoadingAd = Add<GUILoadingAd>(ui);

        var missionGO = new GameObject("Mission");
        var mission = missionGO.AddComponent<MissionManager>();
        mission.AIPlayer = missionGO.AddComponent<AIManager>();
        gm._MissionManager = mission;
        Add<MissionCamera>(missionGO.transform).Cam = Add<Camera>(missionGO.transform, "MissionCam");

        gm.AllGameObjects = new[] { serverGO, gmGO, guiGO, missionGO };

        new GameObject("AndroidPlugin").AddComponent<AndroidPlugin>();
        new GameObject("FireBaseManager").AddComponent<FireBaseManager>();
    }

    /// <summary>A level scene: what it holds for the mission (the lanes and poses sit on MissionManager).</summary>
    static void BuildLevel()
    {
        new GameObject("MissionAssets").AddComponent<MissionAssets>();
    }

    /// <summary>What the screen shows: section, popup, the texts of the active labels, the toast.</summary>
    public static string Describe()
    {
        var sb = new StringBuilder();
        var section = GUIManager.CurrentSection;
        var popup = GUIManager.CurrentPopup;
        bool popupOpen = popup != null && popup.PopupWidget.gameObject.activeInHierarchy;
        sb.AppendLine("section: " + (section?.Section.ToString() ?? "(loading)") + "   popup: " + (popupOpen ? popup.Popup.ToString() : "None"));
        if (GUIManager.Me == null) return sb.ToString();
        Labels(sb, GUIManager.Me.TopWidget);
        if (section != null) Labels(sb, section.SectionWidget);
        if (popupOpen) Labels(sb, popup.PopupWidget);
        if (GUIManager.Me.ToastScreen.gameObject.activeInHierarchy) Labels(sb, GUIManager.Me.ToastScreen);
        return sb.ToString();
    }

    static void Labels(StringBuilder sb, Component widget)
    {
        if (!widget.gameObject.activeInHierarchy) return;
        var texts = widget.GetComponentsInChildren<UILabel>()
            .Where(l => !string.IsNullOrEmpty(l.text)).Select(l => l.name + ": " + l.text.Replace("\n", " / ")).ToList();
        if (texts.Count > 0) sb.AppendLine("  [" + widget.GetType().Name + "] " + string.Join(" | ", texts));
    }
}
