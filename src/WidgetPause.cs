/*
 * Pause menu: while it is enabled, game time is frozen (Time.timeScale 0), and it is restored to 1
 * when the menu is disabled, except while the splash screen is up. Resume closes the menu, Restart
 * restarts the mission and Exit goes to the mission loader with "MainBase".
 */
using UnityEngine;

public class WidgetPause : MenuWidget
{
    UIWidget MainContainer;

    UnityStandardAssets.ImageEffects.BlurOptimized BlurEffect;

    void Start()
    {
        MainContainer = transform.Find("Main Container").GetComponent<UIWidget>();    
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
    }

    void OnEnable()
    {
        // The splash-screen check leaves the time scale alone during startup.
        if (GameManager.IsOnSplashScreen == false)
            Time.timeScale = 0;
        
    }

    void OnDisable()
    {
        if (GameManager.IsOnSplashScreen == false)
            Time.timeScale = 1;
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
    }
    
    public void btnResume_Clicked()
    {
        GUIManager.GoBacK();
    }

    public void btnRestart_Clicked()
    {
        MissionManager.RestartMission();
    }

    public void btnExit_Clicked()
    {
        GUIManager.GoToSection(SECTION.LoadMission, "MainBase");
    }

    void Update()
    {
        base.Update();
        MainContainer.alpha = ShowPercent;

        // Refreshes only when the base class's UpdateOnSecond flag is set, not every frame.
        if(UpdateOnSecond)
        {
            UpdateGUIInfo();
        }
    }
}
