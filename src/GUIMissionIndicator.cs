/*
 * Lays out a countdown indicator from a single Percent value, which also sets the widget's alpha.
 * Four arrows slide inward, the frame grows and the container's tilt unwinds as Percent goes from
 * 0 to 1.
 */
using UnityEngine;

public class GUIMissionIndicator : MonoBehaviour {

	public UISprite LeftIndic;
	public UISprite RightIndic;
	public UISprite BottomIndic;
	public UISprite TopIndic;
	public UIWidget IndicContainer;
	public UISprite Frame;

	public int IndicFar = 400;
	public int IndicMarginW = 70;
	public int IndicMarginH = 70;
	public int Rotation = 60;
	public int FramHeight = 150;
	public int FramWidth = 150;

	private UIWidget MyWidget;

	public float Percent {
		set {
			if(MyWidget == null)
				MyWidget = GetComponent<UIWidget>();
			MyWidget.alpha = value;

			// 調整倒數箭頭
			float leftX = IndicFar * (value - 1) - IndicMarginW * value;
			// At 0 the arrows sit IndicFar out (±400 by default); at 1 they sit at the margin
			// (±70), with linear travel in between.
			float rightX = IndicFar * (1 - value) + IndicMarginW * value;
			float bottomY = IndicFar * (value - 1) - IndicMarginH * value;
			float topY = IndicFar * (1 - value) + IndicMarginH * value;

			LeftIndic.transform.localPosition = new Vector3(leftX, 0, 0);
			RightIndic.transform.localPosition = new Vector3(rightX, 0, 0);
			BottomIndic.transform.localPosition = new Vector3(0, bottomY, 0);
			TopIndic.transform.localPosition = new Vector3(0, topY, 0);

			Frame.width = FramWidth;
			// Height runs from 20 at 0 to FramHeight at 1 (150 by default), while the width is
			// fixed.
			Frame.height = (int)(value * (FramHeight-20) + 20);
			// Tilt is Rotation degrees (60) at 0 and unwinds to 0 at 1.
			IndicContainer.transform.localEulerAngles = new Vector3(0, 0, Rotation * (1-value));
		}
	}

	void Awake() {

		// do nothing

	}
	
	void Update() {

		// do nothing

	}

}
