#region Using

using UnityEngine;

#endregion

/// <summary>
/// Invite screen: shows the player's own invite code and the gold paid for a redeemed invite.
/// </summary>
public class WidgetInviteCode : MenuWidget
{
    public UILabel lblMyCode;

    public UILabel lblInput;

    public UILabel lblMainContent;

    private UIWidget CenterContainer;

    #region MAIN

    /// <summary>
    ///     Message sent by Unity on game started
    /// </summary>
    private void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // The code shown is derived from the client number by ClientNoToInvID.
        lblMyCode.text = GameClient.ClientNoToInvID(GameClient.MainNo);
        lblMainContent.text = string.Format(GameDic.tr(Dic.inv_main_content), CommonDB.InviteRedeemGold);
    }

    #endregion

    #region Button Touches

    public void btnInviteFriend_Clicked()
    {
    }

    public void btnRedeem_Clicked()
    {
        // The trimmed input is redeemed as a friend's invite code, then the screen closes.
        var inviteCode = lblInput.text;
        inviteCode = inviteCode.Replace("\n", "");
        inviteCode = inviteCode.Trim();

        PacketManager.ShopInvRedeem(GameClient.InvID2ClientNo(inviteCode));
        GUIManager.GoBacK();
    }

    #endregion

    #region MainUpdate

    /// <summary>
    ///     Update is called once per frame.
    /// </summary>
    private void Update()
    {
        base.Update();

        CenterContainer.alpha = ShowPercent;
    }

    #endregion
}
