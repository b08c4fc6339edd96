using UnityEngine;

public class GUIUpgradeBotEffect : MonoBehaviour {
    public AnimationCurve Curve;
	public float Speed;
	public float Amount;
	public UISprite Radar;
	private float InitX;
	
	// Use this for initialization
	void Start () {
		InitX = Radar.transform.localPosition.x;
	}
	
	// Update is called once per frame
	void Update () {
		// X stays at its start, Y follows the curve, Z is set to 0.
		Radar.transform.localPosition = new Vector3(InitX, Amount * Curve.Evaluate(Time.time * Speed),0);
	}
}
