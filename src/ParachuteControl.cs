/*
 * Leaves its parent on start, then falls 25 units per second, shrinks along z and tilts 10 degrees
 * per second until it is destroyed five seconds later.
 */
using UnityEngine;

public class ParachuteControl : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject, 5);

        transform.parent = null;
    }

    void Update()
    {
        transform.position += new Vector3(0, -25 * Time.deltaTime, 0);
        transform.localScale += new Vector3(0, 0, -0.4f * Time.deltaTime);
        transform.Rotate(new Vector3(10 * Time.deltaTime, 0, 0));
    }
}
