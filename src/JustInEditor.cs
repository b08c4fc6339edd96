using UnityEngine;

/// <summary>
/// Removes its object at play start, so the object only shows while editing.
/// </summary>
public class JustInEditor : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Destroy(this.gameObject);
    }
}
