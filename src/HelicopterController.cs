/*
 * Drives one helicopter unit. Initialize picks one body from Skins. DoAI runs each fixed step: it
 * aims and fires at the target, chooses Moving or Standing, eases speed, and animates pitch, roll,
 * yaw and hover height. Update spins the blades and, once the unit is dead, destroys it when the
 * falling body drops below height 1. ShootRocket and ShootTurret share the same AITimer cadence.
 * Kill, which DoEMP also calls, frees the main body to fall under physics. Initialize must run
 * before Update or DoAI, since both read CurrentHelicopter.
 */
using UnityEngine;

public class HelicopterController : GameUnit
{

	/// <summary>
	/// Only ShootRocket updates this, to MissionManager.TotFrames at each launch; turret shots
	/// leave it unchanged.
	/// </summary>
	internal int ShootFrame ;
	/// <summary>
	/// Alternative bodies on this prefab; Initialize leaves only the one at unitData.SkinNo active.
	/// </summary>
	public SingleHelicopter[] Skins ;
	/// <summary>
	/// The active body; every mesh, particle, mount, curve and audio source used below comes from
	/// it.
	/// </summary>
	internal SingleHelicopter CurrentHelicopter ;

	
	//MOVE_STATE
	public enum MOVE_STATE
	{
		Moving,
		Standing,
	}
	
	//MyMoveState
	internal MOVE_STATE MyMoveState ;
	
	/// <summary>
	/// Refreshed each DoAI step; when null, yaw eases back toward the lane heading instead of
	/// tracking a target.
	/// </summary>
	private GameUnit EnemyInSight ;

	/// <summary>
	/// unitData.SkinNo must be a valid index into Skins, or the skin lookup throws.
	/// </summary>
	public void Initialize (int startFrame,CommonDB.UnitData unitData,MissionManager.Team myTeam,int wayLine)
	{
		base.Initialize (startFrame,unitData,myTeam);
		MyMoveState = MOVE_STATE.Moving ;
		
		// Every skin is switched off first, so exactly one body shows whatever state the prefab
		// was saved in.
		foreach (SingleHelicopter singleHelicopter in Skins)
		{
			singleHelicopter.gameObject.SetActive (false) ;
		}
		
		CurrentHelicopter = Skins[unitData.SkinNo] ;
		CurrentHelicopter.gameObject.SetActive (true) ;
		MyWayLine = wayLine ;
		
		ShootFrame = startFrame - 100 ;
		
		// The collision size comes from the chosen skin, so bodies of different sizes are spaced
		// correctly.
		UnitSizeRadius = CurrentHelicopter.UnitSizeRadius ;
		foreach (MovingUnitParticle particle in CurrentHelicopter.Particles)
		{
			particle.gameObject.SetActive (true) ;
			particle.Initialize () ;
		}
		
		// Kill particles stay hidden here; Kill turns them on for a non-EMP death.
		foreach (ParticleSystem particleSys in CurrentHelicopter.KillParticles)
		{
			particleSys.gameObject.SetActive (false) ;
		}
	}
	
	/// <summary>
	/// Runs per rendered frame, so the blade spin scales by Time.deltaTime: 900 degrees per second
	/// around each blade's local forward axis.
	/// </summary>
	private void Update ()
	{
		base.Update () ;
		
		foreach (MovingUnitParticle particle in CurrentHelicopter.Particles)
		{
			// Exhaust emission follows the speed ratio; for example, Speed 25 with MaxSpeed 50
			// gives 0.5.
			particle.Emission = Speed / MaxSpeed ;
		}
		
		foreach (Transform blade in CurrentHelicopter.Blades)
		{
			blade.Rotate (Vector3.forward * 900 * Time.deltaTime,Space.Self) ;
		}
		
		// After Kill the body falls as a rigidbody. The unit is removed only when it nears the
		// ground, and the explosion plays at that spot.
		if (IsDead)
		{
			Vector3 mainBodyPos = CurrentHelicopter.MainBody.position ;
			if (mainBodyPos.y < 1)
			{
				SpecialEffectManager.ShowEffect (SpecialEffectManager.SPEffects.BigExplosion,mainBodyPos) ;
				SpecialEffectManager.ShowEffect (SpecialEffectManager.SPEffects.GroundBlast,mainBodyPos) ;
				Destroy (gameObject) ;
			}
		}
	}
	
	protected override void DoAI ()
	{
		// Outside MissionAction the helicopter neither moves nor fires.
		if (GameManager.GameMode != Game_MODE.MissionAction) return ;
		
		// While EMP frames remain, the icon is swapped and every later step is skipped, including
		// movement and animation.
		if (EMPLastFrame > MissionManager.TotFrames)
		{
			MyRankIcon.IconStat.spriteName = "icon EMP Freeze" ;
			return ;
		}
		
		base.DoAI () ;
		
		float deltaTime = Time.fixedDeltaTime ;
		
		GameUnit BlockingUnit = CheckBlockedByUnit (MyWayLine) ;
		EnemyInSight = FindMovingUnit (MyDbUnitData.Target) ;
		
		bool stopped = false ;
		float deltaZ = 0 ;
		if (EnemyInSight != null)
		{
			// The y of this cross product is signed: its sign says which side the enemy is on, and
			// it nears 0 as the nose lines up (and as the tail does, so a shot also needs the enemy
			// ahead).
			Vector3 crApprch = Vector3.Cross (CurrentHelicopter.MainBody.forward,(EnemyInSight.tranMiddle.position - CurrentHelicopter.MainBody.position)) ;
			// The magnitude is the distance times the sine of the off-axis angle, because forward
			// is unit length. An enemy 100 units away and 5° off gives about 8.7, under 10, so it
			// fires. The same angle at 200 units gives about 17.4, so it holds fire.
			deltaZ = crApprch.y ;
			if (MyDbUnitData.WeaponType == MissionManager.WeaponType.Rocket)
			{
				
				// A positive dot product means the enemy lies in front of the nose, which rules
				// out the tail-aligned case.
				if (Mathf.Abs (deltaZ) < 10 && Vector3.Dot (CurrentHelicopter.MainBody.forward,EnemyInSight.tranMiddle.position - CurrentHelicopter.MainBody.position) > 0)
				{
					ShootRocket (EnemyInSight) ;
				}
				
			}
			else if (MyDbUnitData.WeaponType == MissionManager.WeaponType.Rifle)
			{
				
				if (Mathf.Abs (deltaZ) < 10 && Vector3.Dot (CurrentHelicopter.MainBody.forward,EnemyInSight.tranMiddle.position - CurrentHelicopter.MainBody.position) > 0)
				{
					ShootTurret (EnemyInSight) ;
				}
				
			}
			
			Vector3 distV3 = transform.position - EnemyInSight.transform.position ;
			// 0.49 is 0.7 squared, so the unit halts inside 70% of its range. With Range 300 it
			// stops within 210 units, measured in full 3D.
			if (distV3.sqrMagnitude < MyDbUnitData.Range * MyDbUnitData.Range * .49f)
			{
				stopped = true ;
				ChangeState (MOVE_STATE.Standing) ;
			}
		}
		
		
		OldSpeed = Speed ;
		// DesSpeed is reset every step, so only a clear Moving state sets a nonzero target.
		DesSpeed = 0 ;
		
		// A state switch made here takes effect next step. A unit leaving Standing keeps DesSpeed
		// 0 for this step.
		switch (MyMoveState)
		{
			case MOVE_STATE.Moving:
				if (BlockingUnit != null)
				{
					ChangeState (MOVE_STATE.Standing) ;
				}
				else
				{
					DesSpeed = MaxSpeed ;
				}
				break ;
			
			case MOVE_STATE.Standing:
				// The in-range stop keeps the unit standing even when no unit blocks the lane.
				if (BlockingUnit == null && !stopped)
				{
					ChangeState (MOVE_STATE.Moving) ;
				}
				else
				{
					DesSpeed = 0 ;
				}
				break ;
		}
		 
		// Min caps only speeding up, at 5 units per second per second. Slowing is uncapped and
		// decays with the gap: with deltaTime 0.02, Speed 40 toward 0 drops to 39.2 in one step.
		Speed += Mathf.Min (5,(DesSpeed - Speed)) * deltaTime ;
		
		Vector3 bodyEuler = CurrentHelicopter.MainBody.localEulerAngles ;
		
		//Pitch
		bodyEuler.x = Speed * 0.5f ;
		// Roll follows curvRoll, sampled over frame time: RollAdjust.x sets the sampling rate and
		// RollAdjust.y scales the output into degrees.
		bodyEuler.z = CurrentHelicopter.curvRoll.Evaluate (MissionManager.TotFrames * 0.025f * CurrentHelicopter.RollAdjust.x) * CurrentHelicopter.RollAdjust.y ;
		
		//Yaw
		if (EnemyInSight == null)
		{
			// With no target, yaw eases toward LTR * 2 - 1 degrees, wrapped into 0–360. LTR 0
			// gives -1, which becomes 359.
			float lerpYTo = LTR * 2 - 1 ;
			if (lerpYTo < 0) lerpYTo += 360 ;
			bodyEuler.y = Mathf.LerpAngle (bodyEuler.y,lerpYTo,deltaTime) ;
		}
		else
		{
			// The cross product's y is positive when the enemy is to the right, and raising euler
			// y yaws right, so the nose turns toward the enemy. The turn is capped at 50 degrees
			// per second.
			bodyEuler.y += Mathf.Clamp (deltaZ,-5,5) * deltaTime * 10 ;
		}
		
		CurrentHelicopter.MainBody.localEulerAngles = bodyEuler ;
		
		//Height
		Vector3 MainBodyLocalPos = CurrentHelicopter.MainBody.localPosition ;
		// The hover bob uses the same scheme as roll: YNoiseAdjust.x sets the curve's sampling
		// rate and YNoiseAdjust.y its height.
		MainBodyLocalPos.y = CurrentHelicopter.curvYNoise.Evaluate (MissionManager.TotFrames * 0.025f * CurrentHelicopter.YNoiseAdjust.x) * CurrentHelicopter.YNoiseAdjust.y ;
		CurrentHelicopter.MainBody.localPosition = MainBodyLocalPos ;
		
		// The root moves along its own forward axis. Yaw is applied only to the child MainBody, so
		// turning to aim does not steer the path.
		transform.Translate (transform.forward * Speed * deltaTime,Space.World) ;
		
	}
	
	/// <summary>
	/// Only records the new state; DoAI reads it on its next step.
	/// </summary>
	private void ChangeState (MOVE_STATE newState)
	{
		MyMoveState = newState ;
		switch (MyMoveState)
		{
			case MOVE_STATE.Moving:
				
				break ;
			
			case MOVE_STATE.Standing:
				
				break ;
		}
	}
	
	public void ShootRocket (GameUnit oppUnit)
	{
		// A shot needs AITimer to be a multiple of ROF, inside a magazine-length block whose index
		// is a multiple of Reload. With ROF 10, Magazine 3 and Reload 2, shots fall at 0, 10 and
		// 20, then 30–59 stay silent, and 60–89 fire again.
		if (AITimer % MyDbUnitData.ROF == 0 && (AITimer / (MyDbUnitData.ROF * MyDbUnitData.Magazine)) % MyDbUnitData.Reload == 0)
		{
			
			//BaseShot (Fire Particle)
			base.Shoot (oppUnit) ;
			
			// Cycles through the rocket mounts; the first shot uses index ShootPosIdx + 1.
			ShootPosIdx = (ShootPosIdx + 1) % CurrentHelicopter.RocketPoses.Length ;
			Transform rocketPos = CurrentHelicopter.RocketPoses[ShootPosIdx] ;
			// The missile is aimed from the mount at the target's root position.
			Quaternion rocketRot = Quaternion.LookRotation (oppUnit.transform.position - rocketPos.position) ;
			
			// The missile carries the damage and the opposing team's units, so damage is dealt
			// when it arrives rather than here.
			SpecialEffectManager.LaunchMissile ((BonusAttackMltp * MyDbUnitData.Attack),OtherTeamUnits,rocketPos.position,rocketRot);
			// The last argument is the horizontal x distance to the target.
			SpecialEffectManager.ShowEffect (SpecialEffectManager.SPEffects.RPGMuzzle,rocketPos.position,rocketPos.rotation,Mathf.Abs (transform.position.x - oppUnit.transform.position.x)) ;
			ShootFrame = MissionManager.TotFrames ;
		}
	}
	
	/// <summary>
	/// Hitscan fire: damage lands at once, with no projectile.
	/// </summary>
	public void ShootTurret (GameUnit oppUnit)
	{
		if (AITimer % MyDbUnitData.ROF == 0 && (AITimer / (MyDbUnitData.ROF * MyDbUnitData.Magazine)) % MyDbUnitData.Reload == 0)
		{
			
			//BaseShot (Fire Particle)
			base.Shoot (oppUnit) ;
			
			ShootPosIdx = (ShootPosIdx + 1) % CurrentHelicopter.TurretPoses.Length ;
			Transform turretPos = CurrentHelicopter.TurretPoses[ShootPosIdx] ;
			SpecialEffectManager.ShowEffect (SpecialEffectManager.SPEffects.RifleMuzzle,turretPos.position,turretPos.rotation,Mathf.Abs (transform.position.x - oppUnit.transform.position.x)) ;
			
			oppUnit.ApplyDamage (BonusAttackMltp * MyDbUnitData.Attack) ;
			if (oppUnit.MyDbUnitData.UnitType == MissionManager.UnitType.Vehicle)
			{
				// Random.Range with int arguments excludes the upper bound, so one in three
				// vehicle hits shows a ricochet.
				if (Random.Range (0,3) == 0)
				{
					Vector3 heliToOppos = (oppUnit.tranMiddle.position - turretPos.position).normalized ;
					// The ray starts 100 units short of the target's middle and runs 200 units, so
					// it can hit the target's surface from the shooter's side; the first collider
					// hit places the spark.
					Ray impactRay = new Ray (oppUnit.tranMiddle.position - heliToOppos * 100,heliToOppos) ;
					RaycastHit impactHit ;
					if (Physics.Raycast (impactRay,out impactHit,200))
					{
						SpecialEffectManager.ShowEffect (SpecialEffectManager.SPEffects.Ricochet,impactHit.point,turretPos.rotation) ;
					}
				}
			}
			
		}
	}
	
	protected override void Activate ()
	{
		base.Activate () ;
		CurrentHelicopter.AudActive.Play () ;
	}
	
	/// <summary>
	/// base.DoEMP runs first, so Kill's EMPLastFrame test sees its effect. An EMP downs a
	/// helicopter outright.
	/// </summary>
	public override void DoEMP (int frames)
	{
		base.DoEMP (frames) ;
		Kill () ;
	}
	
	public override void Kill ()
	{ 
		base.Kill () ;
		
		bool isEmp = false ;
		// An EMP death is silent: no explosion, no darkening, and the blades and particles are
		// left as they are.
		if (EMPLastFrame >= MissionManager.TotFrames) isEmp = true ;
		
		if (!isEmp)
		{
			SpecialEffectManager.ShowEffect (SpecialEffectManager.SPEffects.BigExplosion,transform.position,transform.rotation) ;
		}
		
		if (CurrentHelicopter.MainBody != null)
		{
			if (!isEmp)
			{
				// Renderer.material returns a per-renderer instance, so only this wreck turns dark
				// grey.
				Material MainBodyMat = CurrentHelicopter.MainBody.GetComponent<MeshRenderer> ().material ;
				MainBodyMat.color = new Color (0.2f,0.2f,0.2f) ;
			}
			Rigidbody rBody = CurrentHelicopter.MainBody.GetComponent<Rigidbody> () ;
			// Once the body is non-kinematic it falls under physics; Update's y < 1 check then
			// removes the unit.
			rBody.isKinematic = false ;
			// The spin is mostly yaw: y is 2 to 6 rad/s, while x and z are each -2 to 2.
			rBody.angularVelocity = new Vector3 (Random.Range (-1f,1f),Random.Range (1f,3f),Random.Range (-1f,1f)) * 2 ;
			CurrentHelicopter.MainBody.GetComponent<Collider> ().enabled = false ;
		}
		
		if (!isEmp)
		{
			foreach (Transform blade in CurrentHelicopter.Blades)
			{
				blade.gameObject.SetActive (false) ;
			}
		
			foreach (MovingUnitParticle particle in CurrentHelicopter.Particles)
			{
				particle.gameObject.SetActive (false) ;
			}
		
			foreach (ParticleSystem particleSys in CurrentHelicopter.KillParticles)
			{
				particleSys.gameObject.SetActive (true) ;
			}
		}
	}
}
