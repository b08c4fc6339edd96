/*
 * Holds an inspector control flag and two 2D vectors; it has no behaviour.
 */
using UnityEngine;

public class ControlBehaviour : MonoBehaviour {

    [Header("CONTROL ------------------------------")]
    public bool ControlMe = false;
    public Vector2 Error = new Vector2(0, 0);
    public Vector2 Controled = new Vector2(0, 0);
}
