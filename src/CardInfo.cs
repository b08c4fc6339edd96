/*
 * Pop-up panel shown over a selected card in the cards widget. Show places it at the card and
 * restarts a staggered slide-in of its three buttons. The buttons open info or upgrade popups, or
 * switch the deck cards to AwaitingForClick so one can be swapped for this card. Hide undoes that
 * state.
 */
using UnityEngine;

public class CardInfo : MonoBehaviour
{
	public UIButton btnInfo;
	public UIButton btnUpgrade;
	public UIButton btnUse;
	public AnimationCurve curvButtons;
	public float SpeedMlt = 1f;
	public float AmntMlt = 1f;

	internal CardMain MyCard;

	private float StartTime;

	public void Hide ()
	{
		// Resets every deck card to CardDeck with zero rotation, clearing the AwaitingForClick
		// state set by BtnUse_Clicked.
		WidgetCards Cards = GUIManager.Section<WidgetCards> ();
		foreach (CardMain Card in Cards.DeckCards) {
			Card.MyType = CardMain.Type.CardDeck;
			Card.transform.localEulerAngles = Vector3.zero;
		}
		if (MyCard != null) {
			MyCard.transform.localScale = new Vector3 (1, 1, 1);
		}
		gameObject.SetActive (false);
	}

	public void Show (CardMain myCard)
	{
		StartTime = Time.time;
		MyCard = myCard;
		transform.localPosition = MyCard.transform.localPosition;
		// Update runs once so the buttons are at their start positions before the panel shows.
		Update ();
		gameObject.SetActive (true);
	}

	public void BtnInfo_Clicked ()
	{
		GUIManager.ShowPopupMessage (POPUP.CardUpgrade, string.Format ("Info;{0}", MyCard.UID));
	}

	public void BtnUpgrade_Clicked ()
	{
		// The upgrade popup opens only below level 18; at 18 or above, a toast shows instead.
		if (MyCard.MyClUnit.Level < 18) {
			GUIManager.ShowPopupMessage (POPUP.CardUpgrade, string.Format ("Upgrade;{0}", MyCard.UID));
		} else {
			GUIManager.ShowToast (GameDic.tr (Dic.max_upgrade), 1);
		}
	}

	public void BtnUse_Clicked ()
	{
		WidgetCards Cards = GUIManager.Section<WidgetCards> ();
		foreach (GameClient.ClientDeckCard Deck in GameManager.Client.deck_data) {
			// A card already in the deck closes the panel instead of starting a swap.
			if (MyCard.UID == Deck.CardID) {
				GUIManager.ShowToast (GameDic.tr (Dic.already_in_deck), 1);
				Cards.MyCardInfo.Hide ();
				return;
			}
		}
		foreach (CardMain Card in Cards.DeckCards) {
			Card.MyType = CardMain.Type.AwaitingForClick;
		}
	}

	void Update ()
	{
		Vector3 pos = btnUse.transform.localPosition;
		// Each button's x is 100 minus the curve value times AmntMlt. btnInfo and btnUpgrade
		// sample the curve 0.1 s and 0.2 s behind btnUse, which staggers the slide.
		pos.x = 100 - (curvButtons.Evaluate (((Time.time - StartTime) * SpeedMlt))) * AmntMlt;
		btnUse.transform.localPosition = pos;

		pos = btnInfo.transform.localPosition;
		pos.x = 100 - ((curvButtons.Evaluate ((Time.time - StartTime - 0.1f) * SpeedMlt)) * AmntMlt);
		btnInfo.transform.localPosition = pos;

		pos = btnUpgrade.transform.localPosition;
		pos.x = 100 - ((curvButtons.Evaluate ((Time.time - StartTime - 0.2f) * SpeedMlt)) * AmntMlt);
		btnUpgrade.transform.localPosition = pos;

		if (MyCard != null) {
			// The main icon's scale pulses between 0.95 and 1.05, and the spinner turns 2 degrees
			// per second.
			MyCard.iconMain.transform.localScale = new Vector3 (1, 1, 1) * (1f + 0.05f * Mathf.Sin (Time.time));
			MyCard.iconSpinner.transform.Rotate (Vector3.forward * 2 * Time.deltaTime);
		}
	}
}
