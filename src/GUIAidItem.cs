/*
 * Holds sprite, label and button references for one aid list entry; it has no logic.
 */
using UnityEngine;

public class GUIAidItem : MonoBehaviour
{
    public UISprite iconMain;
    public UISprite iconBack;
    public UILabel lblCardName;
    public UILabel lblSenderName;
    public UILabel lblRecievedCards;
    public UIButton btnSend;
    public UIButton btnRecieve;
}
