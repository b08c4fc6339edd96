/*
 * Shows the player's own code (GameClient.MainUsername) and restores an account from a code typed
 * as "id-key". A code that cannot be parsed or resolved shows a one-second toast instead of being
 * sent.
 */
using System;
using UnityEngine;

public class WidgetSaveRestore : MenuWidget
{
    public UILabel lblMyCode;
    public UILabel lblInput;
    
    UIWidget CenterContainer;

    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        lblMyCode.text = string.Format("{0}", GameClient.MainUsername);
    }

    public void btnRestore_Clicked()
    {
        int ClientNo = -1;
        int Key = -1;

        try
        {
            string ClientInvID = lblInput.text.Trim();
            // The text is split on '-': the first part is lower-cased and turned into a client
            // number, and the second part is parsed as the key. For example "Ab3-1234" gives
            // InvID2ClientNo("ab3") and key 1234. A missing dash, a non-numeric key or a client
            // number of -1 all end in the catch.
            ClientNo = GameClient.InvID2ClientNo(ClientInvID.Split('-')[0].ToLower());
            Key = int.Parse(ClientInvID.Split('-')[1]);
            if (ClientNo == -1) throw new Exception();
            PacketManager.ClientRestore(ClientNo, Key);
        }
        catch (Exception)
        {
            GUIManager.ShowToast(GameDic.tr(Dic.restore_incorrect_id), 1f);
        }
        
    }

    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
}
