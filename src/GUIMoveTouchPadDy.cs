/*
 * Floating virtual joystick for movement. On press, the touch that began closest to the current
 * centre becomes the tracked finger, and the centre jumps to it, moving background and knob there.
 * Each Update while touched takes that finger's offset from the centre and scales it so the ring
 * radius maps to 1. It passes each axis through Distribution and, only in MissionAction mode,
 * eases AxisX/AxisY toward the scaled targets. The knob is drawn clamped to the ring. On release
 * the knob returns to the centre, the targets zero and the background fades.
 */
using UnityEngine;

public class GUIMoveTouchPadDy : MonoBehaviour 
{
	// 設定攝影機以得到正確的螢幕座標點
	public Camera GUICamera;

	// 角色移動數值用的搖桿
	public Transform JoyStick;
	// 為了跟隨手指所在的位置而換位置使用的背景UI
	public UIWidget Background;
	public Transform Limit;

	public AnimationCurve Distribution;

	//角色移動數值
	internal float AxisX;
	internal float AxisY;
	internal bool SprintHold;
	internal float NewAxisX;
	internal float NewAxisY;
	internal bool IsTouched;

	public float XScale = 1f;
	public float YScale = 1f;
	// 半徑的長度想當於Unity unit，手指滑動範圍大於半徑後，讓搖桿以圓周運動跟隨手指
	private Vector2 CenterTouchPos
	{
		// The stored value is a screen position; setting it converts it through GUICamera at depth
		// 2 and places both background and knob there.
		set
		{
			_CenterTouchPos = value;
			
			Transform joyStick = JoyStick.transform;
			Vector3 centerPos = GUICamera.ScreenToWorldPoint(new Vector3(_CenterTouchPos.x, _CenterTouchPos.y, 2));
			Background.transform.position = centerPos;
			joyStick.position = centerPos;
		}
		get
		{
			return _CenterTouchPos;
		}
	}
	private Vector2 _CenterTouchPos;

	// 奔跑畫面上的特效用
	private float SprintHudAlpha;
	// 手指滑動的偏移量
    private Vector2 AxisDelta = Vector2.zero;
	// 手指ID
	private int FingerID = -1;
	// 跑步狀態下圓圈的Pixel半徑
	private float PxRadiusWalk = 1;
	// sensitivity
	private float Sensitivity;

	public float Sharpness = 1;

	void Start()
	{
		// The radius in pixels is the horizontal screen distance from the centre to Limit.
		// OnEnable runs before Start, so CenterTouchPos already holds the pad's own screen
		// position here.
		PxRadiusWalk = (GUICamera.WorldToScreenPoint(Limit.position) - (Vector3)CenterTouchPos).x;
		// With this factor a finger exactly on the ring gives 1 before the curve; for a 100-pixel
		// radius, a 50-pixel drag gives 0.5.
		Sensitivity = 1 / PxRadiusWalk;
	}
	void OnEnable()
	{
		
		AxisX = AxisY = 0;
		NewAxisX = NewAxisY = 0;
		AxisDelta = Vector2.zero;
		IsTouched = false;
		// 初始化
		FingerID = -1;
		CenterTouchPos = GUICamera.WorldToScreenPoint(transform.position);
		Background.alpha = 0;
	}
	void Update()
	{
		if(IsTouched)
		{
			Background.alpha = 1;

			Vector2 curTouchPos = Vector2.zero;
			// 遍歷所有手指，找陣列內指標和剛開始按下去的有沒有一樣的
			foreach(Touch t in Input.touches)
			{
				if(t.fingerId == FingerID)
				{
					curTouchPos = t.position;
					break;
				}
			}
			// The offset is taken before the clamp below, so drags past the ring feed values above
			// 1 into Distribution.
			AxisDelta = (curTouchPos - CenterTouchPos);
			// 滑動範圍大於半徑
			if((curTouchPos - CenterTouchPos).sqrMagnitude > (PxRadiusWalk * PxRadiusWalk))
			{
				// 將搖桿限制在半徑之內
				curTouchPos = (curTouchPos - CenterTouchPos).normalized * (PxRadiusWalk) + CenterTouchPos;
			}
			// 移動Hud上的搖桿
			
			AxisDelta *= Sensitivity;
			NewAxisX = Distribution.Evaluate(AxisDelta.x);
			NewAxisY = Distribution.Evaluate(AxisDelta.y);
			// Only the knob graphic uses the clamped point: with radius 100 and the finger 200
			// pixels right, the knob sits 100 pixels right.
			JoyStick.position = GUICamera.ScreenToWorldPoint(new Vector3(curTouchPos.x, curTouchPos.y, 2));
		}
		else
		{
			// Fades at 2 per second, so a fully visible background vanishes in half a second.
			Background.alpha = Mathf.Max(Background.alpha - 2 * Time.deltaTime, 0);
		}

		if(GameManager.GameMode == Game_MODE.MissionAction)
		{
			// Eases toward the scaled target at Sharpness per second; zeroed outside MissionAction.
			AxisX = Mathf.Lerp(AxisX, NewAxisX * XScale, Sharpness * Time.deltaTime);
			AxisY = Mathf.Lerp(AxisY, NewAxisY * YScale, Sharpness * Time.deltaTime);
		}
		else
		{
			AxisX = 0;
			AxisY = 0;
		}
	}
	void OnPress(bool pressed)
	{
		// 一開始按下去，找一個距離圓心最近的手指
		IsTouched = pressed;
		// The sentinel is large enough that the first began touch always wins the comparison.
		float closest = 1000000000;
		foreach(Touch t in Input.touches)
		{
			if(t.phase.Equals(TouchPhase.Began))
			{
				// 找到最靠近圓心的手指
				if((t.position - CenterTouchPos).sqrMagnitude < closest)
				{
					closest = (t.position - CenterTouchPos).sqrMagnitude;
					// FingerID follows the nearest began touch even on release, but the centre
					// moves only while pressed.
					FingerID = t.fingerId;

					// 如果有按下去就更新
					if(IsTouched)
						CenterTouchPos = t.position;
				}
			}
		}
		if(!IsTouched)
		{
			// Only the targets are zeroed; AxisX/AxisY ease down to zero in Update.
			NewAxisX = NewAxisY = 0;
			JoyStick.position = GUICamera.ScreenToWorldPoint(new Vector3(CenterTouchPos.x, CenterTouchPos.y, 2));
		}
	}
}
