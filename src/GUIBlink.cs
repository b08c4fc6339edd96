/*
 * Makes a widget blink by setting its alpha every frame from a curve sampled at scaled time and
 * multiplied by an amount.
 */
using UnityEngine;

public class GUIBlink : MonoBehaviour
{
    public AnimationCurve curvBlink;
    public float BlinkAmntMltplr = 1f;
    public float BlinkSpeedMltplr = 1f;

    private UIWidget myWidget;
    
    void Start()
    {
        myWidget = GetComponent<UIWidget>();
    }

    void Update()
    {
        myWidget.alpha = curvBlink.Evaluate(Time.time * BlinkSpeedMltplr) * BlinkAmntMltplr;
    }
}
