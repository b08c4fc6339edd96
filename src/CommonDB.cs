/*
 * Holds game-wide settings and item tables parsed from one text database, in static fields that
 * the rest of the game reads. LoadInfo drives the load. It cuts the text into named sections with
 * DBFindSection and hands single-row sections to LoadConstants, LoadVideoAD, LoadSale and
 * LoadKills. For the other sections it builds arrays of the nested row classes, each of which
 * splits a comma-separated row by position. The remaining methods convert between trophies,
 * leagues, arenas, scores, levels, money, gold and card upgrade values, and give meaningful
 * results only after LoadInfo has filled the tables they read.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;

public static class CommonDB
{
    #region Variables
    //Local Database Path
    public static string LocalPath = Application.persistentDataPath + "/commondb.dat";

    /// <summary>
    /// LoadConstants overwrites this and every other setting read from the Constants row; until
    /// then each keeps the initial value written here.
    /// </summary>
    public static string GameName = null;

    public static string BundleID = null;

    public static int MinVersion = 0;

    public static int RecomandedVersion = 0;

    /// <summary>
    /// LoadInfo compares this with GameManager.Me.Version: a client at or below it reads the Video
    /// AD Systems section, and a newer client reads Video AD Systems Before Release.
    /// </summary>
    public static int ReleaseVersion = 0;

    public static string TelegramChannelID = null;

    public static string GiftCode = null;

    public static int GiftGold = 0;

    public static string TelegramSupportID = null;

    // Video Ad Plan
    // Provider and Sequence
    public static ADSystem[] ADSystems = null;

    // Exclusive
    public static bool ExclusiveAd = false;

    /// <summary>
    /// Last column of the video ad row, assigned from an int through SafeInt's conversion; it has
    /// no initializer, so it holds the SafeInt default until LoadVideoAD runs.
    /// </summary>
    public static SafeInt SpinWheelInterval;

    // Invitation
    public static int MaxInviteCount = 0;

    public static int InviteRedeemGold = 0;

    // Gold & Money
    public static int VidChestTime = 0;

    public static int VidMoneyTime = 0;

    public static int VidMoneyAmount = 0;

    public static int VidGoldTime = 0;

    public static int VidGoldAmount = 0;

    /// <summary>
    /// Divisor in MoneyToGold and multiplier in GoldToMoney; while it is still 0 before loading,
    /// MoneyToGold throws DivideByZeroException.
    /// </summary>
    public static int MoneyPerGold = 0;

    public static float MoneyToXPMul = 0f;

    // Patch 1.2

    public static float TimeToGoldMultiplyer = 0f;

    /// <summary>
    /// TimeToGold multiplies TimeToGoldMultiplyer, TimeToGoldBase and time raised to TimeToGoldPow;
    /// the three come from consecutive Constants columns.
    /// </summary>
    public static float TimeToGoldBase = 0f;

    public static float TimeToGoldPow = 0f;

    public static int MultiplayerTime = 0;

    // Patch 1.3 XP

    public static SafeInt ChangeEveryLvl = 5;

    /// <summary>
    /// These SafeInt and SafeFloat defaults last only until LoadConstants replaces them;
    /// LevelADPrizeMltplyr caps the level at MaxLevel and divides it by ChangeEveryLvl.
    /// </summary>
    public static SafeInt MaxLevel = 50;

    public static SafeInt InitGoldPerLevel = 10;

    public static SafeFloat ChangeGoldPerLvl = 1f;

    public static int UnlockGoldPerLevel = 0;

    public static int DailyChestTime = 0;

    public static int BonusScore = 0;

    public static int MaxScore = 0;

    public static int InitScore = 0;

    public static int RateGold = 0;

    public static float UpgradePercent = 0f;

    /// <summary>
    /// Base and step of the ad prize multiplier; LevelADPrizeMltplyr turns the level into a step
    /// count.
    /// </summary>
    public static SafeFloat InitADMltplyrPerLevel = 1;

    public static SafeFloat ChangeADMltplyrPerLevel = 1f;

    // Patch 1.10
    public static string SpecialEvent = null;

    public static int MultiKillMoney = 0;

    public static DateTime BeginningOfTime = new DateTime(2016, 1, 1);

    // Patch 1.11
    public static string InstagramID = null;

    /// <summary>
    /// Allocated once with ten slots and reused across loads rather than resized.
    /// </summary>
    public static string[] Kills = new string[10];

    // Patch 1.14
    public static string[] TipOfTheDays = null;

    /// <summary>
    /// Whole first data row of the Default Client section, kept unparsed; RandomClientName reads
    /// its first column.
    /// </summary>
    public static string DefaultUserRow = null;

    // Sale
    public static int CommonMinCard = 0;
    /// <summary>
    /// This field and its Min/Money/Gold neighbours come from the single Sale row, which LoadSale
    /// reads in declaration order.
    /// </summary>
    public static int CommonMoney = 0;
    public static int RareMinCard = 0;
    public static int RareMoney = 0;
    public static int EpicMinCard = 0;
    public static int EpicGold = 0;


    /// <summary>
    /// Each table gets a new array on every LoadInfo call and is null before the first call;
    /// entries keep the row order of their section.
    /// </summary>
    public static OurGameData[] OurGames;
    public static BuyGoldData[] BuyGoldItems;
    public static BuyMoneyData[] ExGold2MoneyItems;
    public static ChestData[] Chests;
    public static LeagueData[] Leagues;
    /// <summary>
    /// The three rarity lists live for the whole program; LoadInfo clears and refills them from
    /// AllUnits, and FindRandomCard draws from them.
    /// </summary>
    public static List<UnitData> CommonUnits = new List<UnitData>();
    public static List<UnitData> RareUnits = new List<UnitData>();
    public static List<UnitData> EpicUnits = new List<UnitData>();
    public static UnitData[] AllUnits;
    public static ArenaData[] Arenas;
    public static AIDiffData[] AIDiffLevels;
    public static CardLevelData[] CardLevels;
    #endregion

    #region Define-Classes
    public class BuyGoldData
    {
        public string Title;

        public string Description; // Patch 2.6

        public int GoldAmount;

        public int TomanAmount;

        public int SaleGoldAmount;

        public int InitTomanAmount;

        public BuyGoldData(string strData)
        {
            // Starting at index 1 skips the row's first column. A row needs at least seven columns
            // or an IndexOutOfRangeException is thrown; columns beyond seven only trigger the log
            // line below.
            int i = 1;
            string[] strArray = strData.Split(',');
            // Title and Description pass through GameDic.db; the amounts use int.Parse, which
            // throws FormatException on empty or decimal text.
            Title = GameDic.db(strArray[i++].Trim());
            Description = GameDic.db(strArray[i++].Trim());
            GoldAmount = int.Parse(strArray[i++].Trim());
            TomanAmount = int.Parse(strArray[i++].Trim());
            SaleGoldAmount = int.Parse(strArray[i++].Trim());
            InitTomanAmount = int.Parse(strArray[i++].Trim());

            if (strArray.Length > i) Debug.Log("BuyGoldData: Newer Version on Server");
        }
    }

    public class BuyMoneyData
    {
        public string Title;

        public string Description;

        public int GoldAmount;

        public int MoneyAmount;

        public int InitMoneyAmount;

        public BuyMoneyData(string strData)
        {
            // Index 1 skips the first column; six columns are required, and extras are only
            // logged.
            int i = 1;
            string[] strArray = strData.Split(',');
            Title = GameDic.db(strArray[i++].Trim());
            Description = GameDic.db(strArray[i++].Trim());
            GoldAmount = int.Parse(strArray[i++].Trim());
            MoneyAmount = int.Parse(strArray[i++].Trim());
            InitMoneyAmount = int.Parse(strArray[i++].Trim());

            if (strArray.Length > i) Debug.Log("BuyMoneyData: Newer Version on Server");
        }
    }

    public class LeagueData
    {
        public string Name;

        public int Category;

        public int MinTrophy;

        public int PrizeMoney;

        public LeagueData(string strData)
        {
            // Skips the first column, so five columns are needed.
            int i = 1;
            string[] strArray = strData.Split(',');
            Name = GameDic.db(strArray[i++].Trim());
            Category = int.Parse(strArray[i++].Trim());
            MinTrophy = int.Parse(strArray[i++].Trim());
            PrizeMoney = int.Parse(strArray[i++].Trim());

            if (strArray.Length > i) Debug.Log("LeagueData: Newer Version on Server");
        }
    }

    public class OurGameData
    {
        public string Name;

        public string Bundle;

        public string ImagePath;

        public SafeInt Prize;

        public OurGameData(string strData)
        {
            // Unlike the purchase rows, reading starts at column 0 and needs four columns; Bundle
            // and ImagePath are kept as written, while Name goes through GameDic.db.
            int i = 0;
            string[] strArray = strData.Split(',');
            Name = GameDic.db(strArray[i++].Trim());
            Bundle = strArray[i++].Trim();
            ImagePath = strArray[i++].Trim();
            Prize = int.Parse(strArray[i++].Trim());

            if (strArray.Length > i) Debug.Log("OurGameData: Newer Version on Server");
        }
    }

    public class UnitData
    {
        public int UID;

        public int No;

        public int ReleaseVer;

        public int SprNo;

        public bool Show; // Patch 1.15

        public CardMain.Rarity Rarity;

        public MissionManager.UnitType UnitType;

        public MissionManager.SpecAbilType SpecAbility; // Patch 1.11

        public int SkinNo;

        public int Weapon; // Patch 1.7

        public MissionManager.WeaponType WeaponType;

        public int Magazine; // Patch 1.7

        public int Reload; // Patch 1.7

        public int AltTexture; // Patch 1.13

        public int UnlockArena; // Patch 2.3

        public bool ShowRank; // Patch 2.4

        public string Name;

        public float SoldierDamageBonus;

        public float VehicleDamageBonus;

        public float HelicopterDamageBonus;

        public float BuildingDamageBonus;

        public int Attack;

        public int Health;

        public MissionManager.UnitMedia Target; // Patch 1.7

        public MissionManager.UnitMedia Media; // Patch 1.7

        public float Speed;

        public float Range;

        public int ROF;

        public int Count;

        public float Radius;

        public int CardCost;

        public string Description;

        public MissionManager.AIType AIType;

        public string AttackName; // Patch 1.18

        public UnitData(string strData)
        {
            // Reads 34 columns strictly by position from index 0. Inserting a column on the server
            // shifts every later field, and a missing column throws.
            int i = 0;
            string[] strArray = strData.Split(',');
            UID = int.Parse(strArray[i++].Trim());
            No = int.Parse(strArray[i++].Trim());
            ReleaseVer = int.Parse(strArray[i++].Trim());
            SprNo = int.Parse(strArray[i++].Trim());

            // bool.Parse accepts True or False in any letter case and throws on anything else,
            // such as 1 or 0.
            Show = bool.Parse(strArray[i++].Trim());

            // Rarity, UnitType, Target and Media use Enum.Parse directly, so an unknown name
            // throws ArgumentException out of LoadInfo.
            Rarity = (CardMain.Rarity)Enum.Parse(typeof(CardMain.Rarity), strArray[i++].Trim());
            UnitType = (MissionManager.UnitType)Enum.Parse(typeof(MissionManager.UnitType), strArray[i++].Trim());

            string strSpecAbility = strArray[i++].Trim();
            // SpecAbility, WeaponType and AIType are guarded by Enum.IsDefined, which checks names
            // only. Unknown or numeric text leaves the field at its enum's zero value instead of
            // throwing.
            if (Enum.IsDefined(typeof(MissionManager.SpecAbilType), strSpecAbility) == true)
                SpecAbility = (MissionManager.SpecAbilType)Enum.Parse(typeof(MissionManager.SpecAbilType), strSpecAbility);

            SkinNo = int.Parse(strArray[i++].Trim());

            Weapon = int.Parse(strArray[i++].Trim());

            string strWeaponType = strArray[i++].Trim();
            if (Enum.IsDefined(typeof(MissionManager.WeaponType), strWeaponType) == true)
                WeaponType = (MissionManager.WeaponType)Enum.Parse(typeof(MissionManager.WeaponType), strWeaponType);

            Magazine = int.Parse(strArray[i++].Trim());
            Reload = int.Parse(strArray[i++].Trim());

            AltTexture = int.Parse(strArray[i++].Trim());
            UnlockArena = int.Parse(strArray[i++].Trim());

            ShowRank = bool.Parse(strArray[i++].Trim());

            Name = GameDic.db(strArray[i++].Trim());
            // Floats use the invariant culture, so a dot is the decimal separator whatever the
            // device locale; a comma can never appear inside a value because it splits columns.
            SoldierDamageBonus = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);
            VehicleDamageBonus = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);
            HelicopterDamageBonus = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);
            BuildingDamageBonus = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);
            Attack = int.Parse(strArray[i++].Trim());
            Health = int.Parse(strArray[i++].Trim());

            Target = (MissionManager.UnitMedia)Enum.Parse(typeof(MissionManager.UnitMedia), strArray[i++].Trim());
            Media = (MissionManager.UnitMedia)Enum.Parse(typeof(MissionManager.UnitMedia), strArray[i++].Trim());

            Speed = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);
            Range = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);
            ROF = int.Parse(strArray[i++].Trim());
            Count = int.Parse(strArray[i++].Trim());
            Radius = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);
            CardCost = int.Parse(strArray[i++].Trim());
            Description = GameDic.db(strArray[i++].Trim());

            string strAIType = strArray[i++].Trim();
            if (Enum.IsDefined(typeof(MissionManager.AIType), strAIType) == true)
                AIType = (MissionManager.AIType)Enum.Parse(typeof(MissionManager.AIType), strAIType);

            AttackName = GameDic.db(strArray[i++].Trim());

            // Trailing extra columns are tolerated and only logged; a shortfall never reaches this
            // check because it has already thrown.
            if (strArray.Length > i) Debug.Log("Unit Data: Newer Version on Server");
        }
    }

    public class ChestData
    {
        public int UID;

        public int SprNo;

        public string Name;

        public int Money;

        public int Gold;

        public int Common;

        public int Rare;

        public int Epic;

        public int CardsCnt;

        public int Time;

        public int BuyGold;

        public ChestData(string strData)
        {
            // Eleven columns, read from index 0.
            int i = 0;
            string[] strArray = strData.Split(',');
            UID = int.Parse(strArray[i++].Trim());
            SprNo = int.Parse(strArray[i++].Trim());
            Name = GameDic.db(strArray[i++].Trim());
            Money = int.Parse(strArray[i++].Trim());
            Gold = int.Parse(strArray[i++].Trim());
            Common = int.Parse(strArray[i++].Trim());
            Rare = int.Parse(strArray[i++].Trim());
            Epic = int.Parse(strArray[i++].Trim());
            CardsCnt = int.Parse(strArray[i++].Trim());
            Time = int.Parse(strArray[i++].Trim());
            BuyGold = int.Parse(strArray[i++].Trim());

            if (strArray.Length > i) Debug.Log("Chest Data: Newer Version on Server");
        }
    }

    public class ArenaData
    {
        public string Name;

        public int MinTrophy;

        public int SprNo;

        public ArenaData(string strData)
        {
            // Skips column 0 and reads SprNo before Name, so four columns are needed.
            int i = 1;
            string[] strArray = strData.Split(',');
            SprNo = int.Parse(strArray[i++].Trim());
            Name = GameDic.db(strArray[i++].Trim());
            MinTrophy = int.Parse(strArray[i++].Trim());

            if (strArray.Length > i) Debug.Log("Arenas: Newer Version on Server");
        }
    }

    public class AIDiffData
    {
        public int Trophy;

        public int CommonMinLevel;

        public int CommonMaxLevel;

        public int RareMinLevel;

        public int RareMaxLevel;

        public int EpicMinLevel;

        public int EpicMaxLevel;

        public AIDiffData(string strData)
        {
            int i = 0;
            string[] strArray = strData.Split(',');
            Trophy = int.Parse(strArray[i++].Trim());
            CommonMinLevel = int.Parse(strArray[i++].Trim());
            CommonMaxLevel = int.Parse(strArray[i++].Trim());
            RareMinLevel = int.Parse(strArray[i++].Trim());
            RareMaxLevel = int.Parse(strArray[i++].Trim());
            EpicMinLevel = int.Parse(strArray[i++].Trim());
            EpicMaxLevel = int.Parse(strArray[i++].Trim());

            if (strArray.Length > i) Debug.Log("AI DIFF: Newer Version on Server");
        }
    }

    public class CardLevelData
    {
        public int Level;

        public int Part;

        public int Cost;

        public int XP;

        public CardLevelData(string strData)
        {
            int i = 0;
            string[] strArray = strData.Split(',');
            Level = int.Parse(strArray[i++].Trim());
            Part = int.Parse(strArray[i++].Trim());
            Cost = int.Parse(strArray[i++].Trim());
            XP = int.Parse(strArray[i++].Trim());

            if (strArray.Length > i) Debug.Log("Card Levels: Newer Version on Server");
        }
    }
    #endregion

    #region Functions
    /// <summary>
    /// Loads The database from web server.
    /// </summary>
    /// <param name="strDatabaseInfo"></param>
    /// <returns></returns>
    public static bool LoadInfo(string strDatabaseInfo)
    {
        // Constnats
        SectionData data;
        // Constants must load first, because the ReleaseVersion they set picks the video ad
        // section below.
        data = DBFindSection(strDatabaseInfo, "Constants");
        // Single-row sections use Rows[0] only, so each needs at least one data row or an
        // IndexOutOfRangeException is thrown.
        LoadConstants(data.Rows[0]);

        // Default User
        data = DBFindSection(strDatabaseInfo, "Default Client");
        DefaultUserRow = data.Rows[0];

        // Our Games
        data = DBFindSection(strDatabaseInfo, "Our Games");
        // Multi-row sections size their array to the row count, so a section without data rows
        // yields an empty array.
        OurGames = new OurGameData[data.Rows.Length];
        for (int i = 0; i < OurGames.Length; i++)
            OurGames[i] = new OurGameData(data.Rows[i]);

        // Video AD Systems
        if (GameManager.Me.Version <= ReleaseVersion)
            data = DBFindSection(strDatabaseInfo, "Video AD Systems");
        else data = DBFindSection(strDatabaseInfo, "Video AD Systems Before Release");
        // Only the section chosen above is read; both variants use the LoadVideoAD row format.
        LoadVideoAD(data.Rows[0]);

        // TOD
        data = DBFindSection(strDatabaseInfo, "Tip Of The Day");
        TipOfTheDays = new string[data.Rows.Length];
        for (int i = 0; i < TipOfTheDays.Length; i++)
            TipOfTheDays[i] = GameDic.db(data.Rows[i]);

        // Gold
        data = DBFindSection(strDatabaseInfo, "Gold");
        BuyGoldItems = new BuyGoldData[data.Rows.Length];
        for (int i = 0; i < BuyGoldItems.Length; i++)
            BuyGoldItems[i] = new BuyGoldData(data.Rows[i]);

        // Money
        data = DBFindSection(strDatabaseInfo, "Money");
        ExGold2MoneyItems = new BuyMoneyData[data.Rows.Length];
        for (int i = 0; i < ExGold2MoneyItems.Length; i++)
            ExGold2MoneyItems[i] = new BuyMoneyData(data.Rows[i]);

        // Chest
        data = DBFindSection(strDatabaseInfo, "Chests");
        Chests = new ChestData[data.Rows.Length];
        for (int i = 0; i < Chests.Length; i++)
            Chests[i] = new ChestData(data.Rows[i]);

        // Sale
        data = DBFindSection(strDatabaseInfo, "Sale");
        LoadSale(data.Rows[0]);

        // KILLS
        data = DBFindSection(strDatabaseInfo, "Kills");
        LoadKills(data.Rows[0]);

        // League
        data = DBFindSection(strDatabaseInfo, "Leagues");
        Leagues = new LeagueData[data.Rows.Length];
        for (int i = 0; i < Leagues.Length; i++)
            Leagues[i] = new LeagueData(data.Rows[i]);

        // Unit
        data = DBFindSection(strDatabaseInfo, "Units");
        AllUnits = new UnitData[data.Rows.Length];
        for (int i = 0; i < AllUnits.Length; i++)
            AllUnits[i] = new UnitData(data.Rows[i]);

        // Correction
        CommonUnits.Clear();
        // Clearing first keeps a repeated LoadInfo call from duplicating units in the rarity
        // lists.
        RareUnits.Clear();
        EpicUnits.Clear();

        foreach (UnitData ud in AllUnits)
        {
            // A rarity outside these three cases matches nothing, so such a unit appears only in
            // AllUnits.
            switch (ud.Rarity)
            {
                case CardMain.Rarity.Common: CommonUnits.Add(ud); break;
                case CardMain.Rarity.Rare: RareUnits.Add(ud); break;
                case CardMain.Rarity.Epic: EpicUnits.Add(ud); break;
            }
        }

        // Arenas
        data = DBFindSection(strDatabaseInfo, "Arenas");
        Arenas = new ArenaData[data.Rows.Length];
        for (int i = 0; i < Arenas.Length; i++)
            Arenas[i] = new ArenaData(data.Rows[i]);

        // AI Level
        data = DBFindSection(strDatabaseInfo, "AI Difficulty");
        AIDiffLevels = new AIDiffData[data.Rows.Length];
        for (int i = 0; i < AIDiffLevels.Length; i++)
            AIDiffLevels[i] = new AIDiffData(data.Rows[i]);

        // Card Levels
        data = DBFindSection(strDatabaseInfo, "Card Levels");
        CardLevels = new CardLevelData[data.Rows.Length];
        for (int i = 0; i < CardLevels.Length; i++)
            CardLevels[i] = new CardLevelData(data.Rows[i]);
        // Reached only when every section parsed; failures leave as exceptions, so callers never
        // see false, and tables assigned before a failing section keep their new contents.
        return true;
    }

    /// <summary>
    /// Loads the constants from database
    /// </summary>
    /// <param name="strData"></param>
    public static void LoadConstants(string strData)
    {
        // Reads 38 columns in a fixed order that differs in places from the field declarations,
        // for example VidGoldTime before VidMoneyTime; the server row must follow this order.
        int i = 0;
        string[] strArray = strData.Split(',');
        GameName = GameDic.db(strArray[i++].Trim());
        MinVersion = int.Parse(strArray[i++].Trim());
        RecomandedVersion = int.Parse(strArray[i++].Trim());
        ReleaseVersion = int.Parse(strArray[i++].Trim());
        BundleID = strArray[i++].Trim();
        TelegramChannelID = strArray[i++].Trim();
        GiftCode = strArray[i++].Trim();
        GiftGold = int.Parse(strArray[i++].Trim());
        TelegramSupportID = strArray[i++].Trim();
        MaxInviteCount = int.Parse(strArray[i++].Trim());
        InviteRedeemGold = int.Parse(strArray[i++].Trim());
        MoneyPerGold = int.Parse(strArray[i++].Trim());
        MoneyToXPMul = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);
        TimeToGoldMultiplyer = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);
        TimeToGoldBase = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);
        TimeToGoldPow = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);

        VidChestTime = int.Parse(strArray[i++].Trim());
        VidGoldTime = int.Parse(strArray[i++].Trim());
        VidGoldAmount = int.Parse(strArray[i++].Trim());
        VidMoneyTime = int.Parse(strArray[i++].Trim());
        VidMoneyAmount = int.Parse(strArray[i++].Trim());
        MultiplayerTime = int.Parse(strArray[i++].Trim());
        UnlockGoldPerLevel = int.Parse(strArray[i++].Trim());
        DailyChestTime = int.Parse(strArray[i++].Trim());
        BonusScore = int.Parse(strArray[i++].Trim());
        MaxScore = int.Parse(strArray[i++].Trim());
        InitScore = int.Parse(strArray[i++].Trim());
        RateGold = int.Parse(strArray[i++].Trim());
        UpgradePercent = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);
        SpecialEvent = strArray[i++].Trim();
        MultiKillMoney = int.Parse(strArray[i++].Trim());
        InstagramID = strArray[i++].Trim();
        ChangeEveryLvl = int.Parse(strArray[i++].Trim());
        MaxLevel = int.Parse(strArray[i++].Trim());
        InitGoldPerLevel = int.Parse(strArray[i++].Trim());
        ChangeGoldPerLvl = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);
        InitADMltplyrPerLevel = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);
        ChangeADMltplyrPerLevel = float.Parse(strArray[i++].Trim(), CultureInfo.InvariantCulture);
        // A short row has already thrown by this point, so only extra columns reach the log.
        if (strArray.Length != i) Debug.Log("Load Constant Data Problem");
    }

    public static void LoadVideoAD(string strData)
    {
        int i = 0;
        string[] strArray = strData.Split(',');

        // As we are rebuilding it for an arbitrary number of ad system lets do that
        int numOfAdSystems = int.Parse(strArray[i++].Trim());
        ADSystems = new ADSystem[numOfAdSystems];
        for (int j = 0; j < numOfAdSystems; j++)
        {
            string strAdSystem = strArray[i++].Trim();
            // Unknown names become ADSystem.None instead of throwing, so each slot keeps its
            // position in the sequence.
            ADSystems[j] = ADSystem.None;

            if (Enum.IsDefined(typeof(ADSystem), strAdSystem) == true)
                ADSystems[j] = (ADSystem)Enum.Parse(typeof(ADSystem), strAdSystem);
        }

        ExclusiveAd = bool.Parse(strArray[i++].Trim());
        SpinWheelInterval = int.Parse(strArray[i++].Trim());

        if (strArray.Length != i) Debug.Log("Video AD Problem");
    }

    public static void LoadSale(string strData)
    {
        int i = 0;
        string[] strArray = strData.Split(',');
        CommonMinCard = int.Parse(strArray[i++].Trim());
        CommonMoney = int.Parse(strArray[i++].Trim());
        RareMinCard = int.Parse(strArray[i++].Trim());
        RareMoney = int.Parse(strArray[i++].Trim());
        EpicMinCard = int.Parse(strArray[i++].Trim());
        EpicGold = int.Parse(strArray[i++].Trim());
        if (strArray.Length != i) Debug.Log("Load Sale Data Problem");
    }

    public static void LoadKills(string strData)
    {
        // Copies columns into Kills by position. A row with more than ten columns throws
        // IndexOutOfRangeException, and a shorter row leaves the later slots unchanged.
        string[] strArray = strData.Split(',');
        for (int i = 0; i < strArray.Length; i++)
            Kills[i] = strArray[i].Trim();
    }

    /// <summary>
    /// Gets a random first name from DefaultUserRow structure in Default Client section.
    /// </summary>
    /// <returns></returns>
    public static string RandomClientName()
    {
        // Needs DefaultUserRow from LoadInfo; UnityEngine.Random.Range with int arguments excludes
        // the upper bound, so suffixes run from 1000 to 9998.
        return string.Format("{0} {1}", GameDic.db(DefaultUserRow.Split(',')[0]), UnityEngine.Random.Range(1000, 9999));
    }

    /// <summary>
    /// Converts trophy to a League Index.
    /// </summary>
    /// <param name="trophy">Cup Number</param>
    /// <returns></returns>
    public static int TrophyToLeague(int trophy)
    {
        // Negative trophy counts map to league 0 before the scan.
        if (trophy < 0) return 0;

        // Expects MinTrophy to rise with the index and returns the index before the first league
        // not yet reached. With MinTrophy 0, 400, 800, a count of 500 stops at index 2 and returns
        // 1, and 900 falls through to the last index, 2. A non-negative count below
        // Leagues[0].MinTrophy returns -1.
        for (int i = 0; i < Leagues.Length; i++)
            if (trophy < Leagues[i].MinTrophy)
                return i - 1;

        return Leagues.Length - 1;
    }

    /// <summary>
    /// returns a percentage of progress to next League.
    /// </summary>
    public static float LeaguePercent(int trophy)
    {
        int League = TrophyToLeague(trophy);

        // The index is clamped to Length-2 so that League+1 is always a valid index. In the top
        // league the value is measured against the last band.
        League = League < Leagues.Length - 2 ? League : Leagues.Length - 2;
        // With MinTrophy 0, 400, 800, 500 trophies gives league 1 and (500 - 400) / (800 - 400) =
        // 0.25. 900 trophies gives league 2, clamped to 1, so 500 / 400 = 1.25, which exceeds 1.
        // At least two leagues are needed for these indexes.
        return (float)(trophy - Leagues[League].MinTrophy) /
            (Leagues[League + 1].MinTrophy - Leagues[League].MinTrophy);
    }

    /// <summary>
    /// Converts score to a User Level. Sqrt
    /// </summary>
    public static int XPToLevel(int score)
    {
        // Inverse of LevelToScore: solving 25 L (L - 1) = score gives L = 0.5 + sqrt(625 + 100
        // score) / 50, and the int cast floors it. Score 0 gives level 1, score 149 gives about
        // 2.99 and so level 2, and score 150 gives sqrt 15625 = 125, which is exactly level 3. Max
        // keeps the result at least 1.
        return Mathf.Max(1, (int)(
            0.5 +
            (0.02 * Math.Sqrt(625f + 100f * score))));
    }

    /// <summary>
    /// Converts level to score
    /// </summary>
    /// <param name="lvl">Level</param>
    /// <returns></returns>
    public static int LevelToScore(int lvl)
    {
        // Score at which level lvl starts: level 1 at 0, level 2 at 50, level 3 at 150, level 4 at
        // 300.
        return (int)(25.0f * lvl * (lvl - 1));
    }

    public static float LevelPercent(int score)
    {
        int Level = XPToLevel(score);

        // Fraction of the way through the current level: score 100 is level 2, which spans 50 to
        // 150, so the result is 50 / 100 = 0.5.
        return (float)(score - LevelToScore(Level)) /
            (LevelToScore(Level + 1) - LevelToScore(Level));
    }

    public static int LevelGoldPrize(int lvl)
    {
        // Five gold per started block of ten levels, capped at 20: levels 1 to 10 give 5, 11 to 20
        // give 10, 21 to 30 give 15, and 31 or more give 20; level 0 gives 0.
        return Mathf.Min(5 * Mathf.CeilToInt(lvl / 10f), 20);
    }

    /// <summary>
    /// Converts trophy to an arena index.
    /// </summary>
    /// <param name="trophy"></param>
    /// <returns></returns>
    public static int TrophyToArena(int trophy)
    {
        // Keeps the highest index whose MinTrophy the count reaches, without assuming any order,
        // and returns 0 if none is reached. With MinTrophy 0, 300, 900, a count of 450 gives 1.
        int Index = 0;
        for (int i = 0; i < Arenas.Length; i++)
            if (trophy >= Arenas[i].MinTrophy)
                Index = i;
        return Index;
    }

    public static int ScoreBand(int score)
    {
        int Level = XPToLevel(score);
        // Width of the current level in score points, which simplifies to 50 times the level:
        // level 2 spans 100 points and level 3 spans 150.
        return LevelToScore(Level + 1) - LevelToScore(Level);
    }

    public static int TimeToGold(int time)
    {
        // Rounds the product up and clamps negatives to 0. Multiplier 1, base 0.5 and power 0.5
        // turn a time of 100 into 0.5 × 10 = 5 gold.
        return Mathf.Max(0, Mathf.CeilToInt(TimeToGoldMultiplyer * TimeToGoldBase *
            Mathf.Pow(time, TimeToGoldPow)));
    }

    public static int LevelToParts(int level)
    {
        // Indexes CardLevels by array position, not by each entry's Level field, so row order
        // decides the mapping; an out-of-range level throws.
        return CardLevels[level].Part;
    }

    /// <summary>
    /// Level to the price of upgrading, scaled by rarity
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public static int LevelToUpgradeCost(int level, CardMain.Rarity rarity)
    {
        // Scales the row's Cost by the underlying integer value of the rarity enum, so renumbering
        // that enum changes every upgrade price.
        return CardLevels[level].Cost * (int)rarity;
    }

    /// <summary>
    /// Level to the XP gained after upgrade.
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public static int LevelToUpgradeXP(int level)
    {
        return CardLevels[level].XP;
    }

    /// <summary>
    /// Gold raito in toman
    /// </summary>
    /// <param name="money"></param>
    /// <returns></returns>
    public static int MoneyToGold(int money)
    {
        // Integer division truncates and one is added, even on exact multiples. With MoneyPerGold
        // 100, money 250 and 200 both give 3, and 0 gives 1.
        return (money / MoneyPerGold) + 1;
    }


    /// <summary>
    /// Money raito in toman
    /// </summary>
    /// <param name="gold"></param>
    /// <returns></returns>
    public static int GoldToMoney(int gold)
    {
        return gold * MoneyPerGold;
    }

    public static int MoneyToXP(int money)
    {
        // The cast truncates toward zero: with MoneyToXPMul 0.5, money 5 gives 2 XP.
        return (int)(money * MoneyToXPMul);
    }

    public static float LevelADPrizeMltplyr(int lvl)
    {
        // Counts completed steps of ChangeEveryLvl levels, with the level capped at MaxLevel. With
        // ChangeEveryLvl 5, MaxLevel 50, InitADMltplyrPerLevel 1 and ChangeADMltplyrPerLevel 0.5,
        // level 12 gives 2 steps and a result of 2. Level 60 is capped to 50, giving 10 steps and
        // 6.
        int MltplyrLvl = Mathf.FloorToInt((float)Mathf.Min(lvl, MaxLevel) / ChangeEveryLvl);
        // The method returns float, but the int cast drops any fraction, so 1 × (1 + 0.5 × 1) =
        // 1.5 comes back as 1.
        return (int)(InitADMltplyrPerLevel * (1.0f + ChangeADMltplyrPerLevel * MltplyrLvl));
    }

    public static UnitData FindRandomCard(CardMain.Rarity rarity)
    {
        // Builds a new pool on each call from the rarity's list. It keeps only units whose
        // UnlockArena is at or below the arena reached by GameManager.Client.trophy.
        List<UnitData> Pool = new List<UnitData>();
        int Arena = CommonDB.TrophyToArena(GameManager.Client.trophy);
        switch (rarity)
        {
            case CardMain.Rarity.Common:
                foreach (UnitData ud in CommonUnits)
                    if (ud.UnlockArena <= Arena) Pool.Add(ud);
                break;
            case CardMain.Rarity.Rare:
                foreach (UnitData ud in RareUnits)
                    if (ud.UnlockArena <= Arena) Pool.Add(ud);
                break;
            case CardMain.Rarity.Epic:
                foreach (UnitData ud in EpicUnits)
                    if (ud.UnlockArena <= Arena) Pool.Add(ud);
                break;
        }

        // Random.Range with int bounds excludes Count, so every pool entry can be picked. An empty
        // pool, including one for a rarity outside the three cases, makes index 0 invalid and
        // throws.
        return Pool[UnityEngine.Random.Range(0, Pool.Count)];
    }

    /// <summary>
    /// Read a section from database.
    /// </summary>
    /// <param name="strDatabase"></param>
    /// <param name="sectionName"></param>
    public static SectionData DBFindSection(string strDatabase, string sectionName)
    {
        // Database lines
        var strDatabaseRows = strDatabase.Split('\n');

        // Found flag
        bool Found = false;

        // Section Data
        string strSectionData = string.Empty;

        // Reading line
        foreach (string strRow in strDatabaseRows)
        {
            // Empty row
            if (strRow.Length == 0) continue;

            // Section ended (Another Section Title)
            if (Found && strRow[0] == '#')
                break;

            // Read Row
            if (Found) strSectionData += strRow + '\n';

            // Found section title
            if (Found == false && strRow.Contains("#" + sectionName))
                Found = true;
        }

        // Section founded
        if (Found)
        {
            Found = false;
            // The scan above skips empty lines and starts at the first line containing '#' plus
            // the section name. It stops at the next line that begins with '#', and the title line
            // itself is not kept.
            SectionData result = new SectionData();

            // whole section
            result.Data = strSectionData.Trim();

            // section rows
            string[] strRows = result.Data.Split('\n');

            // Get rows
            result.Rows = new string[strRows.Length - 1];
            // Starting at 1 drops the first line after the title as a column header, so data rows
            // begin on the second line. Trimming each row also strips a trailing carriage return.
            for (int i = 1; i < strRows.Length; i++)
                result.Rows[i - 1] = strRows[i].Trim();

            return result;
        }

        // Not Founded!
        throw new System.Exception("Section: " + sectionName + " Not Founded!");
    }

    /// <summary>
    /// Result of DBFindSection: Data holds the section's trimmed text including its header line,
    /// and Rows holds only the trimmed lines after that header.
    /// </summary>
    public class SectionData
    {
        public string[] Rows = null;

        public string Data = string.Empty;
    }
    #endregion
}
