/*
 * Arena browser menu built on MenuWidget. Start creates 16 hidden sample cards laid out in a
 * four-column grid. SetData picks the arena from the player's trophies. UpdateGUIInfo fills the
 * arena name, minimum trophies and icon, and initializes one card per unit unlocked in that arena.
 * The arrows step between arenas and refresh the view.
 */
using UnityEngine;
using System.Collections.Generic;

public class WidgetArenas : MenuWidget {

	public UILabel lblArenaName;
	public UILabel lblMinTrophy;
	public UISprite iconArena;

	public Vector3 InitPos;
	public int ItemDistantX;
	public int ItemDistantY;

	// 目前的競技場編號
	int ArenaNo;
	// 卡片陣列
	CardMain[] Cards;

	// Widget Container
	UIWidget Container;

	public GameObject objLeftArrow;
	public GameObject objRightArrow;

	void Start()
	{
		Container = transform.Find("Center Container").GetComponent<UIWidget>();

		// 找出空間相對位置
		Cards = new CardMain[16];
		for(int i=0; i<Cards.Length; i++)
		{
			CardMain card = Instantiate(GUIManager.Me.SampleCard.gameObject, Container.transform).GetComponent<CardMain>();
			card.transform.localScale = new Vector3(1, 1, 1);

			// At each row start, InitPos moves down ItemDistantY and left four columns. The next
			// line then steps right ItemDistantX per index, so columns line up: with X = 100 and x
			// starting at 0, every row sits at -400, -300, -200 and -100.
			if(i % 4 == 0)
				InitPos -= ItemDistantY * Vector3.up - (Vector3.left * ItemDistantX) * 4;

			card.transform.localPosition = InitPos - Vector3.left * ItemDistantX * i;
			card.gameObject.SetActive(false);
			card.FinalScale = 0.7f;
			Cards[i] = card;
		}
	}

	void Update()
	{
		// Calls MenuWidget's Update explicitly so the show/hide queue still runs, then ties the
		// container's alpha to the show progress.
		base.Update();
		Container.alpha = ShowPercent;
		GUIManager.Me.Magnify.Rotate(0f, 0f, 5f * Time.deltaTime);
	}

	protected override void SetData(string serializedData)
	{
		base.SetData(serializedData);
		
		// The arena comes from the trophy count rather than from the serialized data.
		ArenaNo = CommonDB.TrophyToArena(GameManager.Client.trophy);
	}

	public override void UpdateGUIInfo()
	{
		base.UpdateGUIInfo();
		CommonDB.ArenaData data = CommonDB.Arenas[ArenaNo];
		lblArenaName.text = data.Name;
		lblMinTrophy.text = string.Format("{0:N0}+", data.MinTrophy);
		iconArena.spriteName = string.Format("Mission ({0})", data.SprNo);

		int i;
		for(i=0; i<Cards.Length; i++)
		{
			Cards[i].gameObject.SetActive(false);
		}

		List<CommonDB.UnitData> arenaUnits = new List<CommonDB.UnitData>();
		foreach(CommonDB.UnitData unit in CommonDB.AllUnits)
		{
			// 若解鎖時間和現在的排位一樣，就秀出來
			if(unit.UnlockArena == ArenaNo)
			{
				arenaUnits.Add(unit);
			}
		}
		// Cards holds 16 slots, so an arena with more than 16 units would index past the array;
		// cards past the unit count stay hidden.
		for(i=0; i<arenaUnits.Count; i++)
		{
			Cards[i].Initialize(arenaUnits[i].UID, CardMain.Type.Arena);
		}

		// The left arrow is hidden on the first arena, and the right arrow below on the last.
		if(ArenaNo == 0)
			objLeftArrow.SetActive(false);
		else
			objLeftArrow.SetActive(true);

		if(ArenaNo == CommonDB.Arenas.Length - 1)
			objRightArrow.SetActive(false);
		else
			objRightArrow.SetActive(true);
	}

	public void ArrowRight_Clicked() {
		// Clamped, so clicking past either end keeps the same arena and just refreshes.
		ArenaNo = Mathf.Min(ArenaNo + 1, CommonDB.Arenas.Length - 1);
		UpdateGUIInfo();
	}

	public void ArrowLeft_Clicked() {
		ArenaNo = Mathf.Max(ArenaNo - 1, 0);
		UpdateGUIInfo();
	}
}
