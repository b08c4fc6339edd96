/*
 * Floating score popup that rises along a curve and fades out, destroying itself after LifeTime
 * seconds. Initialize converts a world point through the mission camera; InitializeLocal takes a
 * GUI position directly.
 */
using UnityEngine;

public class GUIShowScore : MonoBehaviour {

	public AnimationCurve curvPosY;
	public UILabel lblGainScore;

	public float LifeTime = 2.0f;

	private UIWidget MyWidget;
	private float Timer;

	// 透過戰場攝影機找座標
	public void Initialize(int score, Vector3 worldPos)
	{
		Vector3 screenPos = MissionCamera.Me.Cam.WorldToScreenPoint(worldPos);
		// Maps screen pixels to a UI space 780 units tall centred on zero, with width scaled by
		// aspect; at 1920×1080 the right edge gives 390 × 1.778 ≈ 693.
		Vector3 localPos = new Vector3(
				390 * Screen.width / ((float)Screen.height) * (2 * screenPos.x / Screen.width - 1),
				390 * (2 * screenPos.y / Screen.height - 1),
				0
		);
		InitializeLocal(score, localPos);
	}
	// 傳進來的座標為在GUI UI座標
	public void InitializeLocal(int score, Vector3 localPos)
	{
		MyWidget = GetComponent<UIWidget>();
		gameObject.SetActive(true);
		if(score >= 0)
			lblGainScore.text = string.Format("+{0}", score);
		else
			lblGainScore.text = string.Format("{0}", score);
		Timer = 0;
		transform.localPosition = localPos;
		Destroy(gameObject, LifeTime);
	}

	void Update()
	{
		Timer += Time.deltaTime;
		// The curve is sampled at half speed and scaled by 30 units of height.
		lblGainScore.transform.localPosition = new Vector3(
			lblGainScore.transform.localPosition.x,
			curvPosY.Evaluate(Timer * 0.5f) * 30,
			lblGainScore.transform.localPosition.z
			);
		// Alpha falls linearly from 1 to 0 over LifeTime, matching the Destroy delay.
		MyWidget.alpha = 1 - Timer / LifeTime;
	}

}
