/*
 * A component whose per-frame Update method has an empty body.
 */
using UnityEngine;

public class BillboardClouds : MonoBehaviour 
{
	void Update ()
    {
	
	}
}
