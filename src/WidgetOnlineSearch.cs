/*
 * Shows a waiting screen while an opponent is looked for: SetData shows the waiting object, plays
 * the AudioSource on the same GameObject and schedules StartAIMatch, which asks PacketManager to
 * find an opponent.
 */
using UnityEngine;

// ================================================================================
public class WidgetOnlineSearch : MenuWidget
{
    private UIWidget Container;
    public GameObject objWaiting;
    
    // ================================================================================
    void Start()
    {
        Container = transform.Find("Center Container").GetComponent<UIWidget>();
    }
    // ================================================================================
    void Update()
    {
        base.Update();
        Container.alpha = ShowPercent;
        
    }
    // ================================================================================
    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        objWaiting.SetActive(true);
        // Expects an AudioSource already on this GameObject; without one GetComponent returns null
        // and Play throws.
        this.GetComponent<AudioSource>().Play();
        // Waits between half a second and three seconds before requesting an opponent; Hide cancels
        // the request.
        Invoke("StartAIMatch", Random.Range(0.5f, 3));
    }
    // ================================================================================
    public override void Hide()
    {
        CancelInvoke("StartAIMatch");
        base.Hide();
    }
    // ================================================================================
    void StartAIMatch()
    { 
        // Reached only by name through Invoke, so renaming it means changing the strings in
        // SetData and Hide too.
        PacketManager.MissionOnlineFindOpp();
    }
    // ================================================================================
    public void btnClose_Clicked()
    {
        GUIManager.GoBacK();
    }
    // ================================================================================
}
