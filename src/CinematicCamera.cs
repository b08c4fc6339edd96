using UnityEngine;

public class CinematicCamera : MonoBehaviour
{
    public Transform Target = null;

    public AnimationCurve YPos;

    public AnimationCurve Zoom;


    Camera MyCam;

    // Use this for initialization
    void Start()
    {
        MyCam = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        // Target must be assigned, or LookAt throws.
        transform.LookAt(Target);
    }
}
