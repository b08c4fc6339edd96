/*
 * Spins the object by RotAmount degrees every IntervalTime seconds while it is enabled.
 */
using UnityEngine;
using System.Collections;

public class GUIWaiting : MonoBehaviour {
	
	public float IntervalTime = 0.5f;
	public float RotAmount = 45;

	void Start()
	{

	}

	void OnEnable() {		
	
		// Starts the loop on each enable; Unity stops a behaviour's coroutines when its object is
		// deactivated.
		StartCoroutine("Timer");

	}

	IEnumerator Timer() {

		while(true) {

			transform.Rotate(0, 0, RotAmount);
			yield return new WaitForSeconds(IntervalTime);

		}

	}
}
