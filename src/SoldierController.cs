/*
 * Runs a squad of one to three SingleSoldier figures as one unit. DoAI, each fixed step, finds
 * blockers and a target, shoots, picks Walking or Standing, eases speed and sets engine volume
 * from it. LateUpdate aims every soldier's spine at the target and adds stance tilt and weapon
 * kick. ApplyDamage removes soldiers as health falls past 70%, 35% and 0. Soldiers is shared
 * state: Initialize trims it when Count is 1, KillOneMember shrinks it from the end, and shooting,
 * blood and jump checks read it.
 */
using UnityEngine;


public class SoldierController : GameUnit
{

	#region VARIABLES
	
	//MOVE_STATE
	public enum MOVE_STATE
	{
		Walking,
		Standing,
		Dying,
	}
	
	//clipActive	//		clipEngine
	public AudioClip clipActive,clipEngine ;
	//MyMoveState
	internal MOVE_STATE MyMoveState ;
	
	/// <summary>
	/// Also read by LateUpdate, which aims the spines at it or straight ahead when it is null.
	/// </summary>
	private GameUnit EnemyInSight ;
	
	//EnemyBlock
	private Transform BlockingShield ;
	private GameUnit BlockingUnit ;
	
	//RocketPos
	public Transform RocketPos ;
	
	//Soldiers
	public SingleSoldier[] Soldiers ;
	
	//SpineAdjust
	public Vector3 SpineAdjustStand,SpineAdjustSit,SpineAdjustWalking ;
	/// <summary>
	/// The current euler offset, eased each frame toward the target for the present state.
	/// </summary>
	private Vector3 SpineAdjust ;
	
	#region AUDIO
	
	//AudActive
	internal AudioSource AudActive ;
	//AudEngine
	internal AudioSource AudEngine ;
	#endregion
	
	#region Animation
	//curvWeaponKick
	public AnimationCurve curvWeaponKick ;
	#endregion
	#endregion
	

	
	#region INIT
	/// <summary>
	/// Same audio setup as the vehicles, except the engine's minDistance is 100.
	/// </summary>
	private void Awake ()
	{
		AudActive = gameObject.AddComponent <AudioSource>() ;
		AudEngine = gameObject.AddComponent <AudioSource>() ;
		AudActive.playOnAwake = false ;
		AudEngine.playOnAwake = false ;
		AudActive.clip = clipActive ;
		AudEngine.clip = clipEngine ;
		AudEngine.loop = true;
		AudEngine.volume = 0;
		AudEngine.Play () ;
		AudEngine.dopplerLevel = 0;
		AudEngine.spatialBlend = 1f ;
		AudEngine.rolloffMode = AudioRolloffMode.Logarithmic ;
		AudEngine.minDistance = 100 ;
		AudEngine.maxDistance = 650 ;
	}
	
	public void Initialize (int startFrame,CommonDB.UnitData unitData,MissionManager.Team myTeam,int wayLine)
	{
		base.Initialize (startFrame,unitData,myTeam) ;
		
		// A single-soldier squad keeps the middle figure. This path needs Soldiers to hold at
		// least three entries.
		if (MyDbUnitData.Count == 1)
		{
			//AlterSoldiers
			SingleSoldier alterSoldier = Soldiers[1] ;
			Destroy (Soldiers[0].gameObject) ;
			Destroy (Soldiers[2].gameObject) ;
			Soldiers = new SingleSoldier[1] {alterSoldier} ;
		}
		
		//Initialize SingleSoldier
		foreach (SingleSoldier tmpSS in Soldiers)
		{
			tmpSS.Initialize (this) ;
		}
		
		//Initialize
		MyWayLine = wayLine ;
		// Starting in Standing leaves the first DoAI step to decide whether to walk.
		ChangeState (MOVE_STATE.Standing) ;
		
		SpineAdjust = Vector3.zero ;
	}
	#endregion
	
	#region JUMP OVER SHIELDS
	//IsJumpingOverShield
	private bool IsJumpingOverShield ()
	{
		foreach (SingleSoldier tmpSS in Soldiers)
		{
			// Any soldier fewer than 40 steps into a jump counts, so the whole squad keeps moving
			// and holds fire.
			if (tmpSS.JumpingTimer < 40) return true ;
		}
		return false ;
	}
	#endregion
	#region CHANGE STATE
	private void ChangeState (MOVE_STATE newState)
	{
		MyMoveState = newState ;
		switch (MyMoveState)
		{
			case MOVE_STATE.Walking:
				break ;
			
			case MOVE_STATE.Standing:
				break ;
		}
	}
	#endregion
	#region DO AI
	protected override void DoAI ()
	{
		if (GameManager.GameMode != Game_MODE.MissionAction)
		{
			// The looping engine is silenced outside MissionAction, since speed-driven volume
			// isn't updated there.
			AudEngine.volume = 0 ;
			
			return ;
		}
		
		base.DoAI () ;
		
		float deltaTime = Time.fixedDeltaTime ;
		
		BlockingShield = CheckBlockedByShield (MyWayLine) ;
		BlockingUnit = CheckBlockedByUnit (MyWayLine) ;

		EnemyInSight = FindMovingUnit (MyDbUnitData.Target) ;
		
		Vector3 curPos = transform.position ;
		bool stopped = false ;
		
		if (EnemyInSight != null)
		{
			Shoot (EnemyInSight) ;
			
			// Only the x distance counts. With Range 100, the squad stops within 70 units, or at
			// once when a shield blocks, unless it is mid-jump.
			if (Mathf.Abs ((curPos - EnemyInSight.transform.position).x) < MyDbUnitData.Range * 0.7f || BlockingShield != null)
			{
				if (!IsJumpingOverShield ())
				{
 					stopped = true ;
					ChangeState (MOVE_STATE.Standing) ;
				}
			}
		}
		
		switch (MyMoveState)
		{
			case MOVE_STATE.Walking:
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
				if (BlockingUnit == null && !stopped)
				{
					ChangeState (MOVE_STATE.Walking) ;
				}
				// DesSpeed is zeroed even when switching to Walking, so walking speed is requested
				// from the next step.
				DesSpeed = 0 ;
				break ;
		}

		// Speeding up is capped at Accel per second: with Accel 20 and a 0.02 s step, 0 rises by
		// 0.4. Slowing is uncapped and scales with the gap.
		Speed += Mathf.Min (1,(DesSpeed - Speed)) * Accel * deltaTime ;
		
		AudEngine.volume = Speed / MaxSpeed ;
		
		// Below 10 the squad doesn't move, matching the speed at which SingleSoldier starts the
		// walking animation.
		if (Speed > 10)
		{
			transform.Translate (transform.forward * Speed * deltaTime,Space.World) ;
		}
	}
	#endregion

	/// <summary>
	/// Runs after animation each frame, so the spine pose set here overrides the animator's.
	/// </summary>
	private void LateUpdate ()
	{
		
		Vector3 PointingDirection = EnemyInSight == null ? transform.forward : (EnemyInSight.tranMiddle.position - transform.position) ;
		
		//APPLY AdjustAngle
		if (MyMoveState == MOVE_STATE.Standing)
		{
			SpineAdjust = Vector3.Lerp (SpineAdjust,SpineAdjustStand,10 * Time.deltaTime) ;
		}
		else if (MyMoveState == MOVE_STATE.Walking)
		{
			SpineAdjust = Vector3.Lerp (SpineAdjust,SpineAdjustWalking,10 * Time.deltaTime) ;
		}
		else
		{
			SpineAdjust = Vector3.Lerp (SpineAdjust,Vector3.zero,10 * Time.deltaTime) ;
		}
		
		foreach (SingleSoldier tmpSS in Soldiers)
		{
			tmpSS.MainSpine.rotation = Quaternion.LookRotation (PointingDirection) ;
			// The stance offset is added on top of the look rotation, in local euler angles.
			tmpSS.MainSpine.localEulerAngles =  tmpSS.MainSpine.localEulerAngles + SpineAdjust ;
			// The kick pushes each spine along its new forward by WeaponKick, 0.2 right after a
			// shot.
			tmpSS.MainSpine.localPosition = tmpSS.SpineInitPos + tmpSS.MainSpine.forward * tmpSS.WeaponKick ;
		}

	}
	#region SHOOT
	
	public override void Shoot (GameUnit oppUnit)
	{
		// No shots are fired while any soldier is mid-jump.
		if (IsJumpingOverShield ()) return ;
		
		// Same fire cadence as the helicopter: a multiple of ROF, inside a magazine block whose
		// index is a multiple of Reload.
		if (AITimer % MyDbUnitData.ROF == 0 && (AITimer / (MyDbUnitData.ROF * MyDbUnitData.Magazine)) % MyDbUnitData.Reload == 0)
		{
			base.Shoot (oppUnit) ;
			
			//ShootEffect
			SingleSoldier curSoldier = Soldiers[Random.Range (0,Soldiers.Length)] ;
			curSoldier.ShootEffect () ;

			//Launch Missile
			Vector3 launchPos = RocketPos.position ;
			Quaternion launchRot = Quaternion.LookRotation (oppUnit.tranMiddle.position - launchPos) ;

			if (MyDbUnitData.WeaponType == MissionManager.WeaponType.Rocket)
			{
				SpecialEffectManager.LaunchMissile ((BonusAttackMltp * MyDbUnitData.Attack),OtherTeamUnits,launchPos,launchRot) ;
			}
			else
			{
				// Non-rocket weapons deal damage instantly.
				oppUnit.ApplyDamage (BonusAttackMltp * MyDbUnitData.Attack) ;
				if (oppUnit.MyDbUnitData.UnitType == MissionManager.UnitType.Vehicle)
				{
					if (Random.Range (0,3) == 0)
					{
						Vector3 launchToOppos = (oppUnit.tranMiddle.position - launchPos).normalized ;
						Ray impactRay = new Ray (oppUnit.tranMiddle.position - launchToOppos * 100,launchToOppos) ;
						RaycastHit impactHit ;
						if (Physics.Raycast (impactRay,out impactHit,200))
						{
							SpecialEffectManager.ShowEffect (SpecialEffectManager.SPEffects.Ricochet,impactHit.point,launchRot) ;
						}
					}
				}
			}
		}
	}
	#endregion
	#region APPLY DAMAGE
	public override void ApplyDamage (float damage)
	{
		base.ApplyDamage (damage) ;

		// One in five hits shows blood on a random soldier.
		if (Random.Range (0,5) == 0 && Soldiers.Length > 0)
		{
			Transform tmpSoldier = Soldiers[Random.Range (0,Soldiers.Length)].tranMiddle ;
			SpecialEffectManager.ShowEffect (SpecialEffectManager.SPEffects.Blood,tmpSoldier.position,tmpSoldier.rotation) ;
		}

		// The checks run in sequence, so one large hit can remove two soldiers. With max Health
		// 100, a hit from 80 to 30 removes one at the 70% check and another at the 35% check.
		if (Health <= MyDbUnitData.Health * 0.7f && Soldiers.Length == 3)
		{
			KillOneMember () ;
		}

		if (Health <= MyDbUnitData.Health * 0.35f && Soldiers.Length == 2)
		{
			KillOneMember () ;
		}
		
		// Each damaging call at or below 0 removes one more soldier; KillOneMember does nothing
		// once the array is empty.
		if (Health <= 0)
		{
			KillOneMember () ;
		}
	}
	#endregion

	protected override void Activate ()
	{
		base.Activate () ;
		AudActive.Play () ;
	}
	
	/// <summary>
	/// The last soldier dies, and the first Length - 1 entries are copied into a shorter array.
	/// </summary>
	private void KillOneMember ()
	{
		if (Soldiers.Length == 0) return ;
		
		//Kill
		Soldiers[Soldiers.Length - 1].Kill () ;

		//ModifyList
		SingleSoldier[] newSoldiers = new SingleSoldier[Soldiers.Length - 1] ;
		for (int idx = 0 ; idx < newSoldiers.Length ; idx ++)
		{
			newSoldiers[idx] = Soldiers[idx] ;
		}
		Soldiers = newSoldiers ;
	}
}
