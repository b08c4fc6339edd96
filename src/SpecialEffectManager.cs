/*
 * Central spawner for effects and projectiles, reached through the static Me that Awake sets.
 * Awake must therefore run before any static call that reads Me. Sample objects placed in the
 * scene are hidden at start. Muzzle effects move and replay their one sample through
 * WeaponMuzzle.Init. Explosions and impacts are cloned by ShowEffectInit, activated and given a
 * randomized sound, and several of them also shake the camera by a position-based amount.
 * Projectiles are cloned from the rocket or ballistic sample and launched with a speed, gravity
 * and radius set per type.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialEffectManager : MonoBehaviour
{
    public enum SPEffects
    {
        RifleMuzzle, ShotgunMuzzle, PistolMuzzle, SniperMuzzle, MachinegunMuzzle, RPGMuzzle, TankShotMuzzle, ACPMuzzle,
        GroundExplosionSmall, VehicleExplosionSmall, BigExplosion, FighterExplosion, HealthBomb, EMPBomb, AtomicBomb,
        Blood, GroundBlast, Ricochet, FireTruck
    }
    /// <summary>
    /// ShowEffect and the three Launch methods read this; calling them before Awake throws
    /// NullReferenceException.
    /// </summary>
    public static SpecialEffectManager Me;

    public Missile SampleRocket;
    public Missile SampleBallestic;
    public WeaponMuzzle SampleRifleMuzzleEffect;
    public WeaponMuzzle SampleShotgunMuzzleEffect;
    public WeaponMuzzle SamplePistolMuzzleEffect;
    public WeaponMuzzle SampleSniperMuzzleEffect;
    public WeaponMuzzle SampleMachineMuzzleEffect;
    public WeaponMuzzle SampleRPGMuzzleEffect;
    public WeaponMuzzle SampleTankShotMuzzle;
    public WeaponMuzzle SampleACPMuzzleEffect;
    public GameObject SampleMissileExplosionGround;
    public GameObject SampleMissileExplosionVehicle;
    public GameObject SampleBigExplosion;
    public GameObject SampleFighterExplosion;
    public GameObject SampleHealthExplosion;
    public GameObject SampleEMPExplosion;
    public GameObject SampleAtomicExplosion;
    public GameObject SampleBloodEffect;
    public GameObject SampleGroundBlast;
    public GameObject SampleRicochet;
    public UnitFinishEffect SampleFinishEffect;

    void Awake()
    {
        Me = this;

        // Hidden so the samples do not show as live effects; clones are activated one by one in
        // ShowEffectInit.
        SampleRifleMuzzleEffect.SetActive(false);
        SampleShotgunMuzzleEffect.SetActive(false);
        SamplePistolMuzzleEffect.SetActive(false);
        SampleSniperMuzzleEffect.SetActive(false);
        SampleMachineMuzzleEffect.SetActive(false);
        SampleRPGMuzzleEffect.SetActive(false);
        SampleRocket.gameObject.SetActive(false);
        SampleMissileExplosionGround.SetActive(false);
        SampleMissileExplosionVehicle.SetActive(false);
        SampleTankShotMuzzle.SetActive(false);
        SampleACPMuzzleEffect.SetActive(false);
        SampleBigExplosion.SetActive(false);
        SampleFighterExplosion.SetActive(false);
        SampleHealthExplosion.SetActive(false);
        SampleEMPExplosion.SetActive(false);
        SampleHealthExplosion.SetActive(false);
        SampleBloodEffect.SetActive(false);
        SampleRicochet.SetActive(false);
        SampleFinishEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// default(Quaternion) is (0,0,0,0), not Quaternion.identity. dist reaches only the muzzle Init
    /// calls.
    /// </summary>
    public static void ShowEffect(SPEffects effect, Vector3 position, Quaternion rotation = default(Quaternion), float dist = 0)
    {
        GameObject obj = null;
        // A value with no case here, such as FireTruck, falls through and does nothing.
        switch (effect)
        {
            // Muzzle cases reuse one shared sample instead of cloning. The third Init argument is
            // true for rifle, shotgun, pistol, machinegun and sniper, and false for RPG, tank shot
            // and ACP.
            case SPEffects.RifleMuzzle:
                Me.SampleRifleMuzzleEffect.Init(position, rotation, true, dist);
                break;
            case SPEffects.ShotgunMuzzle:
                Me.SampleShotgunMuzzleEffect.Init(position, rotation, true, dist);
                break;
            case SPEffects.PistolMuzzle:
                Me.SamplePistolMuzzleEffect.Init(position, rotation, true, dist);
                break;
            case SPEffects.MachinegunMuzzle:
                Me.SampleMachineMuzzleEffect.Init(position, rotation, true, dist);
                break;
            case SPEffects.SniperMuzzle:
                Me.SampleSniperMuzzleEffect.Init(position, rotation, true, dist);
                break;
            case SPEffects.RPGMuzzle:
                Me.SampleRPGMuzzleEffect.Init(position, rotation, false, dist);
                break;
            case SPEffects.TankShotMuzzle:
                Me.SampleTankShotMuzzle.Init(position, rotation, false, dist);
                break;
            case SPEffects.ACPMuzzle:
                Me.SampleACPMuzzleEffect.Init(position, rotation, false, dist);
                break;
            // MissionCamera.EffectMult at the effect position sets the shake strength. Health,
            // EMP, blood, ground blast and ricochet effects do not shake the camera.
            case SPEffects.GroundExplosionSmall:
                obj = ShowEffectInit(Me.SampleMissileExplosionGround.gameObject, position, rotation);
                MissionCamera.Shake(MissionCamera.EffectMult(position));
                break;
            case SPEffects.VehicleExplosionSmall:
                obj = ShowEffectInit(Me.SampleMissileExplosionVehicle.gameObject, position, rotation);
                MissionCamera.Shake(MissionCamera.EffectMult(position));
                break;
            case SPEffects.BigExplosion:
                obj = ShowEffectInit(Me.SampleBigExplosion.gameObject, position, rotation);
                MissionCamera.Shake(MissionCamera.EffectMult(position));
                break;
            case SPEffects.FighterExplosion:
                obj = ShowEffectInit(Me.SampleFighterExplosion.gameObject, position, rotation);
                MissionCamera.Shake(MissionCamera.EffectMult(position));
                break;
            case SPEffects.HealthBomb:
                obj = ShowEffectInit(Me.SampleHealthExplosion.gameObject, position, rotation);
                break;
            case SPEffects.EMPBomb:
                obj = ShowEffectInit(Me.SampleEMPExplosion.gameObject, position, rotation);
                break;
            case SPEffects.AtomicBomb:
                obj = ShowEffectInit(Me.SampleAtomicExplosion.gameObject, position, rotation);
                MissionCamera.Shake(MissionCamera.EffectMult(position));
                break;
            case SPEffects.Blood:
                obj = ShowEffectInit(Me.SampleBloodEffect.gameObject, position, rotation);
                break;
            case SPEffects.GroundBlast:
                obj = ShowEffectInit(Me.SampleGroundBlast.gameObject, position, rotation);
                break;
            case SPEffects.Ricochet:
                obj = ShowEffectInit(Me.SampleRicochet.gameObject, position, rotation);
                break;
        }
    }

    public static void LaunchMissile(float attack, List<GameUnit> oppUnits, Vector3 position, Quaternion rotation)
    {
        // The speed argument is 500 for rockets, 1000 for tank shots and 200 for artillery; only
        // artillery passes gravity 1 and a real radius, the others pass -1.
        Missile missile = Instantiate(Me.SampleRocket, position, rotation);
        missile.Launch(attack, oppUnits, 500, 0, -1);
    }

    public static void LaunchTankShot(float attack, List<GameUnit> oppUnits, Vector3 position, Quaternion rotation)
    {
        // Tank and artillery shots share the ballistic sample and differ only in their Launch
        // arguments. Both shake the camera at the spawn point; LaunchMissile does not shake it.
        Missile missile = Instantiate(Me.SampleBallestic, position, rotation);
        missile.Launch(attack, oppUnits, 1000, 0, -1);
        MissionCamera.Shake(MissionCamera.EffectMult(missile.transform.position));
    }

    public static void LaunchArtillaryShot(float attack, List<GameUnit> oppUnits, Vector3 position, Quaternion rotation, float radius)
    {
        Missile missile = Instantiate(Me.SampleBallestic, position, rotation);
        missile.Launch(attack, oppUnits, 200, 1, radius);
        MissionCamera.Shake(MissionCamera.EffectMult(missile.transform.position));
    }

    /// <summary>
    /// Returns the clone; nothing here removes it afterwards.
    /// </summary>
    static public GameObject ShowEffectInit(GameObject sampleEffect, Vector3 position, Quaternion rotation)
    {
        GameObject newEffect = Instantiate(sampleEffect, position, rotation);
        // Activated explicitly because a sample hidden in Awake produces a clone that is also
        // inactive.
        newEffect.SetActive(true);

        var sound = newEffect.GetComponent<AudioSource>();
        if (sound != null) //play sound
        {
            // UnityEngine.Random is used here. Pitch 0.7 to 1.3 and volume 0.8 to 1 vary repeated
            // sounds of the same effect.
            sound.pitch = Random.Range(0.7f, 1.3f);
            sound.volume = Random.Range(0.8f, 1f);
            sound.Play();
        }
        return newEffect;
    }
}
