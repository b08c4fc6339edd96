/*
 * Inspector data for one vehicle skin: its parts, mounts, curves, particles and clips. Awake
 * prepares runtime state: it records the head's start position, initializes the movement
 * particles, takes a per-instance chain material, builds two AudioSources and silences the fire
 * emitters. The engine loops from Awake at volume 0. Head, ChainRenderer and Fire1 are
 * null-checked, so they may be left unassigned.
 */
using UnityEngine;

public class SingleVehicle : MonoBehaviour {

	#region VARIABLES
	//clipActive	//		clipEngine
	public AudioClip clipActive,clipEngine ;
	
	#region DEFINITIONS
	#region TANK
	//MainBody		//		Head		//	Turret		// HeavyArtillaryHead
	public Transform MainBody,Head,Turret,HeavyArtillaryHead ;
	
	
	#region HEAD
	//WheelsAndChains
	public Transform[] WheelsAndChains ;
	#endregion
	
	#region TURRET
	//TurretPoses
	public Transform[] TurretPoses ;
	
	//RocketPos
	public Transform[] RocketPoses ;

	//Height
	public float Height = 70 ;
	
	//ArtillaryPos
	public Transform TankShotPos ;

	public Transform ArtillaryPosMain,ArtillaryPos1,ArtillaryPos2 ;
	//WeaponKick
	public float WeaponKick = 1 ;
	
	//MainWeaponEffect
	public SpecialEffectManager.SPEffects MainWeaponEffect = SpecialEffectManager.SPEffects.TankShotMuzzle ;
	
	//curvArtillary
	public AnimationCurve curvArtillary ;
	
	//curvHead
	public AnimationCurve curvHead ;
	#endregion
	
	#region RocketLauncher
	//curvMainBody
	public AnimationCurve curvMainBody ;
	#endregion

	#endregion
	
	#region VEHICLE
	//RearWheels
	public Transform RearWheels ;
	//FRWheel		//		FLWheel
	public Transform FRWheel,FLWheel ;
	#endregion
	//UnitSizeRadius
	public float UnitSizeRadius = 50 ;
	//AltTextures
	public Texture[] AltTextures ;
	#endregion
	
	#region PARTICLES
	//Particles
	public MovingUnitParticle[] Particles ;
	
	//KillParticles
	public ParticleSystem[] KillParticles ;
	
	//ChainRenderer
	public MeshRenderer ChainRenderer ;
	
	//ChainMaterial
	internal Material ChainMaterial ;
	#endregion
	
	#region AUDIO
	
	//AudActive
	internal AudioSource AudActive ;
	//AudEngine
	internal AudioSource AudEngine ;
	#endregion
	
	#region frame
	//Fire
	public ParticleSystem Fire1,Fire2 ;
	//FireEm
	public ParticleSystem.EmissionModule FireEm1,FireEm2 ;
	#endregion


	#region INIT
	/// <summary>
	/// Recorded in Awake before anything moves the head; it stays zero when Head is unset.
	/// </summary>
	internal Vector3 InitHeadLocalPos ;
	private void Awake ()
	{
		if (Head != null) InitHeadLocalPos = Head.localPosition ;
		
		//Initialize Unit Particles
		foreach (MovingUnitParticle mp in Particles)
		{
			mp.Initialize () ;
		}
		
		ChainMaterial = null ;
		// Renderer.material returns a per-renderer instance, so changes to the chain material
		// affect only this vehicle.
		if (ChainRenderer != null) ChainMaterial = ChainRenderer.material ;
		
		
		AudActive = gameObject.AddComponent <AudioSource>() ;
		AudEngine = gameObject.AddComponent <AudioSource>() ;
		
		AudActive.playOnAwake = false ;
		AudEngine.playOnAwake = false ;
		
		AudActive.clip = clipActive ;
		AudEngine.clip = clipEngine ;

		AudEngine.Play () ;
		AudEngine.loop = true;
		// The engine plays from the start but silently, until something raises its volume.
		AudEngine.volume = 0;
		AudEngine.dopplerLevel = 0;
		AudEngine.spatialBlend = 1f ;
		AudEngine.rolloffMode = AudioRolloffMode.Logarithmic ;
		AudEngine.minDistance = 500 ;
		AudEngine.maxDistance = 650 ;
		
		// Only Fire1 is checked, so Fire2 must be assigned whenever Fire1 is.
		if (Fire1 != null)
		{
			FireEm1 = Fire1.emission ;
			FireEm2 = Fire2.emission ;
			// Setting rateOverTime through an EmissionModule writes to its particle system, so
			// both fires stay off until the rate is raised.
			FireEm1.rateOverTime = 0 ;
			FireEm2.rateOverTime = 0 ;
		}

	}
	#endregion
	#endregion
}
