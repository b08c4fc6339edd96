/*
 * Animates gold shine sprites: each sprite i takes its alpha and uniform scale from ShineCurves[i]
 * and spins 90 degrees per second.
 */
using UnityEngine;

public class GUIGoldShine : MonoBehaviour
{

    public UISprite[] GoldShines;
    public AnimationCurve[] ShineCurves;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // ShineCurves must have at least as many entries as GoldShines.
        for (int i = 0; i < GoldShines.Length; i++)
        {
            float scl = ShineCurves[i].Evaluate(Time.time);
            GoldShines[i].alpha = scl;
            GoldShines[i].transform.localScale = new Vector3(scl, scl, scl);
            GoldShines[i].transform.Rotate(0, 0, Time.deltaTime * 90);
        }
    }
}
