/*
 * Pulses the widget's alpha as curve(time × speed) × range each frame.
 */
using UnityEngine;

public class GUIOpacity : MonoBehaviour {

	public AnimationCurve curvOpacity;
	public Vector2 curvAdj;	// x=spd, y=range

	private UIWidget wdgMain;

	void Start() {

		wdgMain = GetComponent<UIWidget>();

	}
	
	void Update() {

		wdgMain.alpha = curvOpacity.Evaluate(Time.time * curvAdj.x) * curvAdj.y;

	}
}
