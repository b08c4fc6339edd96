/*
 * Per-skin helicopter parts and tuning values that HelicopterController reads. Awake builds two
 * AudioSources: a one-shot activation sound, and a fully 3D looping engine with Doppler off.
 */
using UnityEngine;

public class SingleHelicopter : MonoBehaviour {


	//Blades
	public Transform[] Blades ;
	
	//MainBody
	public Transform MainBody ;
	
	//clipActive
	public AudioClip clipActive ;
	
	//clipEngine
	public AudioClip clipEngine ;
	
	//RollAdjust
	public Vector2 RollAdjust ;
	/// <summary>
	/// Sampled over frame time in HelicopterController: RollAdjust.x scales the sampling rate and
	/// RollAdjust.y scales the result into roll degrees.
	/// </summary>
	public AnimationCurve curvRoll ;
	
	//YNoiseAdjust
	public Vector2 YNoiseAdjust ;
	public AnimationCurve curvYNoise ;
	
	//Particles
	public MovingUnitParticle[] Particles ;
	
	//KillParticles
	public ParticleSystem[] KillParticles ;
	//TurretPoses
	public Transform[] TurretPoses ;
	//RocketPoses
	public Transform[] RocketPoses ;
	
	//UnitSizeRadius
	public float UnitSizeRadius = 50 ;
	
	//AudActive
	internal AudioSource AudActive ;
	//AudEngine
	internal AudioSource AudEngine ;

	
	private void Awake ()
	{
		AudActive = gameObject.AddComponent <AudioSource>() ;
		AudEngine = gameObject.AddComponent <AudioSource>() ;

		AudActive.playOnAwake = false ;
		AudEngine.playOnAwake = false ;

		AudActive.clip = clipActive ;
		AudEngine.clip = clipEngine ;
		
		
		// The engine starts at volume 1 in Awake. Loop is set right after Play, before the first
		// frame.
		AudEngine.Play () ;
		AudEngine.loop = true;
		AudEngine.volume = 1;
		AudEngine.dopplerLevel = 0;
		AudEngine.spatialBlend = 1f ;
		AudEngine.rolloffMode = AudioRolloffMode.Logarithmic ;
		AudEngine.minDistance = 500 ;
		AudEngine.maxDistance = 650 ;
		
	}
}
