/*
 * Gives MissionAssets.ResetFromDB the shield's Left and Right objects, one of which it hides by
 * host status.
 */
using UnityEngine;

public class MissionShield : MonoBehaviour
{
    public GameObject Left;
    public GameObject Right;
}
