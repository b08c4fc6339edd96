/*
 * Profile popup: SetData fills the name, an ID built from GameClient.MainNo, the trophy count and
 * a level derived from XP through XPToLevel. Its buttons open the change-name, invite-code and
 * save/restore popups.
 */
using UnityEngine;

public class WidgetClientProperties : MenuWidget
{
    public UISprite iconAvatar;
    public UILabel lblClientName;
    public UILabel lblClientID;
    public UILabel lblLevel;
    public UILabel lblTrophy;
    
    UIWidget Container;

    // Use this for initialization
    void Start ()
    {
        Container = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    // Update is called once per frame
    void Update ()
    {
        base.Update();
        Container.alpha = ShowPercent;
    }

	protected override void SetData (string serializedData)
	{
		base.SetData (serializedData);

        GameClient Client = GameManager.Client;

        lblClientName.text = GUIManager.LangFix(Client.name);
        // The ID comes from the static MainNo, not from the Client instance read above.
        lblClientID.text =  GameClient.ClientNoToInvID(GameClient.MainNo);
        lblTrophy.text = string.Format(GameDic.tr(Dic.my_trophy_2), (int)Client.trophy);
        // Level is not stored; it is recomputed from total XP each time the popup opens.
        lblLevel.text = string.Format(GameDic.tr(Dic.my_level), CommonDB.XPToLevel(Client.xp));

        UpdateGUIInfo();
    }

    public override void UpdateGUIInfo ()
    {
        base.UpdateGUIInfo ();
    }

    public void btnChangeName_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.ChangeName, string.Empty);
    }
    public void btnInviteFriend_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.InviteCode, string.Empty);
    }

    public void btnChangeAvatar_Clicked(byte newAvatarIdx)
	{
    }
    public void btnManualRecovery_Clicked()
    {
        GUIManager.ShowPopupMessage(POPUP.SaveRestore, string.Empty);
    }
}
