/*
 * Holds one player's profile as typed fields and mirrors it in a string-keyed dictionary, which is
 * saved as encrypted JSON in PlayerPrefs. UpdateMongoClient copies the fields into the dictionary
 * and UpdateLocalClient copies them back, taking fallbacks for missing or unparsable entries,
 * several of them from a default client built once from CommonDB's default row. Units, chests and
 * deck cards are fixed-size asset arrays; each asset serializes to a short comma-separated string,
 * and each array is joined with semicolons into one value. Static members keep the player's id,
 * username and number in PlayerPrefs and convert numbers to and from seven-character invitation
 * codes.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;

//*****************************************************************************
//*****************************************************************************
public class GameClient {
    //*****************************************************************************
    //*****************************************************************************
    public class ClientUnit : GameClientAsset {
        public SafeInt Parts = 0;
        public SafeInt Level = 0;

        public ClientUnit() { }
        /// <summary>
        /// A unit is owned when Parts or Level is non-zero. Unowned units serialize to an empty
        /// string, and owned ones to a string such as "P3,L2".
        /// </summary>
        public override bool IsOwned()  {    if( Parts != 0 || Level != 0)  return true; return false;     }
	    public override string Serialize()  {
                                             if (!IsOwned())  return string.Empty;
                                             return string.Format("P{0},L{1}", Parts, Level);
	                                        }
        /// <summary>
        /// Each property is found by its letter prefix, and a missing one takes the default unit's
        /// value, so an empty entry copies the default's Parts and Level. defaultAsset must be a
        /// ClientUnit.
        /// </summary>
        public override void DeSerialize(string strSerial, GameClientAsset defaultAsset) {
            string[] dataPairs = strSerial.Split(',');
            if (dataPairs.Length == 0) return;
            ClientUnit defaultUnit = defaultAsset as ClientUnit;
            Parts = IntFindProperty("P", defaultUnit.Parts, dataPairs);
            Level = IntFindProperty("L", defaultUnit.Level, dataPairs);
        }

    }//CLASS

    //*****************************************************************************
    //*****************************************************************************
    public class ClientChest : GameClientAsset, System.IComparable<ClientChest> {
        public SafeInt ChestID = -1;
        public SafeInt FinishTime = 0;

        public ClientChest() { }
        public override bool IsOwned() { if (ChestID != -1 || FinishTime != 0) return true; return false; }
        public override string Serialize() {
            if (!IsOwned())  return string.Empty;
                return string.Format("I{0},T{1}", ChestID, FinishTime);
        }
        public override void DeSerialize(string strSerial, GameClientAsset defaultAsset) {
            string[] dataPairs = strSerial.Split(',');
            if (dataPairs.Length == 0) return;
            ClientChest defaultChest = defaultAsset as ClientChest;
            ChestID = IntFindProperty("I", defaultChest.ChestID, dataPairs);
            FinishTime = IntFindProperty("T", defaultChest.FinishTime, dataPairs);
        }

        /// <summary>
        /// Sorts chests by ascending finish time; a negative result means this chest finishes
        /// first. As an explicit interface member it is reached only through
        /// IComparable&lt;ClientChest&gt;, for example by a sort's default comparer.
        /// </summary>
        int System.IComparable<ClientChest>.CompareTo(ClientChest other)
        {
            int finishTime = FinishTime;
            int otherFinishTime = other.FinishTime;
            // An empty slot, on either side, counts as finishing 100000 after the current time, so
            // it sorts behind chests that finish before then.
            if (ChestID == -1) finishTime = GameManager.CurrentTimeRough + 100000;
            if (other.ChestID == -1) otherFinishTime = GameManager.CurrentTimeRough + 100000;
            return finishTime - otherFinishTime;
        }
    }//CLASS


    //*****************************************************************************
    //*****************************************************************************
    public class ClientDeckCard : GameClientAsset {
        /// <summary>
        /// -1 marks an empty deck slot; an owned slot serializes as "I" plus the card id, such as
        /// "I5".
        /// </summary>
        public SafeInt CardID = -1;
        public ClientDeckCard() { }
        public override bool IsOwned() { if (CardID != -1) return true; return false; }
        public override string Serialize() {
            if (!IsOwned()) return string.Empty;
            return string.Format("I{0}", CardID);
        }
        public override void DeSerialize(string strSerial, GameClientAsset defaultAsset) {
            string[] dataPairs = strSerial.Split(',');
            if (dataPairs.Length == 0) return;
            ClientDeckCard defaultCard = defaultAsset as ClientDeckCard;
            CardID = IntFindProperty("I", defaultCard.CardID, dataPairs);
        }
    }//CLASS




    /// <summary>
    /// "-" means not yet read; the MainId getter keeps reloading from PlayerPrefs while the value
    /// stays "-".
    /// </summary>
    static string _mainId = "-";
	public  string name;
	public  int avatar_no;
    public string guildId;
    
	public  SafeInt xp;
	public  SafeInt trophy;
	public  SafeInt money;
	public  SafeInt gold;
	public  SafeInt inv_cnt;
	public  bool inv_redeem;
	public  string gift_code;
    public 	SafeInt rate_us;

	public SafeInt win_no;
	public SafeInt dailysale_end_time;  // Base UTC Time
    public 	SafeInt chest_end_time;     // Base UTC Time
    public 	SafeInt vicchest_end_time;  // Base UTC Time
    public 	SafeInt vicchest_winno;
	public SafeInt nxt_vid_chest_time;  // Base UTC Time
	public SafeInt nxt_vid_money_time;  // Base UTC Time
	public SafeInt nxt_vid_gold_time;   // Base UTC Time
	public SafeFloat ai_diff;
    
	public ClientUnit[] units_data;
	public ClientChest[] chestlist_data;
	public ClientDeckCard[] deck_data;
	
	/// <summary>
	/// Built once by CreateDefaultClient. It supplies the fallback for trophy, money, gold, ai_diff
	/// and the three asset lists.
	/// </summary>
	public static GameClient DefaultClient = null;
    /// <summary>
    /// Key-value form of the profile that is serialized to JSON. SafeInt and SafeFloat fields go in
    /// as their Val, and the asset arrays go in as semicolon-joined strings.
    /// </summary>
    public Dictionary<string, object> MongoClient;
	
	//*****************************************************************************
    // Constructor
    //*****************************************************************************
	public GameClient(bool isDefaultClient = false) {
        name = string.Empty;
		guildId = "none";
		xp = new SafeInt();
		trophy = new SafeInt();
		// These starting values are overwritten on both paths: by the default row for the default
		// client, and by UpdateLocalClient otherwise.
		money = new SafeInt(99999999);
		gold = new SafeInt(99999999);
		inv_cnt = new SafeInt();
		gift_code = string.Empty;
        rate_us = new SafeInt();
		win_no = new SafeInt();
        dailysale_end_time = new SafeInt();
        chest_end_time = new SafeInt();
        vicchest_end_time = new SafeInt();
        vicchest_winno = new SafeInt();
        nxt_vid_chest_time = new SafeInt();
		nxt_vid_money_time = new SafeInt();
        nxt_vid_gold_time = new SafeInt();
		ai_diff = new SafeFloat();
		units_data = new ClientUnit[60];
		chestlist_data = new ClientChest[5];
		deck_data = new ClientDeckCard[8];
        MongoClient = new Dictionary<string, object>();		
        // Fills every asset slot before anything deserializes into it.
        OnStart();

		// CreateDefaultClient builds the default with new GameClient(true). Without this flag,
		// that constructor would call CreateDefaultClient again before DefaultClient is assigned
		// and recurse. Other clients create the default first because UpdateLocalClient reads its
		// fields. With an empty dictionary every field gets its fallback, and UpdateMongoClient
		// then writes all of them back.
		if (!isDefaultClient) {
		    if (DefaultClient == null) CreateDefaultClient();
		    UpdateLocalClient();
            UpdateMongoClient();
		}
	}
	

    //*****************************************************************************
    //*****************************************************************************
    void OnStart() {
        for (int k = 0; k < units_data.Length; k++) {
            units_data[k] = new ClientUnit();
        }

        for (int k = 0; k < chestlist_data.Length; k++) {
            chestlist_data[k] = new ClientChest();
        }

        for (int k = 0; k < deck_data.Length; k++) {
            deck_data[k] = new ClientDeckCard();
        }
    }
    //*****************************************************************************
    // UpdateMongoClient
    //*****************************************************************************
    public void UpdateMongoClient() {
		// Writes every field under its own name, so after this call the dictionary holds exactly
		// the keys that LoadFromPrefs accepts from saved data.
		SetMongoClient("name"   , name);
		SetMongoClient("avatar_no", avatar_no);
        SetMongoClient("guildId", guildId);

        SetMongoClient("xp"     , xp);
		SetMongoClient("trophy" , trophy);
		SetMongoClient("money"  , money);
		SetMongoClient("gold"   , gold);
		SetMongoClient("inv_cnt", inv_cnt);
		SetMongoClient("inv_redeem" , inv_redeem);
        SetMongoClient("gift_code", gift_code);
        SetMongoClient("rate_us"    , rate_us);

		SetMongoClient("win_no", win_no);
        SetMongoClient("dailysale_end_time", dailysale_end_time);
        SetMongoClient("chest_end_time", chest_end_time);
        SetMongoClient("vicchest_end_time", vicchest_end_time);
        SetMongoClient("vicchest_winno", vicchest_winno);
        SetMongoClient("nxt_vid_chest_time", nxt_vid_chest_time);
        SetMongoClient("nxt_vid_money_time", nxt_vid_money_time);
        SetMongoClient("nxt_vid_gold_time", nxt_vid_gold_time);
		SetMongoClient("ai_diff", ai_diff);
	
		SetMongoClient("units_data", SerializeData(units_data));
        SetMongoClient("chestlist_data", SerializeData(chestlist_data));
        SetMongoClient("deck_data", SerializeData(deck_data));
    }



	//*****************************************************************************
	// LocalData to GameData
	//*****************************************************************************
    public void UpdateLocalClient() {
		// A missing or unparsable column falls back. A new player gets a random name and an avatar
		// number from 0 to 14, because Random.Range excludes its int upper bound.
		name    = StringColumn("name"   , CommonDB.RandomClientName());
		avatar_no = IntColumn("avatar_no", UnityEngine.Random.Range(0, 15));
        guildId = StringColumn("guildId", "none");

        xp = IntColumn("xp"     , 0);
		trophy = IntColumn("trophy" , DefaultClient.trophy);
		money  = IntColumn("money"  , DefaultClient.money);
		gold   = IntColumn("gold"   , DefaultClient.gold);
		inv_cnt = IntColumn("inv_cnt", 0);
		inv_redeem = BoolColumn("inv_redeem", false);
        gift_code = StringColumn("gift_code", string.Empty);
        rate_us    = IntColumn("rate_us", 0);
		
		win_no = IntColumn("win_no", 0);
        dailysale_end_time = IntColumn("dailysale_end_time", 0);
        chest_end_time =  IntColumn("chest_end_time", 0);
        vicchest_end_time = IntColumn("vicchest_end_time", 0);
        vicchest_winno = IntColumn("vicchest_winno",0 );
        nxt_vid_chest_time = IntColumn("nxt_vid_chest_time", GameManager.CurrentTimeRough - CommonDB.VidChestTime);
        nxt_vid_money_time = IntColumn("nxt_vid_money_time", GameManager.CurrentTimeRough - CommonDB.VidMoneyTime);
        nxt_vid_gold_time = IntColumn("nxt_vid_gold_time", GameManager.CurrentTimeRough - CommonDB.VidGoldTime);
		ai_diff = FloatColumn("ai_diff", DefaultClient.ai_diff);

        DeserializeData(units_data, "units_data", DefaultClient.units_data);
        DeserializeData(chestlist_data, "chestlist_data", DefaultClient.chestlist_data);
        DeserializeData(deck_data, "deck_data", DefaultClient.deck_data);

	}
	

    //*****************************************************************************
    // CreateDefaultClient
    //*****************************************************************************
    static void CreateDefaultClient() {
		int k = 0;
        // Row columns in order: name, trophy, money, gold, ai_diff; any further columns are not
        // read.
        string[] Row = CommonDB.DefaultUserRow.Split(',');
        
        DefaultClient = new GameClient(true);
        DefaultClient.name = Row[k++].Trim();
        DefaultClient.trophy = int.Parse(Row[k++].Trim());
        DefaultClient.money = int.Parse(Row[k++].Trim());
        DefaultClient.gold = int.Parse(Row[k++].Trim());
        // Invariant culture makes a value such as "0.5" parse the same on any device locale.
        DefaultClient.ai_diff = float.Parse(Row[k++].Trim(), System.Globalization.CultureInfo.InvariantCulture);

        // Initial Player's Cards
        int unitID = 0;
        // Every unit with UnlockArena 0 starts at level 1 in the units slot matching its index in
        // AllUnits, and the first eight of them fill the deck. For example, if units 0, 2 and 3
        // qualify, deck slots 0 to 2 get card ids 0, 2 and 3 and the other five stay -1. AllUnits
        // must have no more than 60 entries.
        int deckSlot = 0;
        foreach (var unit in CommonDB.AllUnits) {
            if (unit.UnlockArena == 0) {
                if (deckSlot < 8)  DefaultClient.deck_data[deckSlot].CardID = unitID;
                DefaultClient.units_data[unitID].Level = 1;
                deckSlot++;
            }
            unitID++;
        }
    }
    //*****************************************************************************
    //*****************************************************************************
   
    public static string MainId
    {
        get
        {
            if (_mainId == "-") {
                _mainId = PlayerPrefs.HasKey("ClientId") ?  Cipher.Decrypt(PlayerPrefs.GetString("ClientId")) : "-";
            }
            return _mainId;
        }
        set {
            _mainId = value;
            PlayerPrefs.SetString("ClientId", Cipher.Encrypt(_mainId));
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Returns "-" here and -1 for MainNo when nothing is stored; both setters save PlayerPrefs at
    /// once.
    /// </summary>
    public static string MainUsername
    {
        get { return PlayerPrefs.HasKey("ClientUN") ? PlayerPrefs.GetString("ClientUN"): "-"; }
        set { PlayerPrefs.SetString("ClientUN", value); PlayerPrefs.Save(); }
    }
    public static int MainNo
    {
        get { return PlayerPrefs.HasKey("ClientNo") ? PlayerPrefs.GetInt("ClientNo") : -1; }
        set { PlayerPrefs.SetInt("ClientNo", value); PlayerPrefs.Save(); }
    }
  
    //*****************************************************************************
    //*****************************************************************************
    private void SetMongoClient(string key, object value) {
        // Matches exact types only, so any other object, a subclass included, is stored as it is.
        // value must not be null, since GetType is called on it.
        if (value.GetType() == typeof(SafeInt)) {
            MongoClient[key] = (value as SafeInt).Val;
        } else if (value.GetType() == typeof(SafeFloat)) {
            MongoClient[key] = (value as SafeFloat).Val;
        } else {
            MongoClient[key] = value;
        }
    }    
    //*****************************************************************************
    // LoadFromPrefs
    //*****************************************************************************
    public void LoadFromPrefs() {       
        if (PlayerPrefs.HasKey("ClientData")) {
            // Copies only the keys that UpdateMongoClient already put in the dictionary. Unknown
            // saved keys are dropped, and keys missing from the save keep their current values.
            Dictionary<string, object> savedData = JsonConvert.DeserializeObject<Dictionary<string, object>>( Cipher.Decrypt(PlayerPrefs.GetString("ClientData")));
            foreach (var key in savedData.Keys) {
                if( MongoClient.ContainsKey(key))
                    MongoClient[key] = savedData[key];
            }
        } else {
            // With no save yet, the current profile is written first.
            SaveToPrefs();
        }

        // Turns the merged dictionary back into fields; this is where missing or bad values fall
        // back.
        UpdateLocalClient();
    }
    //*****************************************************************************
    // SaveToPrefs
    //*****************************************************************************
    public void SaveToPrefs() {
        // Refreshes the dictionary from the fields first, so the stored JSON holds the current
        // values.
        UpdateMongoClient();
        PlayerPrefs.SetString("ClientData", Cipher.Encrypt(JsonConvert.SerializeObject(MongoClient)));
    }
   

    public static string[] dontSaveImplicitly = {string.Empty};


    //*****************************************************************************
    // SerializeData
    //*****************************************************************************
    public static string SerializeData(GameClientAsset[] assets) {
        string ret = string.Empty;
        // Every asset, owned or not, is followed by ";", so Split gives one entry per slot plus a
        // trailing empty piece. For example, a deck holding cards 0 and 2 gives "I0;I2;;;;;;;".
        foreach(GameClientAsset s in assets)    ret += s.Serialize() + ";";
        return ret;
    }

    void DeserializeData(GameClientAsset[] assets, string column, GameClientAsset[] defaultAssets) {
        // A missing column falls back to the defaults' serialized form. Slots beyond the string
        // get an empty entry and so take the default asset. defaultAssets must be at least as long
        // as assets.
        string[] serials = StringColumn(column, SerializeData( defaultAssets)).Split(';');
        for (int k = 0; k < assets.Length; k++) {
            string strSerial = (k < serials.Length) ? serials[k]: string.Empty;
            assets[k].DeSerialize(strSerial, defaultAssets[k]);
        }
    }

    string StringColumn(string column, string defaultValue)
    {
        // Stored values are converted with ToString, so numbers and booleans come back as text.
        return (MongoClient.ContainsKey(column)) ? MongoClient[column].ToString() : defaultValue;
    }

    Vector3Int Vector3Column(string column, Vector3Int defaultValue)
    {
        if (MongoClient.ContainsKey(column))
        {
            // Expects the "(x, y, z)" text form; int.Parse accepts the spaces left after
            // splitting.
            string value = MongoClient[column].ToString().Replace("(", string.Empty).Replace(")", string.Empty);
            string[] all = value.Split(',');
            return new Vector3Int(int.Parse(all[0]), int.Parse(all[1]), int.Parse(all[2]));
        }
        return defaultValue;
    }

    bool BoolColumn(string column, bool defaultValue)
    {
        bool newValue = defaultValue;
        // A value that is present but can't be parsed also yields the default, not false.
        bool found = (MongoClient.ContainsKey(column)) && bool.TryParse(MongoClient[column].ToString(), out newValue);
        return (!found) ? defaultValue : newValue;
    }

    int IntColumn(string column, int defaultValue)
    {
        int newValue = defaultValue;
        // Values are parsed from their ToString text; text that is not an integer yields the
        // default.
        bool found = (MongoClient.ContainsKey(column)) && int.TryParse(MongoClient[column].ToString(), out newValue);
        return (!found) ? defaultValue : newValue;
    }
	float FloatColumn(string column, float defaultValue)
    {
        float newValue = defaultValue;
        bool found = (MongoClient.ContainsKey(column)) && float.TryParse(MongoClient[column].ToString(), out newValue);
        return (!found) ? defaultValue : newValue;
    }

    
	

  

    //*****************************************************************************
    // Invitation Code
    //*****************************************************************************
    public static string ClientNoToInvID(int id) {
        // Negative numbers map to "-", such as the -1 that MainNo returns when nothing is stored.
        if( id < 0) return "-";

        int[] coeffs = new int[6];
        int numBase = 36;

        int remainder = id;
        int pow;

        // Splits id into six base-36 digits, most significant first. Any non-negative int fits,
        // since int.MaxValue divided by 36^5 is 35.
        for (int k = 0; k < coeffs.Length; k++) {
            pow = PowerInt(numBase, coeffs.Length - k - 1);
            coeffs[k] = remainder / pow;
            remainder = remainder % pow;
        }

        int[] coeffsWithCheck = new int[coeffs.Length + 1];
        // Each output digit mixes some input digits with a constant, mod 36, and the seventh is a
        // weighted check digit of the first six. For example, id 0 gives digits 2, 5, 20, 16, 8
        // and 15 with check digit 9, so the code is "25kg8f9".
        coeffsWithCheck[0] = (coeffs[5] +  2)                              %numBase;
        coeffsWithCheck[1] = (coeffs[4] +  5)                              %numBase;
        coeffsWithCheck[2] = (coeffs[4] *  7 + coeffs[3]       +20)        %numBase;
        coeffsWithCheck[3] = (coeffs[3] *  2 + coeffs[1] + coeffs[4] *7+16)%numBase;
        coeffsWithCheck[4] = (coeffs[4]      + coeffs[3] + coeffs[2] + 8)  %numBase;
        coeffsWithCheck[5] = (coeffs[0] + coeffs[3] + coeffs[4] *2   + 51)                                 %numBase;
        coeffsWithCheck[6] = (coeffsWithCheck[5] + coeffsWithCheck[0] + 4 * coeffsWithCheck[1] + coeffsWithCheck[2] + 3 * coeffsWithCheck[3] + 6 * coeffsWithCheck[4] )%  numBase;
           
        string result = string.Empty;
        for (int k = 0; k < coeffsWithCheck.Length; k++)
            result += CodeToChar(coeffsWithCheck[k]);

        return result;
    }

    public static int InvID2ClientNo(string invCode) {

        // Lowercasing lets codes be typed in either case; a wrong length or a failed check digit
        // returns -1.
        invCode = invCode.ToLower();
        int[] coeffs = new int[6];
        int numBase = 36;
        int pow;
        int[] coeffsWithCheck = new int[coeffs.Length+1];
        if (invCode.Length != coeffs.Length + 1) return -1;
        for (int k = 0; k < invCode.Length; k++)
            coeffsWithCheck[k] = CharToCode(invCode[k]);

        if (coeffsWithCheck[6] != (coeffsWithCheck[5] + coeffsWithCheck[0] + 4 * coeffsWithCheck[1] + coeffsWithCheck[2] + 3 * coeffsWithCheck[3] + 6 * coeffsWithCheck[4])% numBase)
            return -1;
      
        // Undoes the mixing in dependency order: digits 5 and 4 come first because the others
        // subtract them. C# % keeps the dividend's sign, so the loop below adds 36 and takes %
        // again to bring each digit into 0 to 35; for example, -13 becomes 23.
        coeffs[5] = (coeffsWithCheck[0] -2)                           %numBase;
        coeffs[4] = (coeffsWithCheck[1] -5)                           %numBase;
        coeffs[3] = (coeffsWithCheck[2]  - coeffs[4] *  7-20)         %numBase;
        coeffs[1] = (coeffsWithCheck[3]  - coeffs[3] *  2- coeffs[4] *7-16)         %numBase;
        coeffs[2] = (coeffsWithCheck[4]  - coeffs[4]-  coeffs[3] -8)  %numBase;
        coeffs[0] = (coeffsWithCheck[5] - coeffs[3] - coeffs[4] * 2 -51)     %numBase;
        for (int k = 0; k < coeffs.Length; k++)
            coeffs[k] = (coeffs[k] + numBase) % numBase;

        // Rebuilds the number from the six digits, the reverse of the split in ClientNoToInvID;
        // "25kg8f9" gives 0.
        int result = 0;
        for (int k = 0; k < coeffs.Length; k++) {
            pow = PowerInt(numBase, coeffs.Length - k - 1);
            result += coeffs[k] * pow;
        }
        return result;
    }

    /// <summary>
    /// Multiplies repeatedly; a p of 0 or less returns 1.
    /// </summary>
    public static int PowerInt(int a, int p) {
        int ret = 1;
        for (int k = 0; k < p; k++)
            ret *= a;
        return ret;
    }


    /// <summary>
    /// 0 to 9 become '0' to '9', and 10 to 35 become 'a' to 'z'; for example, 20 gives 'k'.
    /// </summary>
    static string CodeToChar(int code) {
        byte c = 0;
        if (code < 10)
            c = (byte)(code + 48);
        else
            c = (byte)(code + 87);

        return Encoding.ASCII.GetString(new byte[] { c }, 0, 1);
    }

    /// <summary>
    /// Reverses CodeToChar and expects a digit or a lowercase letter.
    /// </summary>
    static int CharToCode(char ch) {
        int code = ch;
        if (code <= 57)
            code -= 48;
        else
            code -= 87;

        return code;
    }
    //*****************************************************************************
    //*****************************************************************************
}
