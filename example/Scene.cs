// The host's part: builds the scenes Unity would load (no scene file is written: each is the
// plainest set of objects the scripts ask for) and describes what the screen shows.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Builds, in code, every scene the game loads, and turns what the screen shows into text. Start
/// registers a builder for each scene name and loads the first scene. BuildGUI creates the server,
/// game, GUI and mission roots, makes every widget, and then hands them to helpers that add the
/// parts each screen needs. Those helpers run after the widgets exist, and Fighting runs after
/// Mission, because each one reads objects that an earlier step made. Along the way the build fills
/// the static Wiring and Buttons tables and the NoConnection field. Describe later reads
/// GUIManager's current section and popup, plus the active labels, back out as plain lines.
/// </summary>
public static class Scene
{
    /// <summary>Settings: GAME_SERVER (the server's address), GAME_LANG (En or Fa).</summary>
    public static string ServerAddress => Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1";
    /// <summary>
    /// Only the exact, case-sensitive value "Fa" picks Persian; an unset variable or any other
    /// value gives English.
    /// </summary>
    public static EnumLangs Language => Environment.GetEnvironmentVariable("GAME_LANG") == "Fa" ? EnumLangs.Fa : EnumLangs.En;
    /// <summary>
    /// The Data folder sits beside the application's base directory, and BuildGUI reads
    /// CommonDB.info from it.
    /// </summary>
    public static string DataFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

    /// <summary>Registers the scenes and loads the first one, as the player does at launch.</summary>
    public static void Start()
    {
        // Each name is mapped to a builder before the first load, so that a later load by name has
        // something to run. MainBase gets an empty builder, so loading it creates nothing.
        Engine.RegisterScene("GUI", BuildGUI);
        Engine.RegisterScene("MainBase", () => { });
        // One level scene an arena (src/Data/CommonDB.info has five).
        for (int n = 0; n < 5; n++) Engine.RegisterScene("Level " + n, BuildLevel);
        // The first scene holds only a "Loading" object carrying the Loading script.
        Engine.LoadScene(() => new GameObject("Loading").AddComponent<Loading>());
    }

    /// <summary>
    /// Rises from value 0 at time 0 to 1 at time 1. Keyframes built from a time and a value have
    /// zero tangents, so the curve flattens at both ends rather than running straight.
    /// </summary>
    static AnimationCurve Linear() => new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        // Passing false keeps the new object's local position, rotation and scale at identity
        // under the parent instead of preserving its world placement.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// The object's name defaults to the component's type name, so for example
    /// Add&lt;GUITopContainer&gt;(ui) makes a child called "GUITopContainer".
    /// </summary>
    static T Add<T>(Transform parent, string name = null) where T : Component =>
        Child(parent, name ?? typeof(T).Name).AddComponent<T>();

    /// <summary>
    /// Builds a menu widget object with a panel, an audio source and six empty containers, for
    /// example "Left Container" and "Main Container".
    /// </summary>
    static T Widget<T>(Transform parent) where T : MenuWidget
    {
        var go = Child(parent, typeof(T).Name);
        go.AddComponent<UIPanel>();
        go.AddComponent<AudioSource>();
        foreach (var side in new[] { "Left", "Right", "Top", "Bottom", "Main", "Center" })
            Add<UIWidget>(go.transform, side + " Container");
        // The widget script is added last. Unity runs Awake as soon as a component is added to an
        // active object, so the panel, the audio source and the containers already exist when it
        // does.
        var w = go.AddComponent<T>();
        w.ShowCurve = Linear();
        w.HideCurve = Linear();
        return w;
    }

    /// <summary>
    /// Name is the enum's text, for example "Home" for SECTION.Home. The back section is whatever
    /// the caller passes, and SECTION.None is used where a screen has no back target.
    /// </summary>
    static SectionStruct Section<T>(Transform ui, SECTION section, SECTION back) where T : MenuWidget =>
        new SectionStruct { Section = section, SectionWidget = Widget<T>(ui), BackSection = back, Name = section.ToString() };

    static PopupStruct Popup<T>(Transform ui, POPUP popup) where T : MenuWidget =>
        new PopupStruct { Popup = popup, PopupWidget = Widget<T>(ui), BackPopup = POPUP.None, Name = popup.ToString() };

    /// <summary>
    /// Creates one language object under GameManager. Both the address and the website come from
    /// ServerAddress, and the port is fixed at "3000".
    /// </summary>
    static GameLang Lang(Transform parent, string name)
    {
        var lang = Add<GameLang>(parent, name);
        lang.ProjectName = "LaneBattle";
        lang.PortNo = "3000";
        lang.IpAddress = ServerAddress;
        lang.Website = ServerAddress;
        // Only the object named "Fa" reads right to left; every other name reads left to right.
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
        go.AddComponent<UIPanel>();
        // The template is deactivated before CardMain is added. That defers the card's Awake until
        // a copy is activated, and keeps the template itself hidden.
        go.SetActive(false);
        var card = go.AddComponent<CardMain>();
        // Grows in (and shrinks out) over a quarter second.
        card.ScaleAdjust = new Vector2(4, 1);
        card.curvShowScale = Linear();
        // The hide curve runs from 1 down to 0, the mirror of the show curve.
        card.curvHideScale = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        return card;
    }

    /// <summary>The graphics switch: an indicator moved over one of three state buttons.</summary>
    static GUISettingState States(Transform parent)
    {
        var state = Add<GUISettingState>(parent, "Graphics");
        // Three child transforms, "State 0" to "State 2", are made under the switch, so the array
        // indices 0 to 2 match the three states.
        state.States = Enumerable.Range(0, 3).Select(i => Child(state.transform, "State " + i).transform).ToArray();
        return state;
    }

    /// <summary>The GUI scene: the managers, the UI root with every widget, the mission holders.</summary>
    public static void BuildGUI()
    {
        // The whole file is read as text before any object exists. If the file is missing,
        // ReadAllText throws and nothing in the GUI scene is built.
        var commonDB = new TextAsset(File.ReadAllText(Path.Combine(DataFolder, "CommonDB.info")));

        var serverGO = new GameObject("ServerManager");
        serverGO.AddComponent<Camera>();
        // The PacketManager below must be added to this same object, because Options later fetches
        // it with serverGO.GetComponent<PacketManager>().
        var server = serverGO.AddComponent<ServerManager>();
        // The request queue lives beside the server object, which stays active while loading.
        serverGO.AddComponent<PacketManager>();
        server.CipherPassword = "lane-battle-local-store";
        server.CommonDBInfo = commonDB;

        var gmGO = new GameObject("GameManager");
        var gm = gmGO.AddComponent<GameManager>();
        // The server is given the game manager here, before any language or helper exists on it.
        server.GM = gm;
        gm.Version = 1;
        gm.DebugMode = DebugMODE.OffForRelease;
        // This sets bit 8, giving 1 << 8 = 256. It is the mask for layer 8, the layer that Level
        // puts the ground on.
        gm.LayerLevel = 1 << 8;
        var dic = gmGO.AddComponent<GameDic>();
        dic.CurEnumLangSet = Language;
        dic.LangFa = Lang(gmGO.transform, "Fa");
        dic.LangEn = Lang(gmGO.transform, "En");
        // Dic has both languages filled before any Texts call, because Texts adds every string to
        // LangEn and LangFa alike.
        gm.Dic = dic;
        foreach (var type in new[] { typeof(AudioManager), typeof(IAPManager), typeof(VideoADManager), typeof(EventManager),
            typeof(GameColors), typeof(GameSettings), typeof(InputManager), typeof(GUIFiller), typeof(SpecialEffectManager) })
            Child(gmGO.transform, type.Name).AddComponent(type);

        var guiGO = new GameObject("GUI");
        var gui = guiGO.AddComponent<GUIManager>();
        var ui = Child(guiGO.transform, "UI Root").transform;
        gui._UIRoot = ui;
        // The UI camera and the audio listener share one object under the UI root.
        Child(ui, "UICamera").AddComponent<Camera>().gameObject.AddComponent<AudioListener>();
        gui.SampleCard = Card(ui);
        // The back targets are fixed here. The menu screens return to Home, the load, start and
        // end screens have none, and MissionAction and Pause name each other.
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
        // The guild screen's widget also carries the socket component. Its URL is built from
        // ServerAddress, port 80 and the "/socket" path.
        gui.SectionStructs.First(s => s.Section == SECTION.Guilds).SectionWidget.gameObject.AddComponent<SocketIO.SocketIOComponent>().url = "http://" + ServerAddress + ":80/socket";
        // An empty array rather than null, so code that walks the sub-sections finds none instead
        // of failing.
        gui.SubSectionStructs = new SubSectionStruct[0];
        // Shop and ShopEn are both built as WidgetShop, which is why Shop() later finds two shops
        // by type.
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
        };
        // This cast holds only because the Aid entry above was made with Popup<WidgetRequestCard>.
        // Changing either line alone breaks it.
        var aid = (WidgetRequestCard)gui.PopupStructs.First(p => p.Popup == POPUP.Aid).PopupWidget;
        aid.SampleCard = Card(aid.transform);
        var start = (WidgetStartPopup)gui.PopupStructs.First(p => p.Popup == POPUP.StartPopup).PopupWidget;
        // Three event buttons, "Event 0" to "Event 2", are made here. Options later iterates these
        // same buttons, so this line must run first.
        start.EventButtons = Enumerable.Range(0, 3).Select(i => Add<GUIEventButton>(start.transform, "Event " + i)).ToArray();
        var setting = gui.PopupStructs.First(p => p.Popup == POPUP.Setting).PopupWidget.transform;
        // The GameSettings found here is the one the helper loop made under GameManager. The
        // Graphics setting starts at its third state, and both volumes start at 1.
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
        gui.ToastScreen.lblMainText = Add<UILabel>(gui.ToastScreen.transform, "lblMainText");
        // The toast template is hidden after its label is added, so it starts off the screen.
        gui.ToastScreen.gameObject.SetActive(false);
        gui.LoadingAd = Add<GUILoadingAd>(ui);
        // The order matters. Options reads start.EventButtons from above, Shop hides LoadingAd,
        // HomeChestsCards sets OpeningChestEffect's curve, and all of them need the widgets
        // already built.
        Account(gui, dic);
        HomeChestsCards(gui, dic);
        Shop(gui, dic);
        Options(gui, gm, dic, serverGO.GetComponent<PacketManager>());
        GuildsLeaderBoard(gui, dic);

        var missionGO = new GameObject("Mission");
        var mission = missionGO.AddComponent<MissionManager>();
        mission.AIPlayer = missionGO.AddComponent<AIManager>();
        gm._MissionManager = mission;
        // The camera object is made as a sibling of the MissionCamera object. Mission then moves
        // it under MissionCamera.
        Add<MissionCamera>(missionGO.transform).Cam = Add<Camera>(missionGO.transform, "MissionCam");
        Mission(mission, gui, gmGO.GetComponentInChildren<SpecialEffectManager>(), dic);
        // Fighting walks the unit samples that Mission sets, so it must come after Mission.
        Fighting(mission);

        // The four roots made above are listed in creation order.
        gm.AllGameObjects = new[] { serverGO, gmGO, guiGO, missionGO };

        new GameObject("AndroidPlugin").AddComponent<AndroidPlugin>();
        new GameObject("FireBaseManager").AddComponent<FireBaseManager>();
    }

    /// <summary>The account popups' parts: the avatar grid's sample and marker, and the texts they show.</summary>
    static void Account(GUIManager gui, GameDic dic)
    {
        var avatars = (WidgetSelectAvatar)gui.PopupStructs.First(p => p.Popup == POPUP.SelectAvatar).PopupWidget;
        var sample = Child(avatars.transform, "SampleAvatar");
        sample.AddComponent<UISprite>();
        sample.AddComponent<GUIAvatar>();
        avatars.SampleAvatar = sample;
        avatars.AvatarIndicator = Add<GUIAvatarIndic>(avatars.transform);
        // Each entry is "key=text", and Texts registers it under "%key%" in both languages.
        Texts(dic,
            "commander_av=avatar_{0}", "my_level=Level {0}", "my_trophy_2=Trophies: {0}",
            "restore_incorrect_id=Incorrect restore code", "restart_to_take_effect=Restart the game to take effect",
            "account_locked=This account is locked", "inv_main_content=Redeem a friend's invite code and get {0} gold",
            "inv_my_code=This is your own code", "inv_success=Invite code redeemed: {0} gold", "inv_incorrect_id=Incorrect code",
            "inv_used_before=You have redeemed an invite code before");
    }

    /// <summary>Gives both languages the texts ("key=text", the key a Dic name): English, and Persian the same as its placeholder until it is translated.</summary>
    static void Texts(GameDic dic, params string[] texts)
    {
        foreach (var text in texts)
        {
            // The split allows at most two parts, so only the first '=' splits. "txt_power={0}:
            // {1:0.#}" gives the key "txt_power" and the value "{0}: {1:0.#}". Every entry needs
            // an '='; without one, pair has a single element and pair[1] throws.
            var pair = text.Split(new[] { '=' }, 2);
            // The same key and value go to English and Persian, and each text is added once per
            // language per call.
            foreach (var lang in new[] { dic.LangEn, dic.LangFa })
                lang.DyTexts.Add(new GameLang.LangText("%" + pair[0] + "%") { Value = pair[1] });
        }
    }

    /// <summary>The option screens' parts: the start popup's tab buttons, the no-connection sign, the
    /// handlers wired beside the settings controls' own, and the texts these screens show.</summary>
    static void Options(GUIManager gui, GameManager gm, GameDic dic, PacketManager packets)
    {
        var start = (WidgetStartPopup)gui.PopupStructs.First(p => p.Popup == POPUP.StartPopup).PopupWidget;
        // Adds a UIButton to each event button made in BuildGUI.
        foreach (var button in start.EventButtons) button.gameObject.AddComponent<UIButton>();
        // Passing false keeps the label's local placement. Nested this way, hiding ObjOneButton
        // also hides the label.
        start.lblOneButton.transform.SetParent(start.ObjOneButton.transform, false);
        // Both install buttons call btnInstall_Clicked: the store one is not the handler's only button.
        ((WidgetOurGames)gui.PopupStructs.First(p => p.Popup == POPUP.OurGames).PopupWidget).btnInstall.name = "btnStore";
        // One object is stored twice, on PacketManager and in the static field, and Describe reads
        // the static one. The sign starts hidden on the next line.
        NoConnection = packets.NoConnection = Add<GUINoConnection>(gui._UIRoot);
        NoConnection.gameObject.SetActive(false);
        foreach (var state in new[] { "One", "Two", "Three" })
            Wiring["GUISettingState.btnState" + state + "_Clicked"] = c => gm.RefreshGraphicsQuality();
        // Calls the slider's own change handler first and the audio refresh second. The cast
        // assumes the entry is only reached with a GUISettingSlider, as its key requires.
        Wiring["GUISettingSlider.Slider"] = c => { ((GUISettingSlider)c).Slider_Changed(); AudioManager.Me.RefreshAudio(); };
        Texts(dic,
            "gift_success=Gift code redeemed: {0} gold", "gift_incorrect=Incorrect gift code", "gift_used=You have used this gift code",
            "app_upgrade_title=New version", "app_upgrade_content=A new version of the game is out", "sys_ok=OK",
            "sys_upgrade=Upgrade", "sys_continue=Continue", "get_prize=Get the prize", "install_get_prize=Install and get the prize",
            "no_connection=No connection", "unexpected_error=Something went wrong", "unexpected_error_sys=Something went wrong; the game will close");
    }

    /// <summary>The guild screen's three views, each holding its own parts (its buttons reach only while it shows),
    /// the chat row's own and others' layouts, and the texts of the guild and leaderboard screens.</summary>
    static void GuildsLeaderBoard(GUIManager gui, GameDic dic)
    {
        var g = (WidgetGuilds)gui.SectionStructs.First(s => s.Section == SECTION.Guilds).SectionWidget;
        // Moves each part under the holder while keeping its local placement. Once nested, a part
        // is active in the hierarchy only while its holder is active.
        void Into(GameObject holder, params Component[] parts) { foreach (var part in parts) part.transform.SetParent(holder.transform, false); }
        Into(g.objSearchGuild, g.txtSearch, g.lblNoGuildFounded, g.SampleGuildItem, g.waitGuild);
        Into(g.objCreateGuild, g.txtGuilName, g.txtGuildDesc);
        Into(g.objInsideGuild, g.lblMyGuildFlag, g.lblMyGuilName, g.lblMyGuildDescription, g.lblMyGuildMemberCount, g.lblMyGuildScore,
            g.txtMessage, g.lblMessage, g.btnChat, g.btnAid, g.btnExitGuild, g.waitChat, g.waitMembers,
            g.ScrollViewChat.transform, g.ScrollViewAid.transform, g.ScrollViewMembers.transform);
        Into(g.ScrollViewChat, g.SampleChatItem);
        Into(g.ScrollViewAid, g.SampleAidItem);
        Into(g.ScrollViewMembers, g.SampleMemberItem);
        // The chat row keeps two layouts: name and message under objMe for the player's own lines,
        // and under objOth for others'.
        Into(g.SampleChatItem.objMe, g.SampleChatItem.lblNameMe, g.SampleChatItem.lblMessageMe);
        Into(g.SampleChatItem.objOth, g.SampleChatItem.lblNameOth, g.SampleChatItem.lblMessageOth);
        g.lblNoGuildFounded.text = "No guild found";
        // A chained assignment, so both handler names map to the search view.
        Buttons["WidgetGuilds.btnSearchGuild_Clicked"] = Buttons["WidgetGuilds.GotoCreateGuild_Clicked"] = g.objSearchGuild;
        Buttons["WidgetGuilds.btnCreateGuild_Clicked"] = g.objCreateGuild;
        // Every inside-guild handler is gated on objInsideGuild, so a tap on any of them counts
        // only while that view is active.
        foreach (var handler in new[] { "btnSendChat_Clicked", "btnAidRequest_Clicked", "btnExitGuild_Clicked", "ShowChatList", "ShowAidList" })
            Buttons["WidgetGuilds." + handler] = g.objInsideGuild;
        Texts(dic, "my_trophy=Trophies: {0}", "my_rank=Rank: {0}");
    }

    /// <summary>
    /// Set only in Options, so Describe needs BuildGUI to have run before it can read this field.
    /// </summary>
    static GUINoConnection NoConnection;

    /// <summary>Handlers the scene wires to a control beside the one a command names ("Class.member"); NGUI calls each in turn.</summary>
    static readonly System.Collections.Generic.Dictionary<string, Action<Component>> Wiring = new System.Collections.Generic.Dictionary<string, Action<Component>>();

    public static void Wired(object target, string member)
    {
        // The key is the runtime type's name plus the member, for example
        // "GUISettingSlider.Slider". A target that is not a component, or a key that is not
        // registered, does nothing.
        if (target is Component c && Wiring.TryGetValue(c.GetType().Name + "." + member, out var also)) also(c);
    }

    /// <summary>The shops' parts: the tile sample (a button), the four tabs, the scroll stops; the ad overlay starts hidden; the texts.</summary>
    static void Shop(GUIManager gui, GameDic dic)
    {
        // OfType picks out both WidgetShop popups, Shop and ShopEn, so every change in the loop is
        // made once for each shop.
        foreach (var shop in gui.PopupStructs.Select(p => p.PopupWidget).OfType<WidgetShop>())
        {
            shop.SampleShopItem.gameObject.AddComponent<UIButton>();
            Add<UILabel>(shop.SampleShopItem.iconSoldOut.transform, "SoldOut").text = "Sold out";
            // The sold-out mark is given its "Sold out" label first and then hidden, so the sample
            // tile starts unmarked.
            shop.SampleShopItem.iconSoldOut.gameObject.SetActive(false);
            shop.VIPItem.gameObject.SetActive(true);
            shop.VIPItem.lblBeVIP.text = "Become VIP";
            // Four tab buttons, "Tab 0" to "Tab 3", are made under the shop.
            shop.buttons = Enumerable.Range(0, 4).Select(i => Add<UIButton>(shop.transform, "Tab " + i)).ToArray();
            // Five scroll stops spread evenly across the range in steps of 0.25: daily at 0, video
            // 0.25, gold 0.5, money 0.75 and chests at 1.
            shop.DailyScrollPos = 0f; shop.VideoScrollPos = 0.25f; shop.GoldScrollPos = 0.5f; shop.MoneyScrollPos = 0.75f; shop.ChestScrollPos = 1f;
        }
        gui.LoadingAd.gameObject.SetActive(false);
        Texts(dic,
            "not_enough_gold=Not enough gold", "not_enogh_money=Not enough money", "price={0} Toman", "ready=Ready",
            "vid_description=Watch a video", "vid_chest_desc=Free chest", "vid_gold_desc={0} gold", "vid_money_desc={0} money",
            "sure_ex_header=Exchange", "sure_ex_content=Get {0} money for gold?", "ad_not_available=No video is available now");
    }

    /// <summary>Handlers ("Class.method") whose button the scene holds: a tap reaches them only while it shows.</summary>
    public static readonly System.Collections.Generic.Dictionary<string, GameObject> Buttons = new System.Collections.Generic.Dictionary<string, GameObject>();

    /// <summary>A state object of a widget, with a label telling the state when it has a text.</summary>
    static GameObject State(Transform parent, string name, string text = null)
    {
        var go = Child(parent, name);
        // The label carries the state's own name, so Describe prints it as, for example, "OpenNow:
        // Open now".
        if (text != null) Add<UILabel>(go.transform, name).text = text;
        return go;
    }

    /// <summary>Home's chest slot sample, daily and victory chest states, the chest popup's states, the
    /// upgrade popup's buttons with their labels, the opening chest's curve, the card rows, and the texts they show.</summary>
    static void HomeChestsCards(GUIManager gui, GameDic dic)
    {
        // The store cards in a row 150 apart, the deck's eight in a row below 130 apart, an arena's cards in rows of four.
        var cards = (WidgetCards)gui.SectionStructs.First(s => s.Section == SECTION.Cards).SectionWidget;
        // The deck row starts at x -455 and holds eight cards, so the last sits at -455 + 7 × 130
        // = 455, which centres the row on 0. The store row starts at x -500 and steps by 150.
        cards.InitPos = new Vector3(-500, 40, 0);
        cards.ItemDistant = 150;
        cards.InitPosDeck = new Vector3(-455, 0, 0);
        cards.ItemDistantDeck = 130;
        var arenas = (WidgetArenas)gui.SectionStructs.First(s => s.Section == SECTION.Arenas).SectionWidget;
        arenas.InitPos = new Vector3(250, 120, 0);
        arenas.ItemDistantX = 100;
        arenas.ItemDistantY = 120;

        var home = (WidgetHome)gui.SectionStructs.First(s => s.Section == SECTION.Home).SectionWidget;
        var slot = home.SampleChestSlot;
        // Each chest slot state is its own object. The timer and gold labels live under
        // OpenSooner, so they show only with that state.
        slot.StartUnlock = State(slot.transform, "StartUnlock", "Start unlock");
        slot.OpenSooner = State(slot.transform, "OpenSooner");
        slot.lblRemainingTime = Add<UILabel>(slot.OpenSooner.transform, "lblRemainingTime");
        slot.lblGoldAmount = Add<UILabel>(slot.OpenSooner.transform, "lblGoldAmount");
        slot.OpenNow = State(slot.transform, "OpenNow", "Open now");
        home.objDailyChestRemain = State(home.transform, "objDailyChestRemain");
        home.lblDailyChestTimer = Add<UILabel>(home.objDailyChestRemain.transform, "lblDailyChestTimer");
        home.objDailyChestReady = State(home.transform, "objDailyChestReady", "Daily chest ready");
        home.objVictoryChestRemain = State(home.transform, "objVictoryChestRemain");
        home.lblVictoryChestTimer = Add<UILabel>(home.objVictoryChestRemain.transform, "lblVictoryChestTimer");
        home.objVictoryChestReady = State(home.transform, "objVictoryChestReady", "Victory chest ready");

        var chest = (WidgetChest)gui.PopupStructs.First(p => p.Popup == POPUP.OpenChest).PopupWidget;
        chest.objStart = State(chest.transform, "objStart", "Start unlock");
        chest.lblChestTime = Add<UILabel>(chest.objStart.transform, "lblChestTime");
        chest.objOpenNow = State(chest.transform, "objOpenNow", "Open now");
        chest.lblHurryGold = Add<UILabel>(chest.objOpenNow.transform, "lblHurryGold");
        chest.objOpen = State(chest.transform, "objOpen", "Open");
        chest.objOK = State(chest.transform, "objOK", "OK");

        var upgrade = (WidgetCardUpgrade)gui.PopupStructs.First(p => p.Popup == POPUP.CardUpgrade).PopupWidget;
        upgrade.btnUpgrade = Add<UIButton>(upgrade.transform, "btnUpgrade");
        upgrade.lblUpgradeCost = Add<UILabel>(upgrade.btnUpgrade.transform, "lblUpgradeCost");
        upgrade.lblUpgradeXP = Add<UILabel>(upgrade.btnUpgrade.transform, "lblUpgradeXP");
        upgrade.btnUpgradeSooner = Add<UIButton>(upgrade.transform, "btnUpgradeSooner");
        upgrade.lblUpgradeSoonerCost = Add<UILabel>(upgrade.btnUpgradeSooner.transform, "lblUpgradeSoonerCost");
        upgrade.lblUpgradeXP2 = Add<UILabel>(upgrade.btnUpgradeSooner.transform, "lblUpgradeXP2");
        // Daily and victory chest taps are gated on their "ready" objects, so a tap counts only
        // while the chest is ready.
        Buttons["WidgetHome.btnDailyChest_Clicked"] = home.objDailyChestReady;
        Buttons["WidgetHome.btnVictoryChest_Clicked"] = home.objVictoryChestReady;
        Buttons["WidgetCardUpgrade.btnUpgrade_Clicked"] = upgrade.btnUpgrade.gameObject;
        Buttons["WidgetCardUpgrade.btnUpgradeSooner_Clicked"] = upgrade.btnUpgradeSooner.gameObject;

        // The chest curve swings from 0 up to 1 at 0.1, down to -1 at 0.2, and back to 0 at 0.3,
        // ending where it began.
        gui.OpeningChestEffect.curvChest = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.1f, 1), new Keyframe(0.2f, -1), new Keyframe(0.3f, 0));

        Texts(dic,
            "another_chest_running=Another chest is unlocking",
            "max_upgrade=This card is at its highest level", "already_in_deck=This card is already in the deck", "rank_icon=Rank {0}",
            "txt_power={0}: {1:0.#}", "txt_plus= (+{0:0.#})", "txt_health=Health: {0:0.#}", "txt_target=Target: {0}", "txt_path=Moves on: {0}",
            "txt_speed=Speed: {0}", "txt_range=Range: {0}", "txt_count=Count: {0}", "txt_damage_rad=Damage radius: {0}",
            "single_target=Single target", "txt_rof=Fires every {0:0.##} s", "ground=Ground", "air=Air", "ground_and_air=Ground and air");
    }

    /// <summary>A level scene: what it holds for the mission (the lanes and poses sit on MissionManager).</summary>
    static void BuildLevel()
    {
        // The level's only object is MissionAssets; Level places its camera point and adds the
        // ground.
        Level(new GameObject("MissionAssets").AddComponent<MissionAssets>());
    }

    // The battlefield (x left to right, lanes along x at z = -63, 0, 63, the ground y = 0): the
    // player comes in at ArrowLTR (x -250) and must cross LineRight (x 150); the AI the other way.
    static readonly float[] LaneZ = { -63f, 0f, 63f };

    static Transform Pose(Transform parent, string name, float x, float y, float z, float yaw = 0f)
    {
        // The position is set after parenting and is a world position. Every parent used here sits
        // at the origin, so world and local positions agree.
        var t = Child(parent, name).transform;
        t.position = new Vector3(x, y, z);
        // The yaw turns about the vertical axis. A yaw of 90 turns the forward axis to face +x,
        // and -90 to face -x.
        t.rotation = Quaternion.Euler(0, yaw, 0);
        return t;
    }

    /// <summary>
    /// Makes one pose per z value on the ground, named with its index. For example, BonusLeft gives
    /// "BonusLeft 0" to "BonusLeft 2" at x -75 and z -63, 0 and 63.
    /// </summary>
    static Transform[] Poses(Transform parent, string name, float x, params float[] zs) =>
        zs.Select((z, i) => Pose(parent, name + " " + i, x, 0, z)).ToArray();

    /// <summary>What the mission holds in the GUI scene: the helpers on MissionManager, the unit and
    /// effect samples, the action widget's parts and the loading screen's splash.</summary>
    static void Mission(MissionManager mission, GUIManager gui, SpecialEffectManager effects, GameDic dic)
    {
        Texts(dic, "slot_is_full=All chest slots are full", "txt_Victory=Victory", "txt_Defeat=Defeat", "txt_Draw=Draw",
            "permission_denied=Permission denied");
        var root = mission.transform;
        var cam = root.GetComponentInChildren<MissionCamera>();
        // Moves the camera made in BuildGUI under the MissionCamera object, keeping its local
        // placement.
        cam.Cam.transform.SetParent(cam.transform, false);
        // ArrowLTR stands at x -250 facing +x, and ArrowRTL mirrors it at x 250 facing -x.
        mission.ArrowLTR = Pose(root, "ArrowLTR", -250, 0, 0, 90);
        mission.ArrowRTL = Pose(root, "ArrowRTL", 250, 0, 0, -90);
        foreach (var arrow in new[] { mission.ArrowLTR, mission.ArrowRTL }) arrow.gameObject.AddComponent<MeshRenderer>();
        mission.LineLeft = Pose(root, "LineLeft", -150, 0, 0);
        mission.LineRight = Pose(root, "LineRight", 150, 0, 0);
        // One way line per lane, each at x 0 on that lane's z.
        mission.WayLines = LaneZ.Select((z, i) => Pose(root, "WayLine " + i, 0, 0, z)).ToArray();
        foreach (var line in mission.WayLines) line.gameObject.AddComponent<MeshRenderer>();
        // A shield on each side lane at mid field: soldiers jump it, vehicles change lane.
        mission.Shields = new[] { LaneZ[0], LaneZ[2] }.Select((z, i) =>
        {
            var shield = Add<MissionShield>(root, "Shield " + i);
            shield.transform.position = new Vector3(0, 0, z);
            return shield.transform;
        }).ToArray();
        mission.BonusPosesLeft = Poses(root, "BonusLeft", -75, LaneZ);
        mission.BonusPosesRight = Poses(root, "BonusRight", 75, LaneZ);
        // Buildings stand between the lanes (over 30 from a lane's z), so they block no lane.
        mission.BuildPosesLeft = Poses(root, "BuildLeft", -110, -94.5f, -31.5f, 31.5f, 94.5f);
        mission.BuildPosesRight = Poses(root, "BuildRight", 110, -94.5f, -31.5f, 31.5f, 94.5f);
        mission.CameraBounds = new Vector3(150, 0, -400);
        mission.CamSensitivity = 1;
        var bonus = Child(root, "SampleBonusObject");
        // The bonus sample is hidden before BonusObject is added, so its Awake waits until a copy
        // is activated.
        bonus.SetActive(false);
        mission.SampleBonusObject = bonus.AddComponent<BonusObject>();
        // Fighting later searches all five of these samples for vehicle and helicopter skins.
        mission.SampleGameUnits = new[] { SoldierSample(root), VehicleSample(root), HelicopterSample(root), BuildingSample(root), BombSample(root) };

        // The muzzle flashes pick one of their clips to play.
        WeaponMuzzle Muzzle(string name)
        {
            var go = Child(effects.transform, name);
            go.AddComponent<AudioSource>();
            var muzzle = go.AddComponent<WeaponMuzzle>();
            // Each muzzle gets a single empty clip, so its list of clips is never empty.
            muzzle.clips = new[] { new AudioClip() };
            return muzzle;
        }
        effects.SampleRifleMuzzleEffect = Muzzle("RifleMuzzle");
        effects.SampleShotgunMuzzleEffect = Muzzle("ShotgunMuzzle");
        effects.SamplePistolMuzzleEffect = Muzzle("PistolMuzzle");
        effects.SampleSniperMuzzleEffect = Muzzle("SniperMuzzle");
        effects.SampleMachineMuzzleEffect = Muzzle("MachinegunMuzzle");
        effects.SampleRPGMuzzleEffect = Muzzle("RPGMuzzle");
        effects.SampleTankShotMuzzle = Muzzle("TankShotMuzzle");
        effects.SampleACPMuzzleEffect = Muzzle("ACPMuzzle");
        var finish = Child(effects.transform, "FinishEffect");
        // The finish effect's particle system is added before UnitFinishEffect on the same object.
        finish.AddComponent<ParticleSystem>();
        effects.SampleFinishEffect = finish.AddComponent<UnitFinishEffect>();

        // The numbers floating over units: a widget each, hidden templates.
        GUIShowScore Score(string name)
        {
            var go = Child(gui._UIRoot, name);
            // Each score template is hidden before its components are added, so the template
            // itself never shows.
            go.SetActive(false);
            go.AddComponent<UIWidget>();
            return go.AddComponent<GUIShowScore>();
        }
        gui.SampleGainUI = Score("SampleGainUI");
        gui.SampleHealthReduce = Score("SampleHealthReduce");

        var action = (WidgetMissionAction)gui.SectionStructs.First(s => s.Section == SECTION.MissionAction).SectionWidget;
        var moving = Child(action.transform, "MovingCard");
        moving.AddComponent<UIWidget>();
        action.MovingCard = moving.AddComponent<GUIMovingCard>();
        // Five health colours: two red, two yellow and one green.
        action.HealthColors = new[] { Color.red, Color.red, Color.yellow, Color.yellow, Color.green };
        GUIKills Kills(string name)
        {
            var go = Child(action.transform, name);
            go.AddComponent<UIWidget>();
            return go.AddComponent<GUIKills>();
        }
        mission.PlayerMultipleKills = Kills("PlayerKills");
        mission.OppMultipleKills = Kills("OppKills");

        var ending = (WidgetMissionEnding)gui.SectionStructs.First(s => s.Section == SECTION.MissionEnding).SectionWidget;
        // Three star transforms and three fireworks, each indexed 0 to 2.
        ending.Stars = Enumerable.Range(0, 3).Select(i => Child(ending.transform, "Star " + i).transform).ToArray();
        ending.Fireworks = Enumerable.Range(0, 3).Select(i => Add<ParticleSystem>(ending.transform, "Firework " + i)).ToArray();
        // The chest won shows on the chest's backdrop, which shows on a win alone.
        ending.iconChest.transform.SetParent(ending.BackChest.transform, false);
        ending.lblChest.transform.SetParent(ending.BackChest.transform, false);
        var loading = (WidgetLoadMission)gui.SectionStructs.First(s => s.Section == SECTION.LoadMission).SectionWidget;
        // The loading screen gets one blank texture to choose from.
        loading.RaceTextures = new[] { new Texture() };
    }

    /// <summary>A hidden unit template under the mission root, with its rank and middle points.</summary>
    static T Unit<T>(Transform root, string name, float middle, float rank) where T : GameUnit
    {
        var go = Child(root, name);
        // The template is hidden before the unit script is added, which defers that script's Awake
        // until a copy is activated.
        go.SetActive(false);
        var unit = go.AddComponent<T>();
        // The middle and rank points sit straight above the unit's origin. A soldier squad, for
        // example, gets y 5 and y 20.
        unit.tranMiddle = Pose(go.transform, "Middle", 0, middle, 0);
        unit.tranRank = Pose(go.transform, "Rank", 0, rank, 0);
        return unit;
    }

    static T[] Parts<T>(Transform parent, string name, int count) where T : Component =>
        Enumerable.Range(0, count).Select(i => Add<T>(parent, name + " " + i)).ToArray();

    static Transform[] Points(Transform parent, string name, int count) =>
        Enumerable.Range(0, count).Select(i => Child(parent, name + " " + i).transform).ToArray();

    /// <summary>A squad of three soldiers; each carries the weapons (2 is the riot shield's) and skins
    /// that CommonDB's Weapon and SkinNo pick.</summary>
    static GameObject SoldierSample(Transform root)
    {
        var unit = Unit<SoldierController>(root, "Soldier", 5, 20);
        unit.RocketPos = Pose(unit.transform, "RocketPos", 0, 8, 5);
        unit.Parachutes = Parts<ParachuteControl>(unit.transform, "Parachute", 1);
        // Three soldiers stand 6 apart across the squad, at local x -6, 0 and 6.
        unit.Soldiers = new[] { -6f, 0f, 6f }.Select((x, i) =>
        {
            var soldier = Child(unit.transform, "SingleSoldier " + i);
            soldier.transform.localPosition = new Vector3(x, 0, 0);
            soldier.AddComponent<Animator>();
            var single = soldier.AddComponent<SingleSoldier>();
            single.MainSpine = Pose(soldier.transform, "Spine", 0, 4, 0);
            single.tranMiddle = Pose(soldier.transform, "Middle", 0, 5, 0);
            // Each soldier gets three weapons, indexed 0 to 2, and four skins, "Skin 0" to "Skin
            // 3".
            single.Weapons = Parts<SoldierWeapon>(soldier.transform, "Weapon", 3);
            single.Skins = Enumerable.Range(0, 4).Select(s => Child(soldier.transform, "Skin " + s)).ToArray();
            return single;
        }).ToArray();
        return unit.gameObject;
    }

    static GameObject VehicleSample(Transform root)
    {
        var unit = Unit<VehicleController>(root, "Vehicle", 10, 70);
        // Six vehicle skins, each with one turret point and two rocket points.
        unit.Skins = Parts<SingleVehicle>(unit.transform, "Skin", 6);
        foreach (var skin in unit.Skins)
        {
            skin.TurretPoses = Points(skin.transform, "TurretPos", 1);
            skin.RocketPoses = Points(skin.transform, "RocketPos", 2);
        }
        return unit.gameObject;
    }

    static GameObject HelicopterSample(Transform root)
    {
        var unit = Unit<HelicopterController>(root, "Helicopter", 0, 20);
        unit.GroundPosY = 40;
        unit.StartUnitHeight = 90;
        // Two helicopter skins, each with one turret point, two rocket points and one blade.
        unit.Skins = Parts<SingleHelicopter>(unit.transform, "Skin", 2);
        foreach (var skin in unit.Skins)
        {
            skin.TurretPoses = Points(skin.transform, "TurretPos", 1);
            skin.RocketPoses = Points(skin.transform, "RocketPos", 2);
            skin.Blades = Points(skin.transform, "Blade", 1);
        }
        return unit.gameObject;
    }

    static GameObject BuildingSample(Transform root)
    {
        var unit = Unit<BuildingController>(root, "Building", 10, 30);
        unit.Skins = Parts<SingleBuilding>(unit.transform, "Skin", 2);
        return unit.gameObject;
    }

    /// <summary>A bomb: its sound and drop animation on the root, a skin for each bomb (the air
    /// strike's blast, the EMP's flash).</summary>
    static GameObject BombSample(Transform root)
    {
        var go = Child(root, "Bomb");
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        go.AddComponent<Animation>();
        var bomb = go.AddComponent<BombController>();
        bomb.Skins = Parts<SingleBomb>(go.transform, "Skin", 2);
        // The skin indices fix which bomb is which: 0 is the big explosion and 1 is the EMP.
        bomb.Skins[0].BombEffect = SpecialEffectManager.SPEffects.BigExplosion;
        bomb.Skins[1].BombEffect = SpecialEffectManager.SPEffects.EMPBomb;
        return go;
    }

    /// <summary>What the fighting units' skins hold besides: a box collider that shots and missiles hit, and
    /// an engine exhaust that their speed drives.</summary>
    static void Fighting(MissionManager mission)
    {
        // Passing true includes inactive children. That is required because every unit sample was
        // deactivated when it was made. The Cast lets vehicle and helicopter skins be joined into
        // one sequence.
        foreach (var skin in mission.SampleGameUnits.SelectMany(u => u.GetComponentsInChildren<SingleVehicle>(true).Cast<Component>().Concat(u.GetComponentsInChildren<SingleHelicopter>(true))))
        {
            var box = skin.gameObject.AddComponent<BoxCollider>();
            // Both boxes are 40 × 20 × 40. A vehicle's box is raised by 10 so it spans y 0 to 20
            // above the skin, while a helicopter's box is centred on it and spans -10 to 10.
            box.center = new Vector3(0, skin is SingleVehicle ? 10 : 0, 0);
            box.size = new Vector3(40, 20, 40);
            var exhaust = Child(skin.transform, "Exhaust");
            exhaust.AddComponent<ParticleSystem>().emission.rateOverTime = 20;
            var particles = new[] { exhaust.AddComponent<MovingUnitParticle>() };
            // The same one-element particle array goes to whichever skin type this is.
            if (skin is SingleVehicle vehicle) vehicle.Particles = particles; else ((SingleHelicopter)skin).Particles = particles;
        }
    }

    /// <summary>A level scene: the camera's place over the field and the ground on the level layer.</summary>
    static void Level(MissionAssets assets)
    {
        // The camera point sits 200 up and 260 behind the field's centre, pitched 40 degrees down
        // toward +z.
        assets.tranCamPos.position = new Vector3(0, 200, -260);
        assets.tranCamPos.rotation = Quaternion.Euler(40, 0, 0);
        var ground = Child(assets.transform, "Ground");
        // Layer 8 matches the 1 << 8 mask that BuildGUI gives GameManager.LayerLevel.
        ground.layer = 8;
        ground.AddComponent<BoxCollider>();
    }

    /// <summary>What the screen shows: section, popup, the texts of the active labels, the toast.</summary>
    public static string Describe()
    {
        var sb = new StringBuilder();
        var section = GUIManager.CurrentSection;
        var popup = GUIManager.CurrentPopup;
        // A popup counts as open only while its widget is active in the hierarchy, so a remembered
        // but hidden popup reads as None.
        bool popupOpen = popup != null && popup.PopupWidget.gameObject.activeInHierarchy;
        // A null section prints "(loading)", giving a first line such as "section: Home   popup:
        // None".
        sb.AppendLine("section: " + (section?.Section.ToString() ?? "(loading)") + "   popup: " + (popupOpen ? popup.Popup.ToString() : "None"));
        // Without a GUIManager only the header line is returned.
        if (GUIManager.Me == null) return sb.ToString();
        Labels(sb, GUIManager.Me.TopWidget);
        if (section != null) Labels(sb, section.SectionWidget);
        if (popupOpen) Labels(sb, popup.PopupWidget);
        Labels(sb, GUIManager.Me.OpeningChestEffect);
        // The toast is listed only while it shows. The top widget and the chest effect are passed
        // every time and filtered by the active check inside Labels.
        if (GUIManager.Me.ToastScreen.gameObject.activeInHierarchy) Labels(sb, GUIManager.Me.ToastScreen);
        if (NoConnection.gameObject.activeInHierarchy) sb.AppendLine("  [GUINoConnection] no connection");
        return sb.ToString();
    }

    static void Labels(StringBuilder sb, Component widget)
    {
        // Nothing is printed for an inactive widget. GetComponentsInChildren also skips inactive
        // children, so hidden parts stay out of the text.
        if (!widget.gameObject.activeInHierarchy) return;
        // Labels with empty text are dropped, and line breaks become " / ". Progress bars other
        // than scroll bars print their value with at most two decimals, so 0.3333 prints as
        // "0.33".
        var texts = widget.GetComponentsInChildren<UILabel>()
            .Where(l => !string.IsNullOrEmpty(l.text)).Select(l => l.name + ": " + l.text.Replace("\n", " / "))
            .Concat(widget.GetComponentsInChildren<UIProgressBar>().Where(b => !(b is UIScrollBar)).Select(b => b.name + ": " + b.value.ToString("0.##"))).ToList();
        // Prints one line per widget with entries joined by " | ", for example "  [WidgetToast]
        // lblMainText: Sold out". A widget with no entries prints nothing.
        if (texts.Count > 0) sb.AppendLine("  [" + widget.GetType().Name + "] " + string.Join(" | ", texts));
    }
}
