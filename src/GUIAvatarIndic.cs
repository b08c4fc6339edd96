/*
 * Marks the chosen avatar by moving to the clicked avatar's position and keeping its index.
 */
using UnityEngine;

public class GUIAvatarIndic : MonoBehaviour
{
    public int Index;

    public void SetIndex(Vector3 position, int index)
    {
        transform.position = position;
        Index = index;
    }
}
