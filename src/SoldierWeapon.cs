/*
 * Inspector data for a soldier weapon: its muzzle point and shot effect.
 */
using UnityEngine;

public class SoldierWeapon : MonoBehaviour
{
	public Transform MuzzlePos ;
	public SpecialEffectManager.SPEffects ShootEffect ;
}
