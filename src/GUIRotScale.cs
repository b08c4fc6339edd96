/*
 * Animates scale, Z rotation and alpha from curves each frame. The scale is reset to 1 first, so
 * it doesn't compound across frames.
 */
using UnityEngine;

public class GUIRotScale : MonoBehaviour {

	public AnimationCurve curvScale;
	public AnimationCurve curvRot;
	public AnimationCurve curvOpac;
	
	public Vector2 AdjScale;
	public Vector2 AdjRot;
	public Vector2 AdjOpac;

	public MenuWidget wdgBack;

	private UIWidget MyWidget;

	void Awake() {

		MyWidget = GetComponent<UIWidget>();

	}

	void Update() {
		
		Transform t = transform;
		t.localScale = new Vector3(1, 1, 1);
		// When linked to a menu widget, the pulse scales with that widget's show progress, so it
		// shrinks to nothing as the menu hides.
		if(wdgBack != null)
		t.localScale *= wdgBack.ShowPercent;
		t.localScale *= 1 + curvScale.Evaluate(Time.time * AdjScale.x) * AdjScale.y;
		t.localEulerAngles = new Vector3(0, 0, 1) * curvRot.Evaluate(Time.time * AdjRot.x) * AdjRot.y;

		if(MyWidget != null)
			MyWidget.alpha = curvOpac.Evaluate(Time.time * AdjOpac.x) * AdjOpac.y;

	}
}
