/*
 * Turns a finger drag on this pad into smoothed look axes. OnPress records the finger whose touch
 * began and where it started. While touched, each Update finds that finger and takes its movement
 * since the last frame. It scales that movement by both sensitivities, shapes it through the curve
 * and eases AxisX/AxisY toward the result. The axes are zero whenever the pad isn't touched or the
 * game mode isn't MissionAction.
 */
using UnityEngine;

public class GUILookTouchPad : MonoBehaviour 
{
	// 设置摄像头以得到屏幕真实坐标点
	public Camera GUICamera;
	
	public AnimationCurve curve;

	// 触屏灵敏度
	public float Sensitivity = 2.0f;
	// 摄像头的滑动平滑参数
	public float Smoothing = 0.1f;
	// 设置用触屏的灵敏度
	internal float SettingSensitivity = 1.0f;

	//手指操作摄像头的数值
	internal float AxisX;
	internal float AxisY;
	internal bool IsTouched;
	internal bool FireHold;
	//滑动偏移量
	private Vector2 AxisDelta = Vector2.zero;
	//触屏点
	private Vector2 PrevTouchPos = Vector2.zero;
	// 手指Id
	private int FingerID = -1;

	void Start()
	{
		// Rescales to a 960-pixel-wide reference: on a 1920-wide screen the default 2.0 becomes
		// 1.0, so the same fraction of screen width dragged yields similar deltas.
		Sensitivity *= 960.0f / Screen.width;
	}
	void OnEnable()
	{
		FireHold = false;
		//初始化数据
		AxisX = 0;
		AxisY = 0;
		AxisDelta = Vector2.zero;
		IsTouched = false;
		FingerID = -1;
	}
	void Update()
	{
		if(IsTouched)
		{
			// 是否有触屏
			Vector2 curTouchPos = Vector2.zero;
			foreach(Touch t in Input.touches)
			{
				if(t.fingerId == FingerID)
				{
					curTouchPos = t.position;
					break;
				}
			}
			// The delta is in screen pixels per frame, measured against the position stored at the
			// end of the previous Update or at press time.
			AxisDelta = curTouchPos - PrevTouchPos;
			AxisDelta = Vector2.Scale(AxisDelta, new Vector2(SettingSensitivity * Sensitivity, SettingSensitivity * Sensitivity));
			// Blend rate is 1/Smoothing per second, 10 at the default 0.1; Lerp clips each frame's
			// factor to 0..1.
			AxisX = Mathf.Lerp(AxisX, SensitivityFunction(AxisDelta.x), Time.deltaTime / Smoothing);
			AxisY = Mathf.Lerp(AxisY, SensitivityFunction(AxisDelta.y), Time.deltaTime / Smoothing);
			PrevTouchPos = curTouchPos;
		}
		else
		{
			AxisX = 0;
			AxisY = 0;
		}
		if(GameManager.GameMode != Game_MODE.MissionAction)
		{
			AxisX = 0;
			AxisY = 0;
		}
	}
	void OnPress(bool pressed)
	{
		IsTouched = pressed;
		foreach(Touch t in Input.touches)
		{
			// If several touches began in the same frame, the last one in Input.touches becomes
			// the tracked finger.
			if(t.phase.Equals(TouchPhase.Began))
			{
				FingerID = t.fingerId;
				PrevTouchPos = t.position;
			}
		}
	}
	private float SensitivityFunction(float Axis)
	{
		// The curve is evaluated on the magnitude only and the sign is reapplied, so a delta of -5
		// gives -curve(5) and the curve needs only non-negative keys.
		return Mathf.Sign(Axis) * curve.Evaluate(Mathf.Abs(Axis));
	}
}
