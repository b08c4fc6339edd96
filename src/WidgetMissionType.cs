/*
 * Mission-type menu: Update fades the center container with ShowPercent, and the campaign button
 * leads to mission selection.
 */
using UnityEngine;

// ================================================================================
public class WidgetMissionType : MenuWidget
{
    private UIWidget CenterContainer;

    public UIButton btnOnline;
    public GameObject objLock;
    public UILabel lblLockTitle;
    public UILabel lblLockMain;

    // ================================================================================
    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }
    // ================================================================================
    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        UpdateGUIInfo();
    }
    // ================================================================================
    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
        
    }
    // ================================================================================
    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
    // ================================================================================
    public void btnOnline_Clicked()
    {
    }
    // ================================================================================
    public void btnCampain_Clicked()
    {
        // Opens SelectMission with empty data and then calls GoBacK straight after, in that order.
        GUIManager.GoToSection(SECTION.SelectMission, string.Empty);
        GUIManager.GoBacK();
    }
    // ================================================================================

}
