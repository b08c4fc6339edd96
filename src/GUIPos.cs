/*
 * Offsets the object from its starting local position by two independent curves, each sampled at
 * time × speed and scaled by its own amount.
 */
using UnityEngine;

public class GUIPos : MonoBehaviour {

	public AnimationCurve curvPosX;
	public AnimationCurve curvPosY;

	public Vector2 adjPosX;	// x=speed, y=pos
	public Vector2 adjPosY;	// x=speed, y=pos

	private Vector3 localPos;

	void Start() {

		localPos = transform.localPosition;

	}

	void Update() {

		transform.localPosition = localPos + new Vector3(
			curvPosX.Evaluate(Time.time * adjPosX.x) * adjPosX.y,
			curvPosY.Evaluate(Time.time * adjPosY.x) * adjPosY.y,
			0
		);

	}

}
