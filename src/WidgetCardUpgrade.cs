/*
 * Shows one unit's card with stats from the unit table scaled by the player's level for that unit.
 * In "Upgrade" mode it also shows the next level's cost, XP and attack/health gain. SetData reads
 * the mode and unit ID from widgetData, caches the table entry and the client unit, and makes one
 * of three buttons visible: OK for plain viewing, Upgrade when no parts are missing and the level
 * is at most 17, and Upgrade Sooner otherwise. The two click handlers recompute the same prices
 * from the cached data, check the balance, send the upgrade packet, refresh the card list and
 * close the popup.
 */
using UnityEngine;

public class WidgetCardUpgrade : MenuWidget
{
	public UILabel lblHeader;

    public UIButton btnOK;
    public UIButton btnUpgrade;
    public UIButton btnUpgradeSooner;
    public UILabel lblUpgradeCost;
    public UILabel lblUpgradeXP;
    public UILabel lblUpgradeXP2;

    public UILabel lblUpgradeSoonerCost;

    public UISprite iconRank;
    public UILabel lblName;
    public UILabel lblDescription;
    public UISprite sprMain;
    public UILabel lblAttack;
    public UILabel lblHealth;
    public UILabel lblTarget;
    public UILabel lblMdeia;
    public UILabel lblSpeed;
    public UILabel lblRange;
    public UILabel lblCount;
    public UILabel lblRadius;
    public UILabel lblROF;
    public UILabel lblAgainstSoldier;
    public UILabel lblAgainstVehicle;
    public UILabel lblAgainstHelicopter;
    public UILabel lblAgainstBuilding;
    public AudioClip clipUpgrade;

    /// <summary>
    /// Both are set by SetData and read again by the click handlers, so the handlers price the unit
    /// that was last shown.
    /// </summary>
    private CommonDB.UnitData MyDbUnitData;
    private GameClient.ClientUnit MyClUnitData;

    UIWidget CenterContainer;

	// Use this for initialization
	void Start ()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

	protected override void SetData (string serializedData)
	{
		base.SetData (serializedData);
        // widgetData[0] is the mode and widgetData[1] the unit ID; int.Parse throws on a
        // non-numeric ID. The same ID indexes both the unit table and the client's units_data.
        string mode = widgetData[0];
        int unitID = int.Parse(widgetData[1]);

        MyDbUnitData = CommonDB.AllUnits[unitID];
        MyClUnitData = GameManager.Client.units_data[unitID];
        
        // The multiplier is 1 at level 1 and grows by UpgradePercent for each further level. With
        // UpgradePercent 0.1 at level 3 it is 1.2, so an Attack of 100 shows as 120.
        float percent = CommonDB.UpgradePercent * (MyClUnitData.Level - 1) + 1;
        lblAttack.text = string.Format(GameDic.tr(Dic.txt_power), MyDbUnitData.AttackName, MyDbUnitData.Attack * percent);
        
        // A unit with no health (0 or less) shows "(-)" instead of a number, here and in the
        // upgrade suffix below.
        if (MyDbUnitData.Health > 0)
		{
            lblHealth.text = string.Format(GameDic.tr(Dic.txt_health), MyDbUnitData.Health * percent);
		}
		else
        {
            lblHealth.text = "(-)";
        }

        iconRank.spriteName = string.Format(GameDic.tr(Dic.rank_icon), (int)MyClUnitData.Level);
        lblName.text = MyDbUnitData.Name;
        // '#' in the table text marks a line break.
        lblDescription.text = MyDbUnitData.Description.Replace('#', '\n');

        sprMain.spriteName = string.Format("Card ({0})", MyDbUnitData.SprNo); 
        
        if(mode == "Upgrade")
		{
            // All three prices are for the next level, Level + 1.
            int UpgradeCost = CommonDB.LevelToUpgradeCost(MyClUnitData.Level + 1, MyDbUnitData.Rarity);
            int UpgradeXP = CommonDB.LevelToUpgradeXP(MyClUnitData.Level + 1);
            // Parts held beyond those needed leave none missing, not a negative count.
            int restParts = Mathf.Max(CommonDB.LevelToParts(MyClUnitData.Level + 1) - MyClUnitData.Parts, 0);
            // Unit UID 12 gets no attack-gain suffix.
            if(MyDbUnitData.UID != 12)
            {
                // The gain is the base value times UpgradePercent, the same at every level because
                // the multiplier grows linearly.
                lblAttack.text += string.Format(GameDic.tr(Dic.txt_plus), MyDbUnitData.Attack * CommonDB.UpgradePercent);
            }
            if(MyDbUnitData.Health > 0)
            {
                lblHealth.text += string.Format(GameDic.tr(Dic.txt_plus), MyDbUnitData.Health * CommonDB.UpgradePercent);
            }

            // The plain Upgrade button needs both conditions. Any level above 17 goes to the
            // Sooner branch even with all parts held; restParts is then 0 and the gold price is
            // only the converted money cost.
            if (MyClUnitData.Level <= 17 && restParts <= 0)
            {
                lblUpgradeCost.text = string.Format("{0:N0}", UpgradeCost);
                lblUpgradeCost.color = GUIManager.MoneyColor(UpgradeCost);

                lblUpgradeXP.text = string.Format("+{0:N0}", UpgradeXP);
                btnUpgrade.gameObject.SetActive(true);
                btnUpgradeSooner.gameObject.SetActive(false);
                btnOK.gameObject.SetActive(false);
            }
            else
            {
                btnUpgrade.gameObject.SetActive(false);

                lblUpgradeXP2.text = string.Format("+{0:N0}", UpgradeXP);
                btnUpgradeSooner.gameObject.SetActive(true);
                // Gold price = missing parts × per-rarity rate × 3, plus the money cost converted
                // to gold. Common and Rare rates are money, divided by MoneyPerGold with integer
                // truncation; the Epic rate is already gold. Example: CommonMoney 20, 5 parts
                // missing, MoneyPerGold 10 gives 20*5*3/10 = 30. Adding UpgradeCost 1000 / 10 =
                // 100 gives 130. Any other rarity adds nothing for parts.
                int UpgradeSoonerCost = 0;
                if (MyDbUnitData.Rarity == CardMain.Rarity.Common)
                {
                    UpgradeSoonerCost += CommonDB.CommonMoney * restParts * 3 / CommonDB.MoneyPerGold;
                }
                else if (MyDbUnitData.Rarity == CardMain.Rarity.Rare)
                {
                    UpgradeSoonerCost += CommonDB.RareMoney * restParts * 3 / CommonDB.MoneyPerGold;
                }
                else if (MyDbUnitData.Rarity == CardMain.Rarity.Epic)
                {
                    UpgradeSoonerCost += CommonDB.EpicGold * restParts * 3;
                }
                UpgradeSoonerCost += UpgradeCost / CommonDB.MoneyPerGold;

                // btnUpgradeSooner_Clicked repeats this formula to decide the charge, so the two
                // must stay identical.
                lblUpgradeSoonerCost.text = string.Format("{0:N0}", UpgradeSoonerCost);
                lblUpgradeSoonerCost.color = GUIManager.GoldColor(UpgradeSoonerCost);
                btnOK.gameObject.SetActive(false);
            }
        }
        else
        {
            btnUpgrade.gameObject.SetActive(false);
            btnUpgradeSooner.gameObject.SetActive(false);
            btnOK.gameObject.SetActive(true);
        }

        // Both lines go through MediaToStr, so a value outside its three cases prints as an empty
        // string.
        lblTarget.text = string.Format(GameDic.tr(Dic.txt_target), MediaToStr(MyDbUnitData.Target));
        lblMdeia.text = string.Format(GameDic.tr(Dic.txt_path), MediaToStr(MyDbUnitData.Media));

        // Speed, range and count of 0 or less show "(-)"; a radius of 0 or less shows the
        // single-target text instead.
        if (MyDbUnitData.Speed > 0)
        {
            lblSpeed.text = string.Format(GameDic.tr(Dic.txt_speed), MyDbUnitData.Speed);
        }
        else
        {
            lblSpeed.text = "(-)";
        }
        if (MyDbUnitData.Range > 0)
        {
            lblRange.text = string.Format(GameDic.tr(Dic.txt_range), MyDbUnitData.Range);
        }
        else
        {
            lblRange.text = "(-)";
        }
        if (MyDbUnitData.Count > 0)
        {
            lblCount.text = string.Format(GameDic.tr(Dic.txt_count), MyDbUnitData.Count);
        }
        else
        {
            lblCount.text = "(-)";
        }
        if(MyDbUnitData.Radius > 0)
        {
            lblRadius.text = string.Format(GameDic.tr(Dic.txt_damage_rad), MyDbUnitData.Radius);
        }
        else
        {
            lblRadius.text = GameDic.tr(Dic.single_target);
        }
        lblROF.text = string.Format(GameDic.tr(Dic.txt_rof), MyDbUnitData.ROF / 40f);
        lblAgainstSoldier.text = string.Format("x{0}", MyDbUnitData.SoldierDamageBonus);
        lblAgainstVehicle.text = string.Format("x{0}", MyDbUnitData.VehicleDamageBonus);
        lblAgainstHelicopter.text = string.Format("x{0}", MyDbUnitData.HelicopterDamageBonus);
        lblAgainstBuilding.text = string.Format("x{0}", MyDbUnitData.BuildingDamageBonus);
    }

    /// <summary>
    /// Maps ground, air and both to their translated names; any other value returns string.Empty.
    /// </summary>
    string MediaToStr(MissionManager.UnitMedia media)
    {
        switch(media)
        {
            case MissionManager.UnitMedia.Ground:
                return GameDic.tr(Dic.ground);

            case MissionManager.UnitMedia.Air:
				return GameDic.tr(Dic.air);

            case MissionManager.UnitMedia.GrAndAir:
				return GameDic.tr(Dic.ground_and_air);
        }
        return string.Empty;
    }

    /// <summary>
    /// Recomputes the next-level money cost, parts and XP rather than reading the labels. Only
    /// money is checked here.
    /// </summary>
    public void btnUpgrade_Clicked()
    {
        int UpgradeCost = CommonDB.LevelToUpgradeCost(MyClUnitData.Level + 1, MyDbUnitData.Rarity);
        int UpgradeParts = CommonDB.LevelToParts(MyClUnitData.Level + 1);
        int UpgradeXP = CommonDB.LevelToUpgradeXP(MyClUnitData.Level + 1);
        // On too little money the popup closes before the message is shown, and no packet is sent.
        if (GameManager.Client.money < UpgradeCost)
        {
            GUIManager.GoBacK();
            GUIManager.ShowStandardMessage(STANDARD_MSG.NotEnoughMoney);
            return;
        }

        PacketManager.UnitUpgrade(MyDbUnitData.UID, UpgradeParts, UpgradeXP, UpgradeCost);
        // Re-initializes each store card from its own UID so the list redraws the unit.
        GUIManager.Section<WidgetCards>().RefreshCards();
        GUIManager.GoBacK();

        AudioManager.Me.PlaySound(clipUpgrade);
    }

    /// <summary>
    /// Same pricing as the Sooner branch of SetData, held in SafeInt values; the arithmetic relies
    /// on SafeInt's conversions to and from int.
    /// </summary>
    public void btnUpgradeSooner_Clicked()
    {
        int UpgradeCost = CommonDB.LevelToUpgradeCost(MyClUnitData.Level + 1, MyDbUnitData.Rarity);
        int UpgradeXP = CommonDB.LevelToUpgradeXP(MyClUnitData.Level + 1);
        SafeInt restParts = Mathf.Max(CommonDB.LevelToParts(MyClUnitData.Level + 1) - MyClUnitData.Parts, 0);
        SafeInt UpgradeGold = 0;
        if (MyDbUnitData.Rarity == CardMain.Rarity.Common)
        {
            UpgradeGold = UpgradeGold + CommonDB.CommonMoney * restParts * 3 / CommonDB.MoneyPerGold;
        }
        else if (MyDbUnitData.Rarity == CardMain.Rarity.Rare)
        {
            UpgradeGold = UpgradeGold + CommonDB.RareMoney * restParts * 3 / CommonDB.MoneyPerGold;
        }
        else if (MyDbUnitData.Rarity == CardMain.Rarity.Epic)
        {
            UpgradeGold = UpgradeGold + CommonDB.EpicGold * restParts * 3;
        }
        UpgradeGold = UpgradeGold + UpgradeCost / CommonDB.MoneyPerGold;
        // On too little gold the popup closes and the message is shown with nothing sent.
        if (GameManager.Client.gold < UpgradeGold)
        {
            GUIManager.GoBacK();
            GUIManager.ShowStandardMessage(STANDARD_MSG.NotEnoughGold);
            return;
        }

        // Only UID, XP and the gold price are sent; no parts count is passed for this path.
        PacketManager.UnitUpgradeSooner(MyDbUnitData.UID, UpgradeXP, UpgradeGold);

        GUIManager.Section<WidgetCards>().RefreshCards();
        GUIManager.GoBacK();

        AudioManager.Me.PlaySound(clipUpgrade);
    }
    // Update is called once per frame
    void Update ()
    {
        base.Update();
        // ShowPercent is read after base.Update, so the fade follows this frame's show/hide
        // progress.
        CenterContainer.alpha = ShowPercent;
	}
}
