/*
 * Drives the card collection screen: a scrolling row of store cards, one slot per unit in the
 * table, plus eight deck cards along the bottom. All of them are cloned once in Start from the
 * sample card and reused. SetData starts the deck fill and a store fill, then selects the All
 * filter. Each filter button records the old and new unit type and restarts InitCards through
 * btnSection_Clicked, which first stops any run still going. InitCards rebuilds the store order
 * only on a first fill or when switching between All and a single type, then springs the scroll
 * view to the matching card. Update slides four edge containers by ShowPercent and fades the main
 * one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WidgetCards : MenuWidget
{
    public SpringPanel sprScrollView;

    public UIScrollView ScrollView;
    public UIScrollBar ScrollBar;
    public SpringPanel ScrollSpring;
    public Vector3 InitPos;
    /// <summary>
    /// Store card i sits at InitPos - Vector3.left * ItemDistant * i, moving right by ItemDistant
    /// per index. With ItemDistant 200, card 3 is 600 to the right of InitPos. Deck cards use
    /// InitPosDeck and ItemDistantDeck the same way.
    /// </summary>
    public int ItemDistant;

    public Vector3 InitPosDeck;
    public int ItemDistantDeck;
    public float DeckCardScale;

    public Vector3 TopOffset;

    public CardInfo MyCardInfo;

    public UIButton btnAll;
    public UIButton btnSoldiers;
    public UIButton btnVehicles;
    public UIButton btnHelicopters;
    public UIButton btnBuildings;
    public UIButton btnBombs;

	/// <summary>
	/// InitCards compares these two to decide whether the store order must be rebuilt.
	/// </summary>
	MissionManager.UnitType MyUnitType = MissionManager.UnitType.All;
	MissionManager.UnitType MyUnitTypeOld = MissionManager.UnitType.All;

    internal CardMain[] StoreCards;
    internal CardMain[] DeckCards;

	UIWidget LeftContainer;
	UIWidget RightContainer;
	UIWidget MainContainer;
	UIWidget TopContainer;
	UIWidget BottomContainer;

	/// <summary>
	/// Inner-edge anchor offsets as laid out in the scene. Start captures them before Update begins
	/// rewriting the anchors from them.
	/// </summary>
	int InitValueLeft, InitValueRight, InitValueTop, InitValueBottom;
    
	/// <summary>
	/// While false, the next InitCards run counts as a first fill: it adds its start-up delays and
	/// always rebuilds the order.
	/// </summary>
	bool InitComplete = false;
	// The InitCards run under way; a new one stops it, so only one fills the store row.
	Coroutine InitCardsRun;
	
	// Use this for initialization
	void Start ()
    {
        LeftContainer = transform.Find("Left Container").GetComponent<UIWidget>();
		RightContainer = transform.Find("Right Container").GetComponent<UIWidget>();
		TopContainer = transform.Find("Top Container").GetComponent<UIWidget>();
		BottomContainer = transform.Find("Bottom Container").GetComponent<UIWidget>();
		MainContainer = transform.Find("Main Container").GetComponent<UIWidget>();

		InitValueLeft = LeftContainer.rightAnchor.absolute;
		InitValueRight = RightContainer.leftAnchor.absolute;
		InitValueTop = TopContainer.bottomAnchor.absolute;
		InitValueBottom = BottomContainer.topAnchor.absolute;

        CardMain SampleCard = GUIManager.Me.SampleCard;

        // One store slot per unit-table entry. Units with rarity NotUsed are skipped when filling,
        // so trailing slots stay hidden.
        StoreCards = new CardMain[CommonDB.AllUnits.Length];
        for (int i = 0; i < StoreCards.Length; i++)
        {
            CardMain storeCard = Instantiate(SampleCard.gameObject, ScrollView.transform).GetComponent<CardMain>();
            storeCard.transform.localScale = new Vector3(1f, 1f, 1f);
            storeCard.transform.localPosition = InitPos - Vector3.left * ItemDistant * i;
			storeCard.gameObject.SetActive(false);
            StoreCards[i] = storeCard;
        }
        // Eight deck slots, matching the eight deck_data entries read in InitDeckCards.
        DeckCards = new CardMain[8];
        for (int i = 0; i < DeckCards.Length; i++)
        {
            CardMain deckCard = Instantiate(SampleCard.gameObject, BottomContainer.transform).GetComponent<CardMain>();
            deckCard.transform.localScale = new Vector3(1f, 1f, 1f);
            deckCard.FinalScale = DeckCardScale;
            deckCard.transform.localPosition = InitPosDeck - Vector3.left * ItemDistantDeck * i;
			deckCard.gameObject.SetActive(false);
            DeckCards[i] = deckCard;
        }
		MyCardInfo.gameObject.SetActive (false);
    }

	IEnumerator InitCards()
	{
		// A rebuild is needed only when crossing between All and a single type, in either
		// direction. Soldier to Vehicle needs none, because the single-type order already holds
		// every unit and only the scroll target changes.
		bool refreshCards = false;
		if(MyUnitType == MissionManager.UnitType.All)
		{
			if(MyUnitTypeOld != MissionManager.UnitType.All)
			{
				refreshCards = true;
			}
		}
		else
		{
			if(MyUnitTypeOld == MissionManager.UnitType.All)
				refreshCards = true;
		}
        MyCardInfo.Hide();
		if(!InitComplete || refreshCards)
		{
			for(int i=0;i<StoreCards.Length;i++)
			{
				StoreCards[i].transform.gameObject.SetActive(false);
			}
			// Only the first fill waits 0.2 s after hiding the cards.
			if(!InitComplete)
				yield return new WaitForSeconds(0.2f);
			
			List<CommonDB.UnitData> SortedUnits = new List<CommonDB.UnitData>();
			// All lists owned units (Level > 0) sorted by No, then appends unowned units in table
			// order after the sort. A single type lists every unit sorted by No, and the filter
			// only scrolls to the first card of that type.
			if(MyUnitType == MissionManager.UnitType.All)
			{
				for(int i=0;i<CommonDB.AllUnits.Length;i++)
				{
					GameClient.ClientUnit unit = GameManager.Client.units_data[i];
					if(unit.Level > 0)
					{
						SortedUnits.Add(CommonDB.AllUnits[i]);
					}
				}
			}
			else
			{
				for(int i=0;i<CommonDB.AllUnits.Length;i++)
				{
					SortedUnits.Add(CommonDB.AllUnits[i]);
				}
			}
			SortedUnits.Sort((x, y)=>x.No.CompareTo(y.No));


			if(MyUnitType == MissionManager.UnitType.All)
			{
				for(int i=0;i<CommonDB.AllUnits.Length;i++)
				{
					GameClient.ClientUnit unit = GameManager.Client.units_data[i];
					if(unit.Level == 0)
					{
						SortedUnits.Add(CommonDB.AllUnits[i]);
					}
				}
			}

			// cursor skips NotUsed entries so the filled slots stay contiguous. If entry 1 of
			// three is NotUsed, slots 0 and 1 receive entries 0 and 2.
			int cursor = 0;
			for(int i=0;i<SortedUnits.Count;i++)
			{
				if(SortedUnits[i].Rarity != CardMain.Rarity.NotUsed)
				{
					StoreCards[cursor].Initialize(SortedUnits[i].UID, CardMain.Type.CardStore);
					cursor++;
					// On a first fill the early list positions (i up to 8, skipped entries
					// included) appear 0.05 s apart.
					if(!InitComplete && i <= 8)
					{
						yield return new WaitForSeconds(0.05f);
					}
				}
			}
		}
		WidgetCards wdgCards = GUIManager.Section<WidgetCards>();
		if(MyUnitType == MissionManager.UnitType.All)
		{
			// x target is minus the card's x, minus half the screen width, plus 60, capped at 30.
			// A card at x = -100 on a 1280-wide screen gives 100 - 640 + 60 = -480.
			wdgCards.ScrollSpring.target = new Vector3(Mathf.Min(30f, -StoreCards[0].transform.localPosition.x - Screen.width*0.5f + 60f), -StoreCards[0].transform.localPosition.y, 0f);
			wdgCards.ScrollSpring.enabled = true;
		}
		else
		{
			// Uses MyDbUnit set by each card's Initialize. If no card has the chosen type, the
			// scroll target is left unchanged.
			for(int i=0;i<StoreCards.Length;i++)
			{
				if(MyUnitType == StoreCards[i].MyDbUnit.UnitType)
				{
					wdgCards.ScrollSpring.target = new Vector3(Mathf.Min(30f, -StoreCards[i].transform.localPosition.x - Screen.width*0.5f + 60f), -StoreCards[i].transform.localPosition.y, 0f);
					wdgCards.ScrollSpring.enabled = true;
					break;
				}
			}
		}
		// Reached only when the run finishes. A run stopped earlier leaves this false, so the next
		// run repeats the delayed first fill.
		InitComplete = true;
		yield return null;
	}
    /// <summary>
    /// Hides all deck slots, waits 0.3 s, then fills slot i from deck_data[i] at 0.05 s intervals.
    /// </summary>
    IEnumerator InitDeckCards()
    {
        for (int i = 0; i < DeckCards.Length; i++)
        {
			DeckCards[i].transform.gameObject.SetActive(false);
        }
        yield return new WaitForSeconds(0.3f);
        for (int i = 0; i < DeckCards.Length; i++)
        {
			DeckCards[i].Initialize(GameManager.Client.deck_data[i].CardID, CardMain.Type.CardDeck);
            yield return new WaitForSeconds(0.05f);
        }
        yield return null;
    }
	IEnumerator HideCards()
	{
        MyCardInfo.Hide();
        for (int i = 0; i < StoreCards.Length; i++)
        {
            StoreCards[i].Hide();
        }
		yield return null;
	}

	/// <summary>
	/// Re-initializes each store slot with the UID it already holds, keeping the current order and
	/// filter.
	/// </summary>
	public void RefreshCards()
    {
		for (int i = 0; i < StoreCards.Length; ++i)
		{
			StoreCards[i].Initialize(StoreCards[i].UID, CardMain.Type.CardStore);
		}
	}

	protected override void SetData(string serializedData)
	{
		base.SetData (serializedData);

		// This run executes at once up to its first yield. btnAll_Clicked below then stops it and
		// starts another, which sees InitComplete false and does the full delayed fill.
		InitCardsRun = StartCoroutine (InitCards());
		StartCoroutine (InitDeckCards());
		ScrollBar.value = 0f;

		InitComplete = false;
		btnAll_Clicked ();
	}

	public override void UpdateGUIInfo()
	{
		base.UpdateGUIInfo ();
	}

	IEnumerator JumpToPos(float lastSelectedY)
	{
		yield return new WaitForSeconds(0.1f);
		sprScrollView.enabled = true;
		sprScrollView.target = TopOffset - new Vector3(0f, lastSelectedY, 0f);
	}

	public override void Hide()
	{
		base.Hide ();
        // Unity cannot start a coroutine on an inactive GameObject, so HideCards runs only while
        // this screen is active and off the splash screen.
        if (!GameManager.IsOnSplashScreen && gameObject.activeInHierarchy)
            StartCoroutine(HideCards());
	}

	// Update is called once per frame
	void Update ()
	{
		// Keeps the scroll bar just inside its ends every frame.
		ScrollBar.value = Mathf.Clamp(ScrollBar.value, 0.001f, 0.999f);
		base.Update ();

		// At ShowPercent 1 each container's inner edge sits at its captured offset and its outer
		// edge at 0. At 0 both shift outward by that offset. With InitValueLeft 300 and
		// ShowPercent 0.5, the left anchor is -150 and the right 150.
		LeftContainer.leftAnchor.absolute   = (int) (InitValueLeft   * (ShowPercent - 1));
		LeftContainer.rightAnchor.absolute  = (int) (InitValueLeft   * (ShowPercent));
		RightContainer.leftAnchor.absolute  = (int) (InitValueRight  * (ShowPercent));
		RightContainer.rightAnchor.absolute = (int) (InitValueRight  * (ShowPercent - 1));
		TopContainer.bottomAnchor.absolute  = (int) (InitValueTop    * (ShowPercent));
		TopContainer.topAnchor.absolute     = (int) (InitValueTop    * (ShowPercent - 1));
		BottomContainer.bottomAnchor.absolute = (int) (InitValueBottom * (ShowPercent - 1));
		BottomContainer.topAnchor.absolute    = (int) (InitValueBottom * (ShowPercent));

		MainContainer.alpha = ShowPercent;
    }

	/// <summary>
	/// Shared by all filter buttons: restarts the card layout (stopping a run still under way) and
	/// resets every button to Off; the caller then sets its own button On.
	/// </summary>
	void btnSection_Clicked()
	{
		if (InitCardsRun != null)
			StopCoroutine (InitCardsRun);
		InitCardsRun = StartCoroutine (InitCards());
		btnAll.normalSprite = "slice Main Button Off";
		btnSoldiers.normalSprite = "slice Main Button Off";
		btnVehicles.normalSprite = "slice Main Button Off";
		btnHelicopters.normalSprite = "slice Main Button Off";
		btnBuildings.normalSprite = "slice Main Button Off";
		btnBombs.normalSprite = "slice Main Button Off";
	}
	public void btnAll_Clicked()
	{
		// The previous type must be saved before the new one is set so InitCards can see whether
		// the All boundary was crossed. Pressing the same button again gives equal values and only
		// re-scrolls.
		MyUnitTypeOld = MyUnitType;
		MyUnitType = MissionManager.UnitType.All;
		btnSection_Clicked ();
		btnAll.normalSprite = "slice Main Button On";
	}
	public void btnSoldier_Clicked()
	{
		MyUnitTypeOld = MyUnitType;
		MyUnitType = MissionManager.UnitType.Soldier;
		btnSection_Clicked ();
		btnSoldiers.normalSprite = "slice Main Button On";
	}
	public void btnVehicle_Clicked()
	{
		MyUnitTypeOld = MyUnitType;
		MyUnitType = MissionManager.UnitType.Vehicle;
		btnSection_Clicked ();
		btnVehicles.normalSprite = "slice Main Button On";
	}
	public void btnHelicopter_Clicked()
	{
		MyUnitTypeOld = MyUnitType;
		MyUnitType = MissionManager.UnitType.Helicopter;
		btnSection_Clicked ();
		btnHelicopters.normalSprite = "slice Main Button On";
	}
	public void btnBuilding_Clicked()
	{
		MyUnitTypeOld = MyUnitType;
		MyUnitType = MissionManager.UnitType.Building;
		btnSection_Clicked ();
		btnBuildings.normalSprite = "slice Main Button On";
	}
	public void btnBomb_Clicked()
	{
		MyUnitTypeOld = MyUnitType;
		MyUnitType = MissionManager.UnitType.Bomb;
		btnSection_Clicked ();
		btnBombs.normalSprite = "slice Main Button On";
	}
}
