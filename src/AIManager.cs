/*
 * Runs the computer opponent in a mission. ResetFromDB shuffles the opponent's eight deck card IDs
 * and deals four of them into hand slots. It also rolls a play style and sets a level for each
 * card from the player's trophy count. FixedUpdate then grows the static MissionScore on every
 * physics step in MissionAction mode. When the rounded score lands on a multiple of InterVal, it
 * picks a hand card, places it, pays its cost and refills the slot through ShowNextCard.
 * ResetFromDB must run first; until then InterVal is zero and the modulo in FixedUpdate throws.
 */
using UnityEngine;

public class AIManager : MonoBehaviour
{
	/// <summary>
	/// Play style rolled for each match; in this class only the Slow/Fast split is read, to choose
	/// InterVal.
	/// </summary>
	public enum AIType
	{
		AggresiveFast,
		AggresiveSlow,
		DefensiveFast,
		DefensiveSlow
	}

	/// <summary>
	/// Opponent's spendable score. It is static, so BonusObject can add to it, and it is lowered by
	/// each spawned card's cost.
	/// </summary>
	public static SafeFloat MissionScore = new SafeFloat ();

	/// <summary>
	/// Counts FixedUpdate steps in MissionAction since ResetFromDB; it drives the late-game double
	/// rate and the spawn frame.
	/// </summary>
	int TotFrames;
	/// <summary>
	/// Position in RandomDeck of the next card to deal; it wraps to 0 after the last entry.
	/// </summary>
	int BottomCardIdx;
	int[] RandomDeck = new int[8];
	/// <summary>
	/// Card IDs in the four hand slots; -1 marks an empty slot, which ShowNextCard's uniqueness
	/// check ignores.
	/// </summary>
	int[] BottomCardUIDs = new int[4];
	public static float AIDiff;
	public static AIType MyAIType;
	/// <summary>
	/// Spawn cadence in score units: an attempt is made only when the rounded score is an exact
	/// multiple of this.
	/// </summary>
	public static int InterVal;


	public void ResetFromDB ()
	{
		gameObject.SetActive (true);
		TotFrames = 0;
		// The opponent starts 50 below CommonDB.InitScore.
		MissionScore = CommonDB.InitScore - 50;
		for (int i = 0; i < 8; i++) {
			// Reads the first eight deck entries, so the opponent deck needs at least eight.
			RandomDeck [i] = GameManager.Opponent.deck_data [i].CardID;
		}

		for (int i = 0; i < 4; i++) {
			// Clears the hand so the uniqueness check cannot match IDs left over from a previous
			// match.
			BottomCardUIDs [i] = -1;
		}
		//randomize deck
		int temp, index;
		for (int i = 0; i < 8; i++) {
			temp = RandomDeck [i];
			// Fisher–Yates shuffle: the int Range excludes 8, so slot i swaps with itself or any
			// later slot, which gives every order equal odds.
			index = UnityEngine.Random.Range (i, 8);
			RandomDeck [i] = RandomDeck [index];
			RandomDeck [index] = temp;
		}
		//debug
		string data = string.Empty;
		foreach (int Uid in RandomDeck) {
			data += CommonDB.AllUnits [Uid].Name + " ; ";
		}
		ZenrilorDebug.Log (data);

		BottomCardIdx = 0;
		// Slot 0 takes RandomDeck[0]; each call then advances BottomCardIdx past IDs already in
		// hand.
		for (int i = 0; i < 4; i++) {
			ShowNextCard (i);
		}

		//new level
		MyAIType = (AIType)UnityEngine.Random.Range (0, 4);	
		// The difficulty MissionOnlineFinished adjusts after each match.
		AIDiff = GameManager.Client.ai_diff;
		// Slow styles try every 200 score units and fast ones every 50. With AIDiff 1 and no
		// spending, that is about every 200 or 50 steps.
		if (MyAIType == AIType.AggresiveSlow || MyAIType == AIType.DefensiveSlow) {
			InterVal = 200;
		} else {
			InterVal = 50;
		}
		ZenrilorDebug.Log (string.Format ("AI Difficulty : {0}", AIDiff));

		int UserTroph = GameManager.Client.trophy;
		// Picks the first tier whose Trophy threshold exceeds the player's trophies. For example,
		// with thresholds 100, 300 and 600, a player with 250 gets index 1, and one with 700 falls
		// back to the last tier.
		int DiffIdx = CommonDB.AIDiffLevels.Length - 1;
		for (int i = 0; i < CommonDB.AIDiffLevels.Length; i++) {
			if (UserTroph < CommonDB.AIDiffLevels [i].Trophy) {
				DiffIdx = i;
				break;
			}
		}

		foreach (GameClient.ClientDeckCard Deck in GameManager.Opponent.deck_data) {
			int CardID = Deck.CardID;
			GameClient.ClientUnit unit = GameManager.Opponent.units_data [CardID];
			CommonDB.UnitData dbUnit = CommonDB.AllUnits [CardID];
			// Cards of any rarity other than Common, Rare or Epic stay at level 1.
			int TotalLevel = 1;
			if (dbUnit.Rarity == CardMain.Rarity.Common) {
				// The max gets +1 because the int Range excludes its upper bound; for example, min
				// 3 and max 5 draws 3, 4 or 5.
				TotalLevel = UnityEngine.Random.Range (CommonDB.AIDiffLevels [DiffIdx].CommonMinLevel, CommonDB.AIDiffLevels [DiffIdx].CommonMaxLevel + 1);
			} else if (dbUnit.Rarity == CardMain.Rarity.Rare) {
				TotalLevel = UnityEngine.Random.Range (CommonDB.AIDiffLevels [DiffIdx].RareMinLevel, CommonDB.AIDiffLevels [DiffIdx].RareMaxLevel + 1);
			} else if (dbUnit.Rarity == CardMain.Rarity.Epic) {
				TotalLevel = UnityEngine.Random.Range (CommonDB.AIDiffLevels [DiffIdx].EpicMinLevel, CommonDB.AIDiffLevels [DiffIdx].EpicMaxLevel + 1);
			}
			// Writes into the opponent's units_data entry for this card ID, so each deck card
			// needs an entry there.
			unit.Level = TotalLevel;
		}
	}

	/// <summary>
	/// Puts the card at BottomCardIdx into the given slot, then advances the index, wrapping, until
	/// it points at a card held in no slot. With eight distinct IDs and four slots, a free card
	/// turns up within the eight tries. For example, if the hand holds deck positions 0–3 and slot
	/// 2 is refilled from position 4, the index moves to 5, which is free, and stops there.
	/// </summary>
	public void ShowNextCard (int oldCardSlot)
	{
		BottomCardUIDs [oldCardSlot] = RandomDeck [BottomCardIdx];
		for (int i = 0; i < RandomDeck.Length; i++) {
			BottomCardIdx++;
			if (BottomCardIdx >= RandomDeck.Length) {
				BottomCardIdx = 0;
			}
			//checking uniqeness
			bool IsOK = true;
			for (int j = 0; j < BottomCardUIDs.Length; j++) {
				if (BottomCardUIDs [j] != -1) {
					if (BottomCardUIDs [j] == RandomDeck [BottomCardIdx])
						IsOK = false;
				}
			}
			if (IsOK) {
				break;
			}
		}
	}

	void FixedUpdate ()
	{
		if (GameManager.GameMode == Game_MODE.MissionAction) {
			TotFrames++;
			//noscore time at last minutes
			if (TotFrames > MissionManager.MaxFrames - 2400) {
				// The rate scales with AIDiff and is capped at CommonDB.MaxScore; for example,
				// AIDiff 1.5 adds 1.5 per step, and 3 per step in the last 2400 steps.
				MissionScore = Mathf.Min (MissionScore + 2 * AIDiff, CommonDB.MaxScore);
			} else {
				MissionScore = Mathf.Min (MissionScore + 1 * AIDiff, CommonDB.MaxScore);
			}

			//spawning
			if (Mathf.RoundToInt (MissionScore) % InterVal == 0) {
				// Counts units on the field by type: index 0 Soldier, 1 Vehicle, 2 Helicopter, 3
				// Building. Other types are not counted.
				int[] PlayerInZoneList = new int[4];
				int[] OpponentInZoneList = new int[4];

				foreach (GameUnit Unit in MissionManager.PlayerMovingUnits) {
					switch (Unit.MyDbUnitData.UnitType) {
					case MissionManager.UnitType.Soldier:
						PlayerInZoneList [0]++;
						break;
					case MissionManager.UnitType.Vehicle:
						PlayerInZoneList [1]++;
						break;
					case MissionManager.UnitType.Helicopter:
						PlayerInZoneList [2]++;
						break;
					case MissionManager.UnitType.Building:
						PlayerInZoneList [3]++;
						break;
					}
				}
				foreach (GameUnit Unit in MissionManager.OpponentMovingUnits) {
					switch (Unit.MyDbUnitData.UnitType) {
					case MissionManager.UnitType.Soldier:
						OpponentInZoneList [0]++;
						break;
					case MissionManager.UnitType.Vehicle:
						OpponentInZoneList [1]++;
						break;
					case MissionManager.UnitType.Helicopter:
						OpponentInZoneList [2]++;
						break;
					case MissionManager.UnitType.Building:
						OpponentInZoneList [3]++;
						break;
					}
				}
				int PlayerMax = Mathf.Max (PlayerInZoneList);
				int OpponentMax = Mathf.Max (OpponentInZoneList);

				// A random hand slot, kept unless the scan below finds a match.
				int Idx = UnityEngine.Random.Range (0, 4);

				int NewBestIdx = 0;
				bool IsNewBestFound = false;

				//deleting builds
				CommonDB.UnitData CurData = CommonDB.AllUnits [BottomCardUIDs [Idx]];
				// With no player units, or with buildings tied for the most, the random card is
				// kept. A Bomb card instead skips this attempt.
				if (PlayerMax == 0 || PlayerMax == PlayerInZoneList [3]) {
					if (CurData.UnitType == MissionManager.UnitType.Bomb)
						return;
				} else {
					// Scans slots 1–3 against a running best that starts at slot 0, so slot 0 is
					// never chosen by the scan. An affordable card takes over if it counters the
					// player's most numerous type (for soldiers: APOnly or APH always, APL unless
					// the best is APH). Failing that, it takes over if it is an H type suited to
					// the opponent's own most numerous soldiers or vehicles. Later matches replace
					// earlier ones.
					for (int i = 1; i < 4; i++) {
						CommonDB.UnitData BestData = CommonDB.AllUnits [BottomCardUIDs [NewBestIdx]];
						CommonDB.UnitData TempData = CommonDB.AllUnits [BottomCardUIDs [i]];

						if (MissionScore >= TempData.CardCost) {
							//Choosing Specified AI
							if (PlayerMax == PlayerInZoneList [0]) {
								if (TempData.AIType == MissionManager.AIType.APOnly || TempData.AIType == MissionManager.AIType.APH ||
								   ((BestData.AIType != MissionManager.AIType.APH) && (TempData.AIType == MissionManager.AIType.APL))) {
									NewBestIdx = i;
									BestData = TempData;
									IsNewBestFound = true;
									continue;
								}
							}
							if (PlayerMax == PlayerInZoneList [1]) {
								if (TempData.AIType == MissionManager.AIType.AVOnly || TempData.AIType == MissionManager.AIType.AVH ||
								   ((BestData.AIType != MissionManager.AIType.AVH) && (TempData.AIType == MissionManager.AIType.AVL))) {
									NewBestIdx = i;
									BestData = TempData;
									IsNewBestFound = true;
									continue;
								}
							}
							if (PlayerMax == PlayerInZoneList [2]) {
								if (TempData.AIType == MissionManager.AIType.AAH ||
								   ((BestData.AIType != MissionManager.AIType.AAH) && (TempData.AIType == MissionManager.AIType.AAL))) {
									NewBestIdx = i;
									BestData = TempData;
									IsNewBestFound = true;
									continue;
								}
							}
							//Choosing Specified HA
							if (OpponentMax != 0 && OpponentMax == OpponentInZoneList [0]) {
								if (TempData.AIType == MissionManager.AIType.HAll || TempData.AIType == MissionManager.AIType.HP) {
									NewBestIdx = i;
									BestData = TempData;
									IsNewBestFound = true;
									continue;
								}
							}
							if (OpponentMax != 0 && OpponentMax == OpponentInZoneList [1]) {
								if (TempData.AIType == MissionManager.AIType.HAll || TempData.AIType == MissionManager.AIType.HV) {
									NewBestIdx = i;
									BestData = TempData;
									IsNewBestFound = true;
									continue;
								}
							}
						}
					}

					if (IsNewBestFound) {
						Idx = NewBestIdx;
					}
				}
				//------------------
				CommonDB.UnitData Data = CommonDB.AllUnits [BottomCardUIDs [Idx]];
				// If the chosen card is unaffordable, nothing is spent and the hand stays as it
				// is.
				if (MissionScore >= Data.CardCost) {
					int SubPos = 0;
					Vector3 BuildPos = Vector3.zero;
					switch (Data.UnitType) {
					case MissionManager.UnitType.Soldier:
					case MissionManager.UnitType.Vehicle:
					case MissionManager.UnitType.Helicopter:
						// Moving units get a random sub-position from 0 to 2 and keep BuildPos at
						// zero.
						SubPos = UnityEngine.Random.Range (0, 3);
						break;
					case MissionManager.UnitType.Building:
						//Finding Close Building Pos
						System.Collections.Generic.List<Vector3> BuildingPosList = new System.Collections.Generic.List<Vector3> ();
						// Keeps right-side build positions that have no opponent building within
						// 10 units (squared distance under 100).
						foreach (Transform PosTrans in MissionManager.Me.BuildPosesRight) {
							Vector3 SelectedPos = PosTrans.position;
							bool FoundEnemyBuild = false;
							foreach (GameUnit EnemyBuild in MissionManager.OpponentMovingUnits) {
								if (EnemyBuild.MyDbUnitData.UnitType == MissionManager.UnitType.Building) {
									if ((SelectedPos - EnemyBuild.transform.position).sqrMagnitude < 10f * 10f)
										FoundEnemyBuild = true;
								}
							}
							//Do not select this!
							if (!FoundEnemyBuild) {
								BuildingPosList.Add (SelectedPos);
							}
						}

						// Every slot taken: no building this time.
						if (BuildingPosList.Count == 0)
							return;
						BuildPos = BuildingPosList [UnityEngine.Random.Range (0, BuildingPosList.Count)];
						break;
					case MissionManager.UnitType.Bomb:
						// H-type bombs land on a random opponent unit. Other bombs land on a
						// random player unit, and the list cannot be empty here, because a Bomb
						// returns earlier when PlayerMax is 0.
						if (Data.AIType == MissionManager.AIType.HAll || Data.AIType == MissionManager.AIType.HP || Data.AIType == MissionManager.AIType.HV) {
							// None of its own units to heal: no bomb this time.
							if (MissionManager.OpponentMovingUnits.Count == 0)
								return;
							BuildPos = MissionManager.OpponentMovingUnits [UnityEngine.Random.Range (0, MissionManager.OpponentMovingUnits.Count)].transform.position;
						} else {
							BuildPos = MissionManager.PlayerMovingUnits [UnityEngine.Random.Range (0, MissionManager.PlayerMovingUnits.Count)].transform.position;
						}
						break;
					}
					//DbUnit
					MissionManager.Me.SpawnMovingUnit (Data, TotFrames + 40, MissionManager.Team.Opponent, SubPos, BuildPos);
					// The cost is paid after the spawn call, then the used slot is refilled.
					MissionScore = MissionScore - Data.CardCost;
					//-----
					ShowNextCard (Idx);
				}
			}


		}
	}
}
