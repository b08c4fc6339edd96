using UnityEngine;

/// <summary>
/// The class name differs from the file name.
/// </summary>
public class MovingTransparent : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
