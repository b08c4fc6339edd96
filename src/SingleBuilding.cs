/*
 * Holds a building's effect objects, and in Awake wraps clipActive in an AudioSource that plays
 * only when asked.
 */
using UnityEngine;

public class SingleBuilding : MonoBehaviour
{

	//Effects
	public GameObject[] Effects ;
	
	//clipActive
	public AudioClip clipActive ;
	
	//AudActive
	internal AudioSource AudActive ;

	private void Awake ()
	{
		AudActive = gameObject.AddComponent <AudioSource>() ;
		AudActive.playOnAwake = false ;
		AudActive.clip = clipActive ;
	}
}
