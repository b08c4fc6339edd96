/*
 * Drives the home menu screen. Start caches the four edge containers with their resting anchor
 * offsets and clones one chest slot per entry of the client's chest list, and SetData and Update
 * rely on that having run first. SetData fills the slots. UpdateGUIInfo redraws the arena, trophy,
 * daily-chest, victory-chest, upgrade-count and shop-button displays from GameManager.Client. Each
 * frame Update slides the edge containers and fades the center one by the base ShowPercent, spins
 * the gear transforms and shows the scroll arrows only while chests lie out of view. The button
 * handlers open sections or popups, or restart a chest timer before the opening effect plays.
 */
#region Using

using UnityEngine;

#endregion

public class WidgetHome : MenuWidget
{
    #region Tab Properties

    [Header("Tab Properties ---------------------------------------")]

    public UILabel lbltrophy;
    public UISprite iconAvatar;

    public UILabel lblArenaName;

    public UnityEngine.GameObject objShopButton;

    #region ChestS

    public UILabel lblUpgradeCards;

    public UISprite iconArena;

    /// <summary>
    /// Template that Start hides and clones once per chest-list entry.
    /// </summary>
    public GUISampleChestContainer SampleChestSlot;

    public UIScrollView scrollView;
    public UIScrollBar scrollBar;
    /// <summary>
    /// Holds the clones in chest-list order, so InitializeChests can pass entry i to slot i.
    /// </summary>
    internal GUISampleChestContainer[] ChestSlots;

    public Transform tranGear1;
    public Transform tranGear2;
    public Transform tranGear3;

    public UISprite iconDailyChest1;
    public UISprite iconDailyChest2;

    public UILabel lblDailyChestTimer;

    public UnityEngine.GameObject objDailyChestRemain;

    public UnityEngine.GameObject objDailyChestReady;

    public Transform tranDailyGear1;
    public Transform tranDailyGear2;

    public UISprite iconVictoryChest1;
    public UISprite iconVictoryChest2;

    public UILabel lblVictoryChestTimer;

    public UIProgressBar prgVictoryChestWinNo;

    public UnityEngine.GameObject objVictoryChestRemain;

    public UnityEngine.GameObject objVictoryChestReady;

    public Transform tranVictoryGear1;
    public Transform tranVictoryGear2;

    public UISprite iconArrowUp;
    public UISprite iconArrowDown;

    /// <summary>
    /// Scroll-bar values at which Update hides the up or down arrow.
    /// </summary>
    public float ArrowUpMargin;
    public float ArrowDownMargin;

    #endregion


    public UnityEngine.GameObject objNorouz;

    #endregion

    #region Containers

    private UIWidget TopContainer;
    private UIWidget LeftContainer;
    private UIWidget RightContainer;
    private UIWidget BottomContainer;
    private UIWidget CenterContainer;

    /// <summary>
    /// Resting absolute anchor offsets, read once in Start; Update rescales them by ShowPercent
    /// every frame, so they must be captured before the first Update moves the anchors.
    /// </summary>
    private int InitValueTop;
    private int InitValueLeft;
    private int InitValueRight;
    private int InitValueBottom;

    #endregion

    /// <summary>
    /// Spring on the scroll view; it is off until an arrow button sets a target and enables it.
    /// </summary>
    private SpringPanel spring;

    #region MAIN

    /// <summary>
    ///     Message sent by Unity on game started
    /// </summary>
    private void Start()
    {
        #region Objects

        TopContainer = transform.Find("Top Container").GetComponent<UIWidget>();
        LeftContainer = transform.Find("Left Container").GetComponent<UIWidget>();
        RightContainer = transform.Find("Right Container").GetComponent<UIWidget>();
        BottomContainer = transform.Find("Bottom Container").GetComponent<UIWidget>();

        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();

        // Only the inner edge of each container is read; Update derives both edges from this one
        // value.
        InitValueTop = TopContainer.bottomAnchor.absolute;
        InitValueLeft = LeftContainer.rightAnchor.absolute;
        InitValueRight = RightContainer.leftAnchor.absolute;
        InitValueBottom = BottomContainer.topAnchor.absolute;

        ChestSlots = new GUISampleChestContainer[GameManager.Client.chestlist_data.Length];
        // The sample is hidden so only the clones show, and each clone is activated explicitly
        // because it inherits the sample's inactive state.
        SampleChestSlot.gameObject.SetActive(false);
        for (var i = 0; i < ChestSlots.Length; i++)
        {
            var chestSlot = Instantiate(SampleChestSlot.gameObject, SampleChestSlot.transform.parent)
                .GetComponent<GUISampleChestContainer>();
            chestSlot.transform.localScale = new Vector3(1f, 1f, 1f);
            // Each clone sits 140 units below the one before it, so slot 2 lands 280 units below
            // the sample.
            chestSlot.transform.localPosition += new Vector3(0, i * -140f, 0);
            chestSlot.gameObject.SetActive(true);
            ChestSlots[i] = chestSlot;
        }

        spring = scrollView.GetComponent<SpringPanel>();
        // Kept off so the panel does not pull toward a stale target before an arrow button sets
        // one.
        spring.enabled = false;

        #endregion
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        InitializeChests();

        if (CommonDB.SpecialEvent == "Noruz") objNorouz.gameObject.SetActive(true);
        else objNorouz.gameObject.SetActive(false);
    }

    public void InitializeChests()
    {
        var unlockChests = GameManager.Client.chestlist_data;
        // Indexing ChestSlots by the chest-list length relies on that length matching the one
        // Start used to build the slots.
        for (var i = 0; i < unlockChests.Length; i++)
            ChestSlots[i].Initialize(i, unlockChests[i]);
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

        var currentArena = CommonDB.Arenas[CommonDB.TrophyToArena(GameManager.Client.trophy)];
        lblArenaName.text = currentArena.Name + " ";
        lblArenaName.text = currentArena.Name;
        lbltrophy.text = $"{GameManager.Client.trophy:N0}";

        // The arena sprite name is built from the arena's SprNo.
        iconArena.spriteName = string.Format("Mission ({0})", currentArena.SprNo);


        GUIFiller.UpdateClientLevel();
        GUIFiller.UpdateClientName();

        GameClient cl = GameManager.Client;

        // A remaining time of zero or less means the daily chest is ready.
        var remainTime = cl.chest_end_time - GameManager.CurrentTimeRough;
        var chestId = 2;
        // Chest 2 is used by default and chest 4 when the "subs_item" key exists;
        // btnDailyChest_Clicked makes the same choice, so the icon matches the chest that opens.
        if (PlayerPrefs.HasKey("subs_item")) chestId = 4;
        iconDailyChest1.spriteName = iconDailyChest2.spriteName = string.Format("icon Chest Close ({0})",
            CommonDB.Chests[chestId].SprNo);
        if (remainTime > 0)
        {
            objDailyChestRemain.SetActive(true);
            objDailyChestReady.SetActive(false);
            lblDailyChestTimer.text = GUIManager.TimeToString(remainTime);
        }
        else
        {
            objDailyChestRemain.SetActive(false);
            objDailyChestReady.SetActive(true);
        }


        // The victory chest has three states: counting down, collecting wins once the timer has
        // run out, and ready after five wins.
        remainTime = cl.vicchest_end_time - GameManager.CurrentTimeRough;
        chestId = 3;
        iconVictoryChest1.spriteName = iconVictoryChest2.spriteName =
            string.Format("icon Chest Close ({0})", CommonDB.Chests[chestId].SprNo);
        if (remainTime > 0)
        {
            objVictoryChestRemain.SetActive(true);
            objVictoryChestReady.SetActive(false);
            prgVictoryChestWinNo.gameObject.SetActive(false);
            lblVictoryChestTimer.gameObject.SetActive(true);
            lblVictoryChestTimer.text = GUIManager.TimeToString(remainTime);
        }
        else if (cl.vicchest_winno < 5)
        {
            objVictoryChestRemain.SetActive(true);
            objVictoryChestReady.SetActive(false);
            lblVictoryChestTimer.gameObject.SetActive(false);
            prgVictoryChestWinNo.gameObject.SetActive(true);
            // The bar fills in fifths, so 3 wins gives 0.6. At 5 wins the last branch shows the
            // chest as ready.
            prgVictoryChestWinNo.value = cl.vicchest_winno * 0.2f;
        }
        else
        {
            objVictoryChestRemain.SetActive(false);
            objVictoryChestReady.SetActive(true);
        }

        foreach (var slot in ChestSlots)
            slot.UpdateGUIInfo();
        {
            // Counts units below level 18 whose parts reach LevelToParts for the next level.
            var cnt = 0;
            foreach (var unit in GameManager.Client.units_data)
                if (unit.Level < 18 && unit.Parts >= CommonDB.LevelToParts(unit.Level + 1))
                    cnt++;
            // Hidden first and shown only for a nonzero count, so the badge never reads 0.
            lblUpgradeCards.gameObject.SetActive(false);
            if (cnt != 0)
            {
                lblUpgradeCards.gameObject.SetActive(true);
                lblUpgradeCards.text = cnt + "";
            }

            var saleRemainTime = cl.dailysale_end_time - GameManager.CurrentTimeRough;

            // The shop button shows only once the daily sale's end time has passed.
            if (saleRemainTime <= 0)
                objShopButton.gameObject.SetActive(true);

            else
                objShopButton.gameObject.SetActive(false);
        }
    }

    #endregion

    #region Button Touches

    public void btnArenas_Clicked()
    {
        GUIManager.GoToSection(SECTION.Arenas, "");
    }

    public void btnGuilds_Clicked()
    {
        GUIManager.GoToSection(SECTION.Guilds);
    }

    public void btnZenrilorGames_Clicked()
    {
        ZenrilorAnalytics.AddTag("PG_Clicked", 1);
        GUIManager.ShowPopupMessage(POPUP.OurGames);
    }

    public void btnPrivacyPolicy_Clicked()
    {
        Application.OpenURL(GameDic.Lang.PrivacyPolicyURL);
    }

    public void btnDailyChest_Clicked()
    {
        // The end time is pushed forward locally before the effect plays, so the next
        // UpdateGUIInfo shows a countdown instead of the ready state.
        GameManager.Client.chest_end_time = GameManager.CurrentTimeRough + CommonDB.DailyChestTime;
        var chestId = 2;
        if (PlayerPrefs.HasKey("subs_item")) chestId = 4;
        GUIManager.Me.OpeningChestEffect.StartOpening(chestId);
    }

    public void btnVictoryChest_Clicked()
    {
        // Resets the win count to 0 along with the timer, so after the countdown the progress bar
        // starts empty. The timer uses the same DailyChestTime length as the daily chest.
        GameManager.Client.vicchest_end_time = GameManager.CurrentTimeRough + CommonDB.DailyChestTime;
        GameManager.Client.vicchest_winno = 0;
        var chestId = 3;
        GUIManager.Me.OpeningChestEffect.StartOpening(chestId);
    }

    public void btnAttack_Clicked()
    {
        GUIManager.GoToSection(SECTION.OnlineSearch);
    }

    public void btnCards_Clicked()
    {
        GUIManager.GoToSection(SECTION.Cards);
    }

    public void btnShowVideoReward_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.VideoReward);
    }

    public void btnAvatar_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.SelectAvatar);
    }

    public void btnShop_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.Shop, "Daily");
    }

    public void btnFreeGold_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.FreeGold);
    }

    public void btnLeaderBoard_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.LeaderBoard);
    }

    public void btnArrowUP_Clicked()
    {
        // Enabling the spring makes it glide the scroll view toward this target. The up button
        // aims at y 5 and the down button at y 285.
        spring.target = new Vector3(55, 5, 0);
        spring.enabled = true;
    }

    public void btnArrowDown_Clicked()
    {
        spring.target = new Vector3(55, 285, 0);
        spring.enabled = true;
    }

    #endregion

    #region MainUpdate

    /// <summary>
    ///     Update is called once per frame.
    /// </summary>
    private void Update()
    {
        base.Update();

        #region Containers For animate shows

        // Both edges scale with ShowPercent. With InitValueTop -120 and ShowPercent 0.5, the
        // bottom anchor becomes -60 and the top becomes 60. At 1 the container rests in place, and
        // at 0 it sits a full offset outside the screen edge.
        TopContainer.bottomAnchor.absolute = (int) (InitValueTop * ShowPercent);
        TopContainer.topAnchor.absolute = (int) (InitValueTop * (ShowPercent - 1f));

        LeftContainer.leftAnchor.absolute = (int) (InitValueLeft * (ShowPercent - 1f));
        LeftContainer.rightAnchor.absolute = (int) (InitValueLeft * ShowPercent);

        RightContainer.leftAnchor.absolute = (int) (InitValueRight * ShowPercent);
        RightContainer.rightAnchor.absolute = (int) (InitValueRight * (ShowPercent - 1f));

        BottomContainer.topAnchor.absolute = (int) (InitValueBottom * ShowPercent);
        BottomContainer.bottomAnchor.absolute = (int) (InitValueBottom * (ShowPercent - 1f));

        // Rotate takes degrees, so these spin at 15, 30 and 50 degrees per second. The sign sets
        // the direction.
        tranGear1.Rotate(Vector3.forward * Time.deltaTime * -15f);
        tranGear2.Rotate(Vector3.forward * Time.deltaTime * -15f);
        tranGear3.Rotate(Vector3.forward * Time.deltaTime * 30f);

        tranDailyGear1.Rotate(Vector3.forward * Time.deltaTime * 50f);
        tranDailyGear2.Rotate(Vector3.forward * Time.deltaTime * -50f);

        tranVictoryGear1.Rotate(Vector3.forward * Time.deltaTime * 50f);
        tranVictoryGear2.Rotate(Vector3.forward * Time.deltaTime * -50f);

        CenterContainer.alpha = ShowPercent;

        GUIManager.Me.Magnify.Rotate(0, 0, 5 * Time.deltaTime);

        #endregion

        // The displays are redrawn only on frames where the base sets UpdateOnSecond.
        if (UpdateOnSecond) UpdateGUIInfo();

        var chestList = GameManager.Client.chestlist_data;

        // The up arrow hides near the top of the scroll range or when the first entry's ChestID is
        // -1.
        if (scrollBar.value <= ArrowUpMargin || chestList[0].ChestID == -1)
        {
            // The active-state checks make SetActive run only when the state actually changes.
            if (iconArrowUp.isActiveAndEnabled) iconArrowUp.gameObject.SetActive(false);
        }
        else
        {
            if (!iconArrowUp.isActiveAndEnabled) iconArrowUp.gameObject.SetActive(true);
        }

        // This reads the fourth chest-list entry, so the list must hold at least four.
        if (scrollBar.value >= ArrowDownMargin || chestList[3].ChestID == -1)
        {
            if (iconArrowDown.isActiveAndEnabled) iconArrowDown.gameObject.SetActive(false);
        }
        else
        {
            if (!iconArrowDown.isActiveAndEnabled) iconArrowDown.gameObject.SetActive(true);
        }

        // Alpha pulses between 0.3 and 0.7, one cycle about every 1.57 seconds.
        iconArrowUp.alpha = iconArrowDown.alpha = .5f + .2f * Mathf.Sin(4f * Time.time);
    }

    #endregion
}
