/*
 * Holds references to a kind icon and an amount label for other code to fill.
 */
using UnityEngine;

public class GUISpinWheelContainer : MonoBehaviour
{
    public UISprite iconKind;
    public UILabel lblAmount;

}
