/*
 * Mirrors the top widget's money and gold label texts into this showcase's oil and gold labels
 * every frame.
 */
using UnityEngine;

public class GUIShowcase : MonoBehaviour {

	public UILabel lblName;
	public UILabel lblScore;
	public UILabel lblLevel;
	public UILabel lblOil; // 石油
	public UILabel lblGold;	// 黄金

	private WidgetHome wdgHome;

	void Start() {

		wdgHome = GUIManager.Section<WidgetHome>();

	}

	void Update() {

		lblOil.text = GUIManager.Me.TopWidget.lblMoney.text;
		lblGold.text = GUIManager.Me.TopWidget.lblGold.text;

	}

}
