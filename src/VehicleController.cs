/*
 * Sets up and runs one vehicle unit. Initialize shows the single skin picked by the unit data and
 * sets up that skin's effects, turret, rocket mounts and textures. DoAI first returns early when
 * not in mission play or while EMP-frozen. Otherwise it picks a way line with FullyCheckBlocked
 * and looks for an enemy. It fires the matching Shoot method once the head is roughly aimed, runs
 * the support abilities, and then steers, accelerates and animates the head, wheels and tracks
 * before moving the transform. The Shoot methods stamp ShootFrame, which drives the head recoil,
 * and Kill turns the parts into darkened physics bodies.
 */
using UnityEngine;

public class VehicleController : GameUnit {

	/// <summary>
	/// Moving lets DoAI steer toward a way line. Standing holds the desired speed at zero until
	/// nothing blocks the unit and it is not attacking.
	/// </summary>
	public enum MOVE_STATE
	{
		Moving,
		Standing,
		Dying
	}

	/// <summary>
	/// Sampled at (frames since ShootFrame) * 0.075 and scaled by the skin's WeaponKick, giving how
	/// far the head is pushed back after a shot.
	/// </summary>
	public AnimationCurve curvShoot;
	/// <summary>
	/// Indexed by the unit data's SkinNo, and only that entry is left active.
	/// </summary>
	public SingleVehicle[] Skins;
	internal SingleVehicle CurrentVehicle;

	internal VehicleController.MOVE_STATE MyMoveState = VehicleController.MOVE_STATE.Moving;
	private GameUnit EnemyInSight = null;
	/// <summary>
	/// Set by FullyCheckBlocked for the way line it returns. A non-null value here or in
	/// BlockingUnit makes the vehicle stand.
	/// </summary>
	private Transform BlockingShield;
	private GameUnit BlockingUnit;
	/// <summary>
	/// TotFrames of the last cannon, rocket, mini-cannon or artillery shot, used as the origin of
	/// the recoil curve.
	/// </summary>
	private int ShootFrame;

	/// <summary>
	/// Smoothed steering value chasing the per-tick axis. It sets the yaw rate and the front-wheel
	/// steer angle.
	/// </summary>
	private float HAxis;
	/// <summary>
	/// Track texture offset, kept as a fraction so the shader value does not grow without bound.
	/// </summary>
	private float ChainPos;

	public ParticleSystem EffHeal;
	public ParticleSystem EffRepair;

	public void Initialize(int startFrame, CommonDB.UnitData unitData, MissionManager.Team myTeam, int wayLine)
	{
		base.Initialize(startFrame, unitData, myTeam);
		MyMoveState = VehicleController.MOVE_STATE.Moving;

		EffHeal.gameObject.SetActive(false);
		EffRepair.gameObject.SetActive(false);

		// Every skin is hidden first, so only the chosen one stays visible.
		foreach (SingleVehicle veh in Skins)
		{
			veh.gameObject.SetActive(false);
		}
		CurrentVehicle = Skins[unitData.SkinNo];
		// Lifts the rank icon to the chosen skin's height.
		tranRank.localPosition = new Vector3(0, CurrentVehicle.Height, 0);

		CurrentVehicle.gameObject.SetActive(true);
		MyWayLine = wayLine;

		// Puts the last shot 100 frames before the start, so the recoil curve starts at time 7.5
		// rather than 0. For example, with startFrame 500 the stamp is 400.
		ShootFrame = startFrame - 100;

		// A value of 0 keeps the default texture, and n selects AltTextures[n - 1]. For example, 2
		// uses index 1 on the body and on the head if there is one.
		if (MyDbUnitData.AltTexture != 0)
		{
			CurrentVehicle.MainBody.GetComponent<MeshRenderer>().material.mainTexture = CurrentVehicle.AltTextures[MyDbUnitData.AltTexture - 1];

			if (CurrentVehicle.Head != null)
			{
				CurrentVehicle.Head.GetComponent<MeshRenderer>().material.mainTexture = CurrentVehicle.AltTextures[MyDbUnitData.AltTexture - 1];
			}
		}

		HAxis = 0f;
		UnitSizeRadius = CurrentVehicle.UnitSizeRadius;

		// Only the Health and Repair abilities show an aura. Both auras were switched off just
		// above, so any other ability shows none.
		switch (MyDbUnitData.SpecAbility)
		{
			case MissionManager.SpecAbilType.Health:
				EffHeal.gameObject.SetActive(true);
				break;

			case MissionManager.SpecAbilType.Repair:
				EffRepair.gameObject.SetActive(true);
				break;
		}

		if (MyDbUnitData.WeaponType == MissionManager.WeaponType.Repair)
		{
			if (CurrentVehicle.Turret != null)
			{
				CurrentVehicle.Turret.gameObject.SetActive(false);
			}
		}

		// Rocket mounts stay visible only for the Rocket weapon.
		if (MyDbUnitData.WeaponType != MissionManager.WeaponType.Rocket)
		{
			foreach (Transform tran in CurrentVehicle.RocketPoses)
			{
				tran.gameObject.SetActive(false);
			}
		}

		// Movement particles on and kill particles off. Kill reverses both.
		foreach (MovingUnitParticle par in CurrentVehicle.Particles)
		{
			par.gameObject.SetActive(true);
		}

		foreach (ParticleSystem par in CurrentVehicle.KillParticles)
		{
			par.gameObject.SetActive(false);
		}

		// UID 19 shows this head. The same UID makes ShootArtillary use ArtillaryPos2 for its
		// effect.
		if (CurrentVehicle.HeavyArtillaryHead != null)
		{
			if (MyDbUnitData.UID == 19)
			{
				CurrentVehicle.HeavyArtillaryHead.gameObject.SetActive(true);
			}

			else
			{
				CurrentVehicle.HeavyArtillaryHead.gameObject.SetActive(false);
			}
		}
	}

	private void Update()
	{
		base.Update();

		// Emission follows the speed ratio, so 0.5 at half of MaxSpeed and 0 when stopped.
		foreach (MovingUnitParticle par in CurrentVehicle.Particles)
		{
			par.Emission = Speed / MaxSpeed;
		}
	}

	protected override void DoAI()
	{
		// Outside mission play the engine is muted and no aiming, abilities or movement run.
		if (GameManager.GameMode != Game_MODE.MissionAction)
		{
			CurrentVehicle.AudEngine.volume = 0f;
			return;
		}

		// While frozen the method returns before Speed or the transform change, so the vehicle
		// stays put.
		if (EMPLastFrame > MissionManager.TotFrames)
		{
			MyRankIcon.IconStat.spriteName = "icon EMP Freeze";
			return;
		}

		//base method
		base.DoAI();

		float fixedDT = Time.fixedDeltaTime;

		// Called first because it also refreshes BlockingShield and BlockingUnit, which the
		// move-state switch reads below.
		int freeWayLine = FullyCheckBlocked();

		EnemyInSight = FindMovingUnit(MyDbUnitData.Target);
		float degreeToEnemy = 0f;
		bool attackingNow = false;

		if (EnemyInSight != null)
		{
			//look for enemy
			if (MyDbUnitData.WeaponType == MissionManager.WeaponType.Cannon)
			{
				// The y of this cross product is the enemy's sideways offset from the head's
				// forward line, about distance times the sine of the angle. Its sign also sets the
				// head's turn direction below. Firing needs it under 10: an enemy 100 away and 5
				// degrees off gives about 8.7 and fires.
				Vector3 crossToEnemy = Vector3.Cross(this.CurrentVehicle.Head.forward, EnemyInSight.tranMiddle.position - this.CurrentVehicle.Head.position);
				degreeToEnemy = crossToEnemy.y;

				if (Mathf.Abs(degreeToEnemy) < 10f)
				{
					ShootCannon(EnemyInSight);
				}
			}

			else if (MyDbUnitData.WeaponType == MissionManager.WeaponType.Rocket)
			{
				Vector3 crossToEnemy = Vector3.Cross(this.CurrentVehicle.Head.forward, EnemyInSight.tranMiddle.position - this.CurrentVehicle.Head.position);
				degreeToEnemy = crossToEnemy.y;

				if (Mathf.Abs(degreeToEnemy) < 10f)
				{
					ShootRocket(EnemyInSight);
				}
			}

			else if (MyDbUnitData.WeaponType == MissionManager.WeaponType.MiniCannon)
			{
				Vector3 crossToEnemy = Vector3.Cross(this.CurrentVehicle.Head.forward, EnemyInSight.tranMiddle.position - this.CurrentVehicle.Head.position);
				degreeToEnemy = crossToEnemy.y;

				if (Mathf.Abs(degreeToEnemy) < 10f)
				{
					ShootMiniCannon(EnemyInSight);
				}
			}

			else if (MyDbUnitData.WeaponType == MissionManager.WeaponType.Rifle)
			{
				// Rifle and Fire skip the aim check and fire at once.
				ShootTurret(EnemyInSight);
			}

			else if (MyDbUnitData.WeaponType == MissionManager.WeaponType.Fire)
			{
				ShootFire(EnemyInSight);
			}

			else if (MyDbUnitData.WeaponType == MissionManager.WeaponType.Artillery)
			{
				Vector3 crossToEnemy = Vector3.Cross(this.CurrentVehicle.Head.forward, EnemyInSight.tranMiddle.position - this.CurrentVehicle.Head.position);
				degreeToEnemy = crossToEnemy.y;

				if (Mathf.Abs(degreeToEnemy) < 10f)
				{
					ShootArtillary(EnemyInSight);
				}
			}

			// Only the length is used. 0.49 equals 0.7 squared, so the vehicle stops inside 70% of
			// Range, for example within 70 when Range is 100.
			Vector3 dirToEnemy = transform.position - EnemyInSight.transform.position;
			if (dirToEnemy.sqrMagnitude < MyDbUnitData.Range * MyDbUnitData.Range * 0.49f)
			{
				attackingNow = true;
				ChangeState(VehicleController.MOVE_STATE.Standing);

				if (MyDbUnitData.SpecAbility == MissionManager.SpecAbilType.SlfDstAll || (MyDbUnitData.SpecAbility == MissionManager.SpecAbilType.SlfDstVeh && EnemyInSight.MyDbUnitData.UnitType == MissionManager.UnitType.Vehicle))
				{
					SelfDestruct(EnemyInSight);
				}
			}
		}
		else if (CurrentVehicle.Fire1 != null)
		{
			CurrentVehicle.FireEm1.rateOverTime = 0f;
			CurrentVehicle.FireEm2.rateOverTime = 0f;
		}

		// Support abilities trigger every ROF AI ticks. Health and Repair heal soldiers or
		// vehicles whose x gap is under Radius, ignoring z. Ammo instead adds Attack * 100 score
		// to the owning side, for example 500 for Attack 5.
		if (MyDbUnitData.WeaponType == MissionManager.WeaponType.Repair && AITimer % MyDbUnitData.ROF == 0)
		{
			switch (MyDbUnitData.SpecAbility)
			{
				case MissionManager.SpecAbilType.Health:
					foreach (GameUnit gu in OurTeamUnits)
					{
						if (gu.MyDbUnitData.UnitType == MissionManager.UnitType.Soldier)
						{
							if (Mathf.Abs(this.transform.position.x - gu.transform.position.x) < MyDbUnitData.Radius)
							{
								gu.Heal(MyDbUnitData.Attack);
							}
						}
					}
					break;

				case MissionManager.SpecAbilType.Repair:
					foreach (GameUnit gu in OurTeamUnits)
					{
						if (gu.MyDbUnitData.UnitType == MissionManager.UnitType.Vehicle)
						{
							if (Mathf.Abs(this.transform.position.x - gu.transform.position.x) < MyDbUnitData.Radius)
							{
								gu.Heal(MyDbUnitData.Attack);
							}
						}
					}
					break;

				case MissionManager.SpecAbilType.Ammo:
					if (MyTeam == MissionManager.Team.Player)
					{
						MissionManager.MissionScore += MyDbUnitData.Attack * 100;
						GUIManager.ShowGainScore(MyDbUnitData.Attack * 100, tranMiddle.position);
					}

					else
					{
						AIManager.MissionScore += MyDbUnitData.Attack * 100;
					}

					break;
			}
		}

		OldSpeed = Speed;
		// DesSpeed starts at zero each tick, and the state switch below raises it only when
		// moving.
		DesSpeed = 0f;

		float axis = 0f;

		switch (MyMoveState)
		{
			case VehicleController.MOVE_STATE.Moving:
				// If blocked the state changes to Standing, but steering and desired speed are
				// still computed this tick. The unit only slows from the next tick.
				if (BlockingShield != null || BlockingUnit != null)
				{
					ChangeState(VehicleController.MOVE_STATE.Standing);
				}

				else
				{
					MyWayLine = freeWayLine;
				}

				// Within 40 units of the lane in z, the vehicle drives along x. (2 * LTR - 1) is
				// +1 or -1 for LTR 1 or 0, and the dot product steers the heading back toward x.
				// Desired speed is MaxSpeed * clamp01(0.3 + fx^2), where fx is the forward x: 1
				// for fx = 1, 0.55 for fx = 0.5.
				if (Mathf.Abs(this.transform.position.z - MissionManager.Me.WayLines[MyWayLine].position.z) < 40f)
				{
					axis = (2f * LTR - 1f) * Vector3.Dot(base.transform.forward, Vector3.forward);
					axis = Mathf.Clamp(axis, -1f, 1f);

					DesSpeed = MaxSpeed * Mathf.Clamp01(0.3f + Mathf.Pow(Mathf.Abs(base.transform.forward.x), 2f));
				}

				else
				{
					// Farther off, steering follows the z gap times the forward x, clamped to ±1.
					// Desired speed is (1.3 - |fx|) * MaxSpeed: 0.8 times MaxSpeed at fx = 0.5,
					// and up to 1.3 times when fx is 0.
					axis = base.transform.forward.x * (this.transform.position.z - MissionManager.Me.WayLines[MyWayLine].position.z);
					axis = Mathf.Clamp(axis, -1f, 1f);

					DesSpeed = MaxSpeed * (1.3f - Mathf.Abs(base.transform.forward.x));
				}

				break;

			case VehicleController.MOVE_STATE.Standing:
				// Resumes Moving only when nothing blocks and no enemy is within attack distance.
				// Speed stays at zero target until the next tick.
				if (BlockingUnit == null && BlockingShield == null && !attackingNow)
				{
					ChangeState(VehicleController.MOVE_STATE.Moving);
				}
				DesSpeed = 0f;

				break;
		}

		// Speed-up is capped at Accel, while slowing uses 2 * (DesSpeed - Speed) with no cap. For
		// example, Speed 10 toward 0 changes by -20 * dt.
		Speed += Mathf.Min(Accel, 2f * (DesSpeed - Speed)) * fixedDT;

		float weightHeadFwd = curvShoot.Evaluate((MissionManager.TotFrames - ShootFrame) * 0.075f) * CurrentVehicle.WeaponKick;
		float headFwd = curvShoot.Evaluate((MissionManager.TotFrames - ShootFrame - 4) * 0.075f) * 0.5f;

		// Engine pitch runs from 0.7 at rest to 1.7 at MaxSpeed, and volume is twice the speed
		// ratio.
		float minSound = 2f * 0.35f;
		float maxSound = 2f * 0.85f;

		CurrentVehicle.AudEngine.volume = Speed / MaxSpeed * 2f;
		CurrentVehicle.AudEngine.pitch = (maxSound - minSound) * Speed / MaxSpeed + minSound;

		if (CurrentVehicle.Head != null)
		{
			Vector3 headAngles = CurrentVehicle.Head.localEulerAngles;

			if (EnemyInSight == null)
			{
				// With no target the head sweeps by curvHead times 15 degrees around a side-facing
				// angle. That angle is offset from the hull yaw by ±90 per LTR, and negatives are
				// wrapped into 0 to 360 before LerpAngle.
				float rot = CurrentVehicle.curvHead.Evaluate((MissionManager.TotFrames - StartFrame) * 0.0125f) * 15f;
				float angle = rot - transform.localEulerAngles.y + 90f * (2 * LTR - 1);
				if (angle < 0)
				{
					angle += 360f;
				}
				headAngles.y = Mathf.LerpAngle(headAngles.y, angle, fixedDT);
			}

			else
			{
				// Turns toward the target at up to 15 degrees per second, slowing once the
				// sideways offset drops below 1.
				headAngles.y += Mathf.Clamp(degreeToEnemy, -1f, 1f) * fixedDT * 15f;
			}

			CurrentVehicle.Head.localEulerAngles = headAngles;

			Vector3 headPos = CurrentVehicle.Head.localPosition;
			// Pushes the head back along its own yaw by the recoil weight. 0.0175 approximates
			// degrees to radians.
			headPos.z = CurrentVehicle.InitHeadLocalPos.z - weightHeadFwd * Mathf.Cos(headAngles.y * 0.0175f);
			headPos.x = CurrentVehicle.InitHeadLocalPos.x - weightHeadFwd * Mathf.Sin(headAngles.y * 0.0175f);
			CurrentVehicle.Head.localPosition = headPos;
		}

		if (CurrentVehicle.Turret != null && EnemyInSight != null)
		{
			// The turret aims straight at the enemy's middle, with no smoothing.
			CurrentVehicle.Turret.rotation = Quaternion.LookRotation(EnemyInSight.tranMiddle.position - CurrentVehicle.Turret.position);
		}

		HAxis = Mathf.Lerp(HAxis, axis, 2f * fixedDT);

		if (CurrentVehicle.RearWheels != null)
		{
			// Wheels turn Speed * 0.3 degrees each tick.
			CurrentVehicle.RearWheels.Rotate(new Vector3(Speed * 0.3f, 0, 0), Space.Self);
		}

		if (CurrentVehicle.FLWheel != null)
		{
			CurrentVehicle.FLWheel.Rotate(new Vector3(0, 0, Speed * -0.3f), Space.Self);
			CurrentVehicle.FRWheel.Rotate(new Vector3(0, 0, Speed * -0.3f), Space.Self);

			// Front wheels steer at -90 plus HAxis * 45 degrees, for example -67.5 at HAxis 0.5.
			CurrentVehicle.FLWheel.localEulerAngles = new Vector3(CurrentVehicle.FLWheel.localEulerAngles.x, -90f + HAxis * 45f, CurrentVehicle.FLWheel.localEulerAngles.z);
			CurrentVehicle.FRWheel.localEulerAngles = new Vector3(CurrentVehicle.FRWheel.localEulerAngles.x, -90f + HAxis * 45f, CurrentVehicle.FRWheel.localEulerAngles.z);
		}

		if (CurrentVehicle.ChainMaterial != null)
		{
			ChainPos += Speed * fixedDT * 0.15f;
			// Drops the whole part, so 1.3 becomes 0.3.
			ChainPos -= (int)ChainPos;

			CurrentVehicle.ChainMaterial.SetFloat("_ChainPos", ChainPos);
		}

		// Yaw rate scales with MaxSpeed as well as HAxis. The move is along the current forward in
		// world space.
		transform.Rotate(Vector3.up * HAxis * fixedDT * MaxSpeed);
		transform.Translate(transform.forward * Speed * fixedDT, Space.World);
	}

	/// <summary>
	/// Only records the new state, and both cases carry no extra work.
	/// </summary>
	private void ChangeState(VehicleController.MOVE_STATE newState)
	{
		MyMoveState = newState;

		switch (MyMoveState)
		{
			case VehicleController.MOVE_STATE.Moving:

				break;

			case VehicleController.MOVE_STATE.Standing:

				break;
		}
	}

	/// <summary>
	/// Tests the current lane first. If it is blocked it tries a neighbour: 0 goes to 1, 1 to 2 and
	/// 2 to 1. If that is blocked too and the unit was on lane 1, it tries lane 0. It returns the
	/// last lane tried, with the blocking fields describing that lane even if it is still blocked.
	/// Any other lane number is rechecked unchanged.
	/// </summary>
	private int FullyCheckBlocked()
	{
		int retWayLine = MyWayLine;
		BlockingShield = CheckBlockedByShield(retWayLine);
		BlockingUnit = CheckBlockedByUnit(retWayLine);

		if (BlockingShield != null || BlockingUnit != null)
		{
			//Check other side
			switch (retWayLine)
			{
				case 0:
					retWayLine = 1;
					break;

				case 1:
					retWayLine = 2;
					break;

				case 2:
					retWayLine = 1;
					break;
			}

			BlockingShield = CheckBlockedByShield(retWayLine);
			BlockingUnit = CheckBlockedByUnit(retWayLine);

			if (BlockingShield != null || BlockingUnit != null)
			{
				//Check most right way line
				if (MyWayLine == 1)
				{
					retWayLine = 0;
					BlockingShield = CheckBlockedByShield(retWayLine);
					BlockingUnit = CheckBlockedByUnit(retWayLine);
				}
			}
		}

		return retWayLine;
	}

	public void ShootArtillary(GameUnit oppUnit)
	{
		// A shot needs AITimer to be a multiple of ROF. The magazine count, AITimer / (ROF *
		// Magazine) in integer division, must also be a multiple of Reload. With ROF 10, Magazine
		// 3 and Reload 2, it fires at 0, 10 and 20, pauses for ticks 30 to 59, then resumes at 60.
		if (AITimer % MyDbUnitData.ROF == 0 && AITimer / (MyDbUnitData.ROF * MyDbUnitData.Magazine) % MyDbUnitData.Reload == 0)
		{
			base.Shoot(oppUnit);

			Transform artHeadTran = CurrentVehicle.ArtillaryPosMain;
			Transform artEffPos = null;

			if (MyDbUnitData.UID == 19)
			{
				artEffPos = CurrentVehicle.ArtillaryPos2;
			}
			else
			{
				artEffPos = CurrentVehicle.ArtillaryPos1;
			}

			// Elevation comes from curvArtillary at the squared distance over squared Range. An
			// enemy at half range samples 0.25.
			artHeadTran.localEulerAngles = new Vector3(-CurrentVehicle.curvArtillary.Evaluate((transform.position - oppUnit.transform.position).sqrMagnitude / (MyDbUnitData.Range * MyDbUnitData.Range)), 0, 0);

			SpecialEffectManager.LaunchArtillaryShot(BonusAttackMltp * MyDbUnitData.Attack, OtherTeamUnits,
				artHeadTran.position,
				artHeadTran.rotation, MyDbUnitData.Radius);

			// The last argument passed to the effect is the x gap to the target.
			SpecialEffectManager.ShowEffect(CurrentVehicle.MainWeaponEffect, artEffPos.position, artEffPos.rotation, Mathf.Abs(transform.position.x - oppUnit.transform.position.x));

			ShootFrame = MissionManager.TotFrames;
		}
	}

	public void ShootCannon(GameUnit oppUnit)
	{
		if (AITimer % MyDbUnitData.ROF == 0 && AITimer / (MyDbUnitData.ROF * MyDbUnitData.Magazine) % MyDbUnitData.Reload == 0)
		{
			base.Shoot(oppUnit);

			Transform fromTran = CurrentVehicle.TankShotPos;
			Quaternion shotRot = Quaternion.LookRotation(oppUnit.tranMiddle.position - fromTran.position);

			SpecialEffectManager.LaunchTankShot(BonusAttackMltp * MyDbUnitData.Attack, OtherTeamUnits, fromTran.position, shotRot);
			SpecialEffectManager.ShowEffect(CurrentVehicle.MainWeaponEffect, fromTran.position, fromTran.rotation, Mathf.Abs(transform.position.x - oppUnit.transform.position.x));

			ShootFrame = MissionManager.TotFrames;
		}
	}

	public void ShootRocket(GameUnit oppUnit)
	{
		if (AITimer % MyDbUnitData.ROF == 0 && AITimer / (MyDbUnitData.ROF * MyDbUnitData.Magazine) % MyDbUnitData.Reload == 0)
		{
			base.Shoot(oppUnit);
			// Cycles through the launch points, so with 4 mounts the order is 0, 1, 2, 3, 0.
			ShootPosIdx = (ShootPosIdx + 1) % CurrentVehicle.RocketPoses.Length;

			Transform fromTran = CurrentVehicle.RocketPoses[ShootPosIdx];
			Quaternion shotRot = Quaternion.LookRotation(oppUnit.tranMiddle.position - fromTran.position);

			SpecialEffectManager.LaunchMissile(BonusAttackMltp * MyDbUnitData.Attack, OtherTeamUnits, fromTran.position, shotRot);

			SpecialEffectManager.ShowEffect(SpecialEffectManager.SPEffects.RPGMuzzle, fromTran.position, fromTran.rotation, Mathf.Abs(transform.position.x - oppUnit.transform.position.x));

			ShootFrame = MissionManager.TotFrames;
		}
	}

	public void ShootTurret(GameUnit oppUnit)
	{
		if (AITimer % MyDbUnitData.ROF == 0 && AITimer / (MyDbUnitData.ROF * MyDbUnitData.Magazine) % MyDbUnitData.Reload == 0)
		{
			base.Shoot(oppUnit);
			ShootPosIdx = (ShootPosIdx + 1) % CurrentVehicle.TurretPoses.Length;

			Transform fromTran = CurrentVehicle.TurretPoses[ShootPosIdx];

			SpecialEffectManager.ShowEffect(CurrentVehicle.MainWeaponEffect, fromTran.position, fromTran.rotation, Mathf.Abs(transform.position.x - oppUnit.transform.position.x));

			// Damage lands immediately, with no projectile. Against vehicles there is a
			// one-in-three chance of a ricochet effect.
			oppUnit.ApplyDamage(BonusAttackMltp * MyDbUnitData.Attack);

			if (oppUnit.MyDbUnitData.UnitType == MissionManager.UnitType.Vehicle)
			{
				if (Random.Range(0, 3) == 0)
				{
					RaycastHit hitInfo;
					Vector3 rayDir = (oppUnit.tranMiddle.position - fromTran.position).normalized;
					// The ray starts 100 units before the target's middle and runs 200 units along
					// the shot line, placing the spark on the first surface it hits.
					Ray ray = new Ray(oppUnit.tranMiddle.position - rayDir * 100f, rayDir);

					if (Physics.Raycast(ray, out hitInfo, 200f))
					{
						SpecialEffectManager.ShowEffect(SpecialEffectManager.SPEffects.Ricochet, hitInfo.point, fromTran.rotation, 0f);
					}
				}
			}
		}
	}

	public void ShootFire(GameUnit oppUnit)
	{
		if (AITimer % MyDbUnitData.ROF == 0 && AITimer / (MyDbUnitData.ROF * MyDbUnitData.Magazine) % MyDbUnitData.Reload == 0)
		{
			base.Shoot(oppUnit);

			// The flames stay lit until DoAI sees no enemy or Kill runs.
			CurrentVehicle.FireEm1.rateOverTime = 20f;
			CurrentVehicle.FireEm2.rateOverTime = 50f;

			oppUnit.ApplyDamage(BonusAttackMltp * MyDbUnitData.Attack);
		}
	}

	public void ShootMiniCannon(GameUnit oppUnit)
	{
		if (AITimer % MyDbUnitData.ROF == 0 && AITimer / (MyDbUnitData.ROF * MyDbUnitData.Magazine) % MyDbUnitData.Reload == 0)
		{
			base.Shoot(oppUnit);
			ShootPosIdx = (ShootPosIdx + 1) % CurrentVehicle.TurretPoses.Length;

			Transform fromTran = CurrentVehicle.TurretPoses[ShootPosIdx];

			SpecialEffectManager.ShowEffect(CurrentVehicle.MainWeaponEffect, fromTran.position, fromTran.rotation, Mathf.Abs(transform.position.x - oppUnit.transform.position.x));

			oppUnit.ApplyDamage(BonusAttackMltp * MyDbUnitData.Attack);

			// Unlike the turret, the mini-cannon stamps the recoil time and always shows the
			// ricochet on vehicles.
			ShootFrame = MissionManager.TotFrames;

			if (oppUnit.MyDbUnitData.UnitType == MissionManager.UnitType.Vehicle)
			{
				RaycastHit hitInfo;
				Vector3 rayDir = (oppUnit.tranMiddle.position - fromTran.position).normalized;
				Ray ray = new Ray(oppUnit.tranMiddle.position - rayDir * 100f, rayDir);

				if (Physics.Raycast(ray, out hitInfo, 200f))
				{
					SpecialEffectManager.ShowEffect(SpecialEffectManager.SPEffects.Ricochet, hitInfo.point, fromTran.rotation, 0f);
				}
			}
		}
	}

	protected override void Activate()
	{
		base.Activate();
		// The activation sound plays after the base activation.
		CurrentVehicle.AudActive.Play();
	}

	public override void Kill()
	{
		base.Kill();

		SpecialEffectManager.ShowEffect(SpecialEffectManager.SPEffects.BigExplosion, tranMiddle.position, tranMiddle.rotation, 0f);
		SpecialEffectManager.ShowEffect(SpecialEffectManager.SPEffects.GroundBlast, base.transform.position, base.transform.rotation, 0f);

		if (CurrentVehicle.Head != null)
		{
			// The head becomes a free rigid body flung up at 80 with random sideways speed up to
			// ±40. The front wheels get 120 up, and the body gets 60 up with ±20 sideways.
			Rigidbody rb = CurrentVehicle.Head.GetComponent<Rigidbody>();
			rb.isKinematic = false;
			rb.velocity = new Vector3(Random.Range(-1f, 1f), 2.0f, Random.Range(-1f, 1f)) * 40;
			rb.angularVelocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * 2;

			Material headMat = CurrentVehicle.Head.GetComponent<MeshRenderer>().material;
			// Darkens the head to show it is wrecked, as is done for the body below.
			headMat.color = new Color(0.2f, 0.2f, 0.2f);
		}

		if (CurrentVehicle.FLWheel != null)
		{
			Rigidbody rb = CurrentVehicle.FLWheel.GetComponent<Rigidbody>();
			rb.isKinematic = false;
			rb.velocity = new Vector3(Random.Range(-1f, 1f), 3.0f, Random.Range(-1f, 1f)) * 40;
			rb.angularVelocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * 2;

			rb = CurrentVehicle.FRWheel.GetComponent<Rigidbody>();
			rb.isKinematic = false;
			rb.velocity = new Vector3(Random.Range(-1f, 1f), 3.0f, Random.Range(-1f, 1f)) * 40;
			rb.angularVelocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * 2;

			// Rear wheels are hidden rather than thrown.
			CurrentVehicle.RearWheels.gameObject.SetActive(false);
		}

		if (CurrentVehicle.MainBody != null)
		{
			Material bodyMat = CurrentVehicle.MainBody.GetComponent<MeshRenderer>().material;
			bodyMat.color = new Color(0.2f, 0.2f, 0.2f);

			Rigidbody rb = CurrentVehicle.MainBody.GetComponent<Rigidbody>();
			rb.isKinematic = false;
			rb.velocity = new Vector3(Random.Range(-1f, 1f), 3.0f, Random.Range(-1f, 1f)) * 20;
			rb.angularVelocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * 2;
		}

		foreach (MovingUnitParticle par in CurrentVehicle.Particles)
		{
			par.gameObject.SetActive(false);
		}

		foreach (ParticleSystem par in CurrentVehicle.KillParticles)
		{
			par.gameObject.SetActive(true);
		}

		foreach (Transform wheel in CurrentVehicle.WheelsAndChains)
		{
			wheel.gameObject.SetActive(false);
		}

		if (EffHeal != null)
		{
			EffHeal.gameObject.SetActive(false);
		}

		if (EffRepair != null)
		{
			EffRepair.gameObject.SetActive(false);
		}

		if (CurrentVehicle.Fire1 != null)
		{
			CurrentVehicle.FireEm1.rateOverTime = 0f;
		}

		if (CurrentVehicle.Fire2 != null)
		{
			CurrentVehicle.FireEm2.rateOverTime = 0f;
		}
	}

}
