using UnityEngine;

public class PoliceCarLightAnimation : MonoBehaviour 
{
	public float PhaseDiff;
	public AnimationCurve Curve;
	public float SpeedMltplyr;
	public float AmountMltplyr;
	Light light;
	// Use this for initialization
	void Start () 
	{
		light = GetComponent<Light>();
	}
	
	// Update is called once per frame
	void Update ()
    {
		// PhaseDiff offsets the curve so lights with different values flash out of step.
		light.intensity = Curve.Evaluate((Time.time - PhaseDiff) * SpeedMltplyr) * AmountMltplyr;
	}
}
