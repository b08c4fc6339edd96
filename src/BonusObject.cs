/*
 * Drops a bonus pickup from above and enables its parachute once it reaches the ground. On every
 * 20th mission frame, CommonDB.BonusScore goes to the first side with a ShowRank unit within 50
 * units. Opponent units are checked first, so the opponent wins a tie. An unclaimed pickup is
 * destroyed 30 seconds after Initialize.
 */
using UnityEngine;

public class BonusObject : MonoBehaviour
{
	public ParachuteControl Parachute;
	public GameObject EffGather;
	public GameObject EffHighlight;	
	public GameObject objCrate;
	public GameObject objGrass;

	public void Initialize ()
	{
		//-----
		objCrate.SetActive (false);
		objGrass.SetActive (false);
		// Shows the grass model only for that named special event, and the crate otherwise.
		if (CommonDB.SpecialEvent == "Noruz") {
			objGrass.SetActive (true);
		} else {
			objCrate.SetActive (true);	
		}
		//-----
		gameObject.SetActive (true);
		EffGather.gameObject.SetActive (false);
		EffHighlight.gameObject.SetActive (false);
		Destroy (gameObject, 30f);
	}

	void Update ()
	{
		if (transform.position.y > 0) {
			// Falls at 30 units per second until y reaches 0.
			transform.position += new Vector3 (0, -30f * Time.deltaTime, 0);
		} else {
			// Runs once: after this pass Parachute.enabled is true.
			if (Parachute != null && !Parachute.enabled) {
				Parachute.enabled = true;
				if (!EffHighlight.activeInHierarchy) {
					EffHighlight.SetActive (true);
				}
			}
		}
	}

	void FixedUpdate ()
	{
		if (MissionManager.TotFrames % 20 == 0) {
			Vector3 MyPos = transform.position;
			foreach (GameUnit Unit in MissionManager.OpponentMovingUnits) {
				if (Unit.MyDbUnitData.ShowRank) {
					Vector3 diffVect = Unit.transform.position - MyPos;
					// Comparing squared distance with 50*50 avoids a square root.
					if (diffVect.sqrMagnitude < 50f * 50f) {
						AIManager.MissionScore = AIManager.MissionScore + CommonDB.BonusScore;
						Destroy (gameObject);
						return;
					}
				}
			}
			foreach (GameUnit Unit in MissionManager.PlayerMovingUnits) {
				if (Unit.MyDbUnitData.ShowRank) {
					Vector3 diffVect = Unit.transform.position - MyPos;
					if (diffVect.sqrMagnitude < 50f * 50f) {
						MissionManager.MissionScore = MissionManager.MissionScore + CommonDB.BonusScore;
						// Only the player's gain shows a floating score.
						GUIManager.ShowGainScore (CommonDB.BonusScore, transform.position);
						Destroy (gameObject);
						return;
					}
				}
			}//foreach
		}//if
	}
}
