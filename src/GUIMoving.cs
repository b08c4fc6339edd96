/*
 * Bobs the object vertically about its starting local position, offset by length × curve(time ×
 * speed).
 */
using UnityEngine;

public class GUIMoving : MonoBehaviour {

	// X 軸將毫無意義
	public AnimationCurve curvYPos;
	public Vector2 adjPosY;	// x=speed, y=length

	private Vector3 initPos;

	void Start() {

		initPos = transform.localPosition;

	}

	void Update() {

		transform.localPosition = initPos + new Vector3(
			0,
			adjPosY.y * curvYPos.Evaluate(Time.time * adjPosY.x),
			0
		);

	}

}
