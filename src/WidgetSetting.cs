/*
 * Settings screen with three container references; beyond the base widget, it only refreshes its
 * info when data is set.
 */
using UnityEngine;

public class WidgetSetting : MenuWidget
{
    public GameObject objDisplayContainer;
    public GameObject objControlContainer;
    public GameObject objAudioContainer;

    void Start()
    {
        
    }

    void Update()
    {
        base.Update();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        UpdateGUIInfo();
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
    }
}
