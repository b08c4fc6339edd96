/*
 * Requests a 60 fps target, then shows the measured frame rate as a one-decimal label spread over
 * the whole screen.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    void Start()
    {
        Application.targetFrameRate = 60;
    }
    float fps = 60f;
    void Update()
    {
        // Unscaled delta keeps the reading correct even when the time scale is changed.
        fps = 1f / Time.unscaledDeltaTime;
    }

    public GUIStyle style;
    void OnGUI()
    {
        GUI.Label(new Rect(0, 0, Screen.width, Screen.height), string.Format("{0:F1}", fps), style);
    }
}
