/*
 * Holds an input singleton. Start reads the accelerometer once to store a calibration offset and
 * looks up the mission-action section widget, and each frame the "Esc" button triggers the UI's
 * back navigation. CalcAngle remaps the accelerometer axes and turns the ratios into tilt angles
 * in degrees relative to the calibrated pose. The static fields are shared input values, and the
 * scale fields and touch pads are assigned through the inspector.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    public bool PauseOnP;

    //Singleton =============
    public static InputManager Me;

    //PUBLIC For Getting
    public static float UserAccBrake;
    public static float RollAmount, PitchAmount;
    public static float LastMoveTime;

    public float InputAccScale = 1.5f;
    public float MouseScale = 1;
    public float KeyboardScale = 1;
    public float TouchScale = 1;
    [Header("Movement Scale")]
    public float CameraSpeed;
    public AnimationCurve curvInputAcc;
    public GUIMoveTouchPadDy MoveTouch;
    public GUILookTouchPad LookTouch;


    //Value Holder
    internal float PhoneXAngle = 0;
    internal float PhoneZAngle = 0;
    private float CalibXAngle = 0;
    private float CalibZAngle = 0;

    WidgetMissionAction wdgMission;


    // Use this for initialization

    void Awake()
    {
        Me = this;
    }

    void Calibrate()
    {
        // The offset grows by the current relative reading, so the next CalcAngle in the same pose
        // returns about zero for both angles.
        CalcAngle();
        CalibXAngle = CalibXAngle + PhoneXAngle;
        CalibZAngle = CalibZAngle + PhoneZAngle;
    }

    void CalcAngle()
    {
        Vector3 accel = Input.acceleration;
        float z = accel.x;
        float y = accel.y;
        float x = Input.acceleration.z;

        // Clamping the length to at least 0.01 avoids division by zero, and clamping each ratio
        // keeps Asin in its domain. With acceleration (0, 0, -1) and no calibration, PhoneXAngle
        // is 90.
        float xzLen = Mathf.Clamp(Mathf.Sqrt(y * y + x * x), 0.01f, 1000);
        PhoneXAngle = -Mathf.Asin(Mathf.Clamp(x / xzLen, -1, 1)) * 180 / Mathf.PI - CalibXAngle;
        PhoneZAngle = Mathf.Asin(Mathf.Clamp(z / xzLen, -1, 1)) * 180 / Mathf.PI - CalibZAngle;
    }

    void Start()
    {
        Calibrate();

        wdgMission = GUIManager.Section<WidgetMissionAction>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Esc"))
            GUIManager.GoBacK();
    }
}
