/*
 * Holds colors set on a scene object, which other code reads through the static Me that Awake
 * sets. Fields with an initializer start white, or green and red for the online status, until the
 * Inspector changes them.
 */
using UnityEngine;

//*****************************************************************************
// GameColors
//*****************************************************************************
public class GameColors : MonoBehaviour {
    public static GameColors Me;
    //*****************************************************************************
    void Awake() {
        Me = this;
    }

    public Color PlayerFlag;
    public Color OpponentFlag;

    public Color EnoughGold;
    public Color NotEnoughGold;

    public Color BottomButtonDefault = Color.white;
    public Color BottomButtonToggled = Color.white;

    public Color TopTabDefault = Color.white;
    public Color TopTabToggled = Color.white;

    public Color ButtonDefault = Color.white;
    public Color ButtonToggled = Color.white;
   
    public Color Online = Color.green;
    public Color OffLine = Color.red;
}
