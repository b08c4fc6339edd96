/*
 * Inspector data for a bomb: its effect type and main audio clip.
 */
using UnityEngine;

public class SingleBomb : MonoBehaviour
{
	public SpecialEffectManager.SPEffects BombEffect ;
	
	//clipMain
	public AudioClip clipMain ;
}
