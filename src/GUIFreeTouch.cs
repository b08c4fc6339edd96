/*
 * Turns a press on this widget into drag, glide, zoom and tap calls on GUIManager. DoPressEvent,
 * run from the press callback, records the finger and the touch count and times the press. Update
 * reads the tracked finger's movement while it is held, lets the motion decay after release, and
 * reports begin, move, zoom and end. IsMoving marks the span between the begin and end calls.
 */
using UnityEngine;

public class GUIFreeTouch : MonoBehaviour
{
    public float Sensitivity;
    public float Smoothing;
    public float TapDuration = 0.125f;
    public float LongDuration = 0.5f;

    private bool IsTouched = false;
    private bool IsMoving = false;
    private Vector2 AxisDelta = Vector2.zero;
    private Vector2 AxisSmooth = Vector2.zero;
    private Vector2 ExactDelta = Vector2.zero;
    private Vector2 PrevTouchPos = Vector2.zero;
    private int FingerID = -1;
    private int touchCount = 0;
    private float initTouchSqrDist;

    private float StartPressTime;

    void Start()
    {
        // Scales sensitivity to screen width, so 1.0 at 960 pixels becomes 0.5 at 1920.
        Sensitivity *= 960f / (Screen.width);
    }

    void Update()
    {
        if (IsTouched)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == FingerID)
                {
                    ExactDelta = touch.position - PrevTouchPos;
                    PrevTouchPos = touch.position;
                    break;
                }
            }
            AxisDelta = Vector2.Scale(ExactDelta, new Vector2(Sensitivity, Sensitivity));
            AxisSmooth = AxisDelta;

            if (!IsMoving)
            {
                GUIManager.Me.FreeTouch_BeginMove(Input.mousePosition);
                IsMoving = true;
            }
        }
        else
        {
            // Glide decay: with Smoothing 10 and a 1/60 s frame the factor is 0.1, so a tenth of
            // the remaining motion is lost each frame.
            AxisSmooth = Vector2.Lerp(AxisSmooth, Vector2.zero, 60f / Smoothing * Time.smoothDeltaTime);

            // The glide ends once its length drops below 0.01.
            if (AxisSmooth.sqrMagnitude < 0.0001f && IsMoving)
            {
                GUIManager.Me.FreeTouch_EndMove(Input.mousePosition, AxisSmooth);
                IsMoving = false;
            }
        }

        if (IsMoving)
        {
            // The zoom needs two fingers still down; after their release the glide moves.
            if (touchCount < 2 || Input.touches.Length < 2)
            {
                GUIManager.Me.FreeTouch_Move(AxisSmooth, ExactDelta, Input.mousePosition);
            }
            else
            {
                // initTouchSqrDist is replaced every frame, so the zoom call receives the change
                // in squared finger distance since the previous frame.
                float touchSqrDist = (Input.touches[0].position - Input.touches[1].position).sqrMagnitude;
                GUIManager.Me.FreeTouch_Zoom(touchSqrDist - initTouchSqrDist);
                initTouchSqrDist = touchSqrDist;
            }

        }

    }

    private void OnPress(bool pressed)
    {
        DoPressEvent(pressed);
    }

    public void DoPressEvent(bool pressed)
    {
        foreach (Touch touch in Input.touches)
        {
            // If several fingers begin in the same frame, the last one listed is the one tracked.
            if (touch.phase.Equals(TouchPhase.Began))
            {
                FingerID = touch.fingerId;
                PrevTouchPos = touch.position;
            }
        }

        touchCount = Input.touches.Length;
        if (touchCount > 1)
        {
            initTouchSqrDist = (Input.touches[0].position - Input.touches[1].position).sqrMagnitude;
        }
        
        IsTouched = pressed;
        if (IsTouched)
        {
            StartPressTime = Time.time;
        }
        else
        {
            // A tap is a release within TapDuration that either never started a move or still has
            // only a small glide, with a length under 1.
            if (Time.time - StartPressTime < TapDuration)
            {
                if (!IsMoving || AxisSmooth.sqrMagnitude < 1)
                    GUIManager.Me.FreeTouch_Tap(Input.mousePosition);
            }
            StartPressTime = 0;

            ExactDelta = Vector2.zero;
        }
    }


}
