/*
 * Places this muzzle effect through SpecialEffectManager and can spin and rescale it at random. It
 * sets particle lifetime from distance and plays a random clip.
 */
using UnityEngine;

public class WeaponMuzzle : MonoBehaviour {

	public ParticleSystem EffParticles;
	public AudioClip[] clips;

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	public void Init(Vector3 position, Quaternion rotation, bool rot, float dist)
	{
		GameObject eff = SpecialEffectManager.ShowEffectInit(gameObject, position, rotation);
		if (rot)
		{
			// Random roll and a scale of 0.75 to 1.5 times.
			eff.transform.Rotate(Vector3.forward * Random.Range(0f, 360f), Space.Self);
			eff.transform.localScale *= Random.Range(0.75f, 1.5f);
		}

		if (EffParticles != null)
		{
			ParticleSystem.MainModule main = EffParticles.main;
			// Lifetime is 0.0002 seconds per unit, so a distance of 5000 gives 1 second.
			main.startLifetime = dist * 0.0002f;
		}

		AudioSource aud = GetComponent<AudioSource>();
		// Varies clip, pitch and volume on each shot.
		aud.clip = clips[Random.Range(0, clips.Length)];
		aud.pitch = Random.Range(0.7f, 1.3f);
		aud.volume = Random.Range(0.8f, 1.0f);
		aud.Play();
	}
}
