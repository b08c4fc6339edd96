/*
 * Flips a chest card as Percent goes from 0 to 1. The Y rotation turns from -180 to 0 degrees. The
 * front icon is hidden between 0.5 and 0.65 and the effect is shown above 0.85. Below 0.01 both
 * are reset.
 */
using UnityEngine;

public class GUIOpenChestCard : MonoBehaviour {

	public UILabel lblName;
	public UILabel lblCount;
	public UISprite iconMain;
	public UISprite iconFront;
	public UISprite iconBack;
	public GameObject objEffect;

	public AnimationCurve curvScale;
	public Vector2 AdjScale;

	private float _Percent;
	public float Percent {
		get { return _Percent; }
		set { 
			_Percent = value;
			if(_Percent < 0.01f) {
				objEffect.gameObject.SetActive(false);
				iconFront.gameObject.SetActive(true);
			}
			if(_Percent >= 0.5f && _Percent <= 0.65f && iconFront.gameObject.activeInHierarchy)
				iconFront.gameObject.SetActive(false);
			if(_Percent > 0.85f && _Percent <= 1f && !objEffect.gameObject.activeInHierarchy)
				objEffect.gameObject.SetActive(true);
			transform.localEulerAngles = new Vector3(0, 180 * (_Percent - 1), 0);
		}
	}

	void Update() {

		// Adding the local x to the curve time shifts each card's pulse phase by its horizontal
		// position.
		transform.localScale = new Vector3(1, 1, 1) * (1 + ( curvScale.Evaluate(Time.time * AdjScale.x + transform.localPosition.x) * AdjScale.y ));

	}
}
