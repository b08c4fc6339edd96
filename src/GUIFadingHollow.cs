/*
 * Pulses a hollow sprite: each frame its size grows from the size captured in Awake by a curve
 * value, and its alpha follows a second curve.
 */
using UnityEngine;

public class GUIFadingHollow : MonoBehaviour
{

    public UISprite Hollow;
    public AnimationCurve curvScale;
    public float ScaleSpeed;
    public float ScaleAmnt;
    public AnimationCurve curvOpacity;
    public float OpacitySpeed;
    public float OpacityAmnt;

    private int startW, startH;

    void Awake()
    {
        startH = Hollow.height;
        startW = Hollow.width;
    }
    // Update is called once per frame
    void Update()
    {
        // The offset is truncated to an int and added to both sides, so width and height change by
        // the same number of pixels.
        int diffVal = (int)(ScaleAmnt * curvScale.Evaluate(Time.time * ScaleSpeed));
        Hollow.width = startW + diffVal;
        Hollow.height = startH + diffVal;
        Hollow.alpha = OpacityAmnt * curvOpacity.Evaluate(Time.time * OpacitySpeed);
    }
}
