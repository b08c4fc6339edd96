using UnityEngine;

public class MissileTrail : MonoBehaviour
{
    Material matMain;

    public Color colMain = Color.white;

    // Use this for initialization
    void Start()
    {
        matMain = GetComponent<TrailRenderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        // Alpha drops by 0.3 per second, so it goes from 1 to 0 in about 3.3 s and then below 0.
        colMain.a -= (Time.deltaTime * 0.3f);
        matMain.color = colMain;
    }
}
