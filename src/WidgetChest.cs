/*
 * Shows a chest either from one of the player's slots (SlotNo 0 or more) or on offer for purchase
 * (negative SlotNo, with the chest table ID in widgetData[1]). SetData fills the name, rewards and
 * icon from the chest table. UpdateGUIInfo, rerun each second from Update, shows one of Start,
 * Open Now, Open or OK depending on the slot's FinishTime. btnOK_Clicked acts on whichever of
 * those is showing: starting sets the finish time locally, opening charges gold and plays the
 * opening effect, and buying plays the effect for the table chest.
 */
using UnityEngine;

public class WidgetChest : MenuWidget
{
	public UILabel lblHeader;
	public UILabel lblGold;
	public UILabel lblMoney;
	public UILabel lblCards;
    public UISprite iconChest;

    public GUIRotScale ChestRotScale;

    public GameObject obj2xReward;

    public GameObject objStart;
    public GameObject objOpenNow;
    public GameObject objOpen;
    public GameObject objOK;

    public UILabel lblChestTime;
    public UILabel lblHurryGold;

    public UIButton btnMain;

    int SlotNo;
    UIWidget CenterContainer;

    GameClient.ClientChest ClientChest;
    CommonDB.ChestData DbChest;

    int DesMoney;
    int DesGold;
    int[] CardIDs;
    int[] CardCnts;

    // Use this for initialization
    void Start ()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

	protected override void SetData (string serializedData)
	{
		base.SetData (serializedData);

        // A negative SlotNo means a shop chest with no client slot, so ClientChest is null and the
        // table entry comes from widgetData[1].
        SlotNo = int.Parse(widgetData[0]);
        if(SlotNo >= 0)
        {
            ClientChest = GameManager.Client.chestlist_data[SlotNo];
            if(ClientChest.ChestID >= 0)
            {
                DbChest = CommonDB.Chests[ClientChest.ChestID];
            }
        }
        else
        {
            ClientChest = null;
            DbChest = CommonDB.Chests[int.Parse(widgetData[1])];
        }

        lblHeader.text = DbChest.Name;
        lblGold.text = DbChest.Gold.ToString();
        lblMoney.text = DbChest.Money.ToString();
        // The card count shown is the sum of common, rare and epic cards.
        lblCards.text = string.Format("x{0}", DbChest.Common + DbChest.Rare + DbChest.Epic);
        iconChest.spriteName = string.Format("icon Chest Close ({0})", DbChest.SprNo);
    }

    public override void UpdateGUIInfo ()
    {
        base.UpdateGUIInfo ();
        objStart.SetActive(false);
        objOpen.SetActive(false);
        objOpenNow.SetActive(false);
        objOK.SetActive(false);
        ChestRotScale.enabled = true;

        bool is2x = false;
        // The mere presence of the "subs_item" key shows the 2x badge. btnOK_Clicked uses the same
        // key to cut the timer.
        if(PlayerPrefs.HasKey("subs_item"))
        {
            is2x = true;
        }
        obj2xReward.SetActive(is2x);

        if (ClientChest != null)
        {
            // FinishTime 0 means not started and -1 shows the opened icon. A future time is still
            // running and shows a hurry price for the remaining seconds; a past time is ready. The
            // last two tests cover every remaining value.
            if(ClientChest.FinishTime == 0)
            {
				objStart.SetActive(true);
                lblChestTime.text = GUIManager.TimeToString2(DbChest.Time, string.Empty);
            }
            else if (ClientChest.FinishTime == -1)
            {
                objOK.SetActive(true);
                iconChest.spriteName = iconChest.spriteName.Replace("Close", "Open");
                ChestRotScale.enabled = false;
            }
            else if(GameManager.CurrentTimeRough - ClientChest.FinishTime < 0)
            {
                objOpenNow.SetActive(true);
                int hurryGold = CommonDB.TimeToGold(ClientChest.FinishTime - GameManager.CurrentTimeRough);
                lblHurryGold.text = hurryGold.ToString();
                lblHurryGold.color = GUIManager.GoldColor(hurryGold);
            }
            else if(GameManager.CurrentTimeRough - ClientChest.FinishTime >= 0)
            {
                objOpen.SetActive(true);
            }
        }
        else
        {
            // A shop chest always shows its fixed table price.
            int hurryGold = DbChest.BuyGold;
            lblHurryGold.text = hurryGold.ToString();
            lblHurryGold.color = GUIManager.GoldColor(hurryGold);
            objOpenNow.SetActive(true);
        }
    }

    public void btnOK_Clicked()
    {
        if(ClientChest != null)
        {
            int OldChestID = ClientChest.ChestID;

            bool OtherChestRunning = false;
            // Another chest counts as running only if its FinishTime is still ahead, so 0 and -1
            // never block.
            foreach(GameClient.ClientChest other in GameManager.Client.chestlist_data)
            {
                if(other != ClientChest)
                {
                    if (GameManager.CurrentTimeRough < other.FinishTime)
                    {
                        OtherChestRunning = true;
                    }
                }
            }

            if (OldChestID != -1)
            {
                // The action follows which object UpdateGUIInfo last left active, not a fresh
                // check of FinishTime.
                if (objStart.activeInHierarchy)
                {
                    if (OtherChestRunning)
                    {
                        GUIManager.ShowToast(GameDic.tr(Dic.another_chest_running), 1f);
                        GUIManager.GoBacK();
                    }
                    else
                    {
                        // With the key present the timer is a quarter of the table time; a
                        // 3600-second chest finishes in 900.
                        float rate = 1;
                        if (PlayerPrefs.HasKey("subs_item"))
                        {
                            rate = 0.25f;
                        }

					    ClientChest.FinishTime = GameManager.CurrentTimeRough + (int)(DbChest.Time * rate);
					    GUIManager.Section<WidgetHome>().UpdateGUIInfo();
					    GUIManager.GoBacK();
                    }
                }
                // 2. Gold 오픈
                else if (objOpen.activeInHierarchy || objOpenNow.activeInHierarchy)
                {
                    // Priced from the remaining time, which is zero or negative for a ready chest.
                    // Gold is deducted locally before the effect starts.
                    int hurryGold = CommonDB.TimeToGold(ClientChest.FinishTime - GameManager.CurrentTimeRough);
                    if (GameManager.Client.gold >= hurryGold)
                    {
                        GameManager.Client.gold = GameManager.Client.gold - hurryGold;
		                GUIManager.Me.OpeningChestEffect.StartOpening(GameManager.Client.chestlist_data[SlotNo].ChestID, SlotNo, false);
		                GUIManager.GoBacK();
                    }
                    else
                    {
                        GUIManager.ShowStandardMessage(STANDARD_MSG.NotEnoughGold);
                    }
                }
                // Sent on every path for a slot chest with a valid ID, including the toast and
                // not-enough-gold paths.
                PacketManager.ClientUpdate();
            }
            else
            {
                GUIManager.GoBacK();
            }
        }
        else
        {
            // 3. 구매 상자
            GUIManager.GoBacK();
            // Passes the table UID with slot -1 and true for a bought chest; no gold is checked in
            // this method.
            GUIManager.Me.OpeningChestEffect.StartOpening(DbChest.UID, -1, true);
        }
    }

	// Update is called once per frame
	void Update ()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;

        // Redrawing each second keeps the countdown price and the switch from running to ready
        // current.
        if(UpdateOnSecond)
        {
            UpdateGUIInfo();
        }
	}
}
