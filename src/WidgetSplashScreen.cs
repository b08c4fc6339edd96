/*
 * Loading screen with a progress bar and a random tip of the day. The panel fades with
 * ShowPercent, the logo fades out from the first frame, and the black backdrop starts fading
 * FadeStart seconds after Start.
 */
using UnityEngine;

public class WidgetSplashScreen : MenuWidget
{
    public UILabel lblUserVersion;
    public UIProgressBar progress;
    public UILabel lblTipOfTheDay;
    public UISprite BlackBack;
    public UITexture Logo;
    public float FadeStart;
    public float FadeSpeed;

    UIPanel MyPanel;
    /// <summary>
    /// Starts at 1000 so that, before Start sets the real time, the backdrop fade cannot begin
    /// while Time.time is below 1000 + FadeStart.
    /// </summary>
    float StartTime = 1000;

    void Start()
    {
        gameObject.SetActive(true);
        MyPanel = GetComponent<UIPanel>();
        lblTipOfTheDay.text = CommonDB.TipOfTheDays[Random.Range(0, CommonDB.TipOfTheDays.Length)];
        StartTime = Time.time;
    }
    
    public void SetPercent(float percent) 
    {
        // Clamps to 0.01..100: 0 becomes 0.01 and 150 becomes 100.
        progress.value = Mathf.Min(Mathf.Max(0.01f, percent), 100);
    }

    void Update()
    {
        base.Update();
        MyPanel.alpha = ShowPercent;
        // Alpha drops by FadeSpeed per second and stops at 0.
        Logo.alpha = Mathf.Max(Logo.alpha - FadeSpeed * Time.deltaTime, 0);
        if (Time.time > FadeStart + StartTime)
        {
            BlackBack.alpha = Mathf.Max(BlackBack.alpha - FadeSpeed * Time.deltaTime, 0);
        }
    }
}
