/*
 * Slides a shine sprite sideways along a curve over time, keeping the height it started at and
 * forcing z to zero.
 */
using UnityEngine;

public class GUIButtonShine : MonoBehaviour
{
    public AnimationCurve Curve;
    public float Speed;
    public float Amount;
    public UISprite ShineSprite;

    private float InitY;
    void Start()
    {
        InitY = ShineSprite.transform.localPosition.y;
    }

    void Update()
    {
        ShineSprite.transform.localPosition = new Vector3(Amount * Curve.Evaluate(Time.time * Speed), InitY, 0);
    }
}
