/*
 * Animates one soldier in a SoldierController squad. Initialize shows the weapon and skin set in
 * the squad's unit data. FixedUpdate chooses walking or idle animation from the squad's speed and
 * starts a jump near a shield. ShootEffect plays a muzzle flash and sets the kick that the squad's
 * LateUpdate applies to the spine. Kill detaches the soldier for a death animation. JumpingTimer
 * counts fixed steps since the last jump, and the squad treats values under 40 as still jumping.
 */
using UnityEngine;

public class SingleSoldier : MonoBehaviour {

	#region VARIABLES
	
	//MainSpine
	public Transform MainSpine ;
	//Weapons
	public SoldierWeapon[] Weapons ;
	
	public GameObject RiotShield ;
	
	
	public Transform tranMiddle ;
	
	//Skins
	public GameObject[] Skins ;
	
	/// <summary>
	/// Left unset when the unit data's Weapon is -1.
	/// </summary>
	internal SoldierWeapon CurrentWeapon ;
	
	private bool IsAlive = true ;
	
	internal Animator MyAnimator ;

	/// <summary>
	/// Starting at 120, above 60, means a new soldier is not mid-jump and uses the normal
	/// animations at once.
	/// </summary>
	internal int JumpingTimer ;
	
	private SoldierController MySoldierController ;
	
	/// <summary>
	/// The rest position of the spine; the weapon kick is applied as an offset from it.
	/// </summary>
	internal Vector3 SpineInitPos ;
	
	internal float WeaponKick ;
	#endregion
	

	#region TEST
	public void Initialize (SoldierController parentController)
	{
		MyAnimator = GetComponent <Animator> () ;
		JumpingTimer = 120 ;
		
		//Initialized
		MySoldierController = parentController ;
		// A random z offset between -5 and 0 staggers soldiers so they don't overlap.
		transform.localPosition = new Vector3 (transform.localPosition.x,transform.localPosition.y,Random.Range (-5f,0f)) ;
		
		SpineInitPos = MainSpine.localPosition ;
		IsAlive = true ;
		
		//Turn Off all Weapons
		foreach (SoldierWeapon tmpWeapon in Weapons)
		{
			tmpWeapon.gameObject.SetActive (false) ;
		}

		//Turn On Determined Weapon
		int weaponNo = MySoldierController.MyDbUnitData.Weapon ;
		// A Weapon value of -1 means no weapon is shown.
		if (weaponNo != -1)
		{
			Weapons[weaponNo].gameObject.SetActive (true) ;
			CurrentWeapon = Weapons[weaponNo] ;
		}
		
		// Only weapon index 2 carries the riot shield.
		if (weaponNo == 2)
		{
			RiotShield.SetActive (true) ;
		}
		else
		{
			RiotShield.SetActive (false) ;
		}
		//Turn Off all Skins
		foreach (GameObject tmpSkin in Skins)
		{
			tmpSkin.SetActive (false) ;
		}

		//Turn On Determined Skin
		int skinNo = MySoldierController.MyDbUnitData.SkinNo ;
		if (skinNo != -1)
		{
			Skins[skinNo].SetActive (true) ;
		}
	}

	private void FixedUpdate ()
	{
		if (!IsAlive) return ;
		
		AnimatorStateInfo stateInfo = MyAnimator.GetCurrentAnimatorStateInfo (0) ;
		// Above 60 the normal animation logic runs. From 0 to 60 the jump plays out, and at 40 the
		// shield reappears. A jump at step 0 hides the shield until step 40, and animation choices
		// resume at 61.
		if (JumpingTimer > 60)
		{
			if (MySoldierController.Speed > 10)
			{
				if (!stateInfo.IsName ("Walking"))
				{
					// A random start point keeps the squad from walking in step.
					MyAnimator.Play ("Walking",0,Random.Range (0,1f)) ;
				}
			}
			else if (MySoldierController.Speed <= 0.1f)
			{
				// Speeds between 0.1 and 10 change neither animation.
				if (!stateInfo.IsName ("Stand Idle"))
				{
					MyAnimator.SetTrigger ("StandIdle2") ;
				}
			}
			
			if (MySoldierController.Speed > 10)
			{
				Transform[] shields = MissionManager.Me.Shields ;
				foreach (Transform shield in shields)
				{
					Vector3 posDiff = transform.position - shield.position ;
					// Only shields within 30 units on z, the lane axis across, are considered.
					if (Mathf.Abs (posDiff.z) < 30)
					{
						Vector3 shieldPos = shield.position ;
						if (MissionManager.Host && MySoldierController.MyTeam == MissionManager.Team.Player)
						{
							// For the host's player team the trigger window is the 15 units below
							// the shield's x; otherwise it is the 15 units above.
							if (shieldPos.x - 15 < transform.position.x && transform.position.x < shieldPos.x)
							{
								MyAnimator.SetTrigger ("JumpOver") ;
								JumpingTimer = 0 ;
								RiotShield.GetComponent<MeshRenderer> ().enabled = false ;
							}
						}
						else
						{
							if (shieldPos.x < transform.position.x && transform.position.x < shieldPos.x + 15)
							{
								MyAnimator.SetTrigger ("JumpOver") ;
								RiotShield.GetComponent<MeshRenderer> ().enabled = false ;
								JumpingTimer = 0 ;
							}
						}
					}
				}
			}
		}
		else if (JumpingTimer == 40)
		{
			// Equality holds on exactly one step, so the shield mesh is re-enabled once per jump.
			RiotShield.GetComponent<MeshRenderer> ().enabled = true ;
		}
		
		// The kick eases toward 0; with a 0.02 s step, 0.2 falls to 0.18.
		WeaponKick = Mathf.Lerp (WeaponKick,0,Time.fixedDeltaTime * 5) ;
		
		JumpingTimer ++ ;
	}
	#endregion
	
	#region Kill
	public void Kill ()
	{
		// Clearing IsAlive stops FixedUpdate from driving the animator during death.
		IsAlive = false ;
		
		RiotShield.GetComponent<MeshRenderer> ().enabled = false ;
		
		// Unparenting leaves the body where it fell when the squad moves on or is destroyed. The
		// object removes itself after 5 seconds.
		transform.parent = null ;
		
		// With int arguments the upper bound is excluded, so this picks Death 1, 2 or 3.
		MyAnimator.CrossFade (string.Format ("Death {0}",Random.Range (1,4)),0.1f) ;
		
		Destroy (gameObject,5f) ;
	}
	#endregion
	#region ShootEffect
	public void ShootEffect ()
	{
		SpecialEffectManager.ShowEffect (CurrentWeapon.ShootEffect,CurrentWeapon.MuzzlePos.position,CurrentWeapon.MuzzlePos.rotation,MySoldierController.MyDbUnitData.Range) ;
		// SoldierController's LateUpdate pushes the spine 0.2 units along its forward, then this
		// decays in FixedUpdate.
		WeaponKick = 0.2f ;
	}
	#endregion

}
