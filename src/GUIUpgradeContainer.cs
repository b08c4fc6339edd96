/*
 * Holds references to the widgets of an upgrade row for one KIND: labels, two upgrade buttons,
 * price icons, and continuous and discrete progress displays.
 */
using UnityEngine;

public class GUIUpgradeContainer : MonoBehaviour
{
    public enum KIND { Speed, Torque, Control, Brake }
    public KIND MyKind;

    public UILabel lblMain;
    public UIButton btnUpgrade, btnUpgradeMax;
    public UILabel lblUpgradePrice;
    public UILabel lblUpgradeLevel;
    public UISprite iconOil;
    public UISprite iconGold;

    public UIProgressBar prgContinues, prgContinuesBack, prgContinuesBacker;
    public GUIDiscreetPrg prgDiscreet;

    void Start()
    {

    }

    public void UpdateGUIInfo()
    {

    }
}
