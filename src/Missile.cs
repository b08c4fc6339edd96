/*
 * Moves a projectile forward on each physics step at the speed given to Launch, pitching it about
 * world X by Gravity. It explodes once it leaves heights 0 to 500 or comes within 30 units of a
 * unit in the list passed to Launch. Explode deals area damage when Radius is positive and
 * otherwise hits only the unit touched, then shows the effect, detaches the trail and destroys the
 * missile.
 */
using UnityEngine;
using System.Collections.Generic;

public class Missile : MonoBehaviour
{
    public Transform Head;
    public GameObject Trail;
    internal float Attack = 0;

    float MaxSpeed = 1000;
    /// <summary>
    /// A radius of 0 or less means single-target damage in Explode.
    /// </summary>
    float Radius = -1;
    float Gravity = 0;

    bool Exploded = false;

    private MissionManager.Team MyTeam;

    List<GameUnit> OpponentMovingUnits = null;

    void Awake()
    {
    }

    public void Launch(float attack, List<GameUnit> oppUnits, float speed, float gravity, float radius)
    {
        OpponentMovingUnits = oppUnits;
        Attack = attack;

        MaxSpeed = speed;
        Gravity = gravity;
        Radius = radius;

        gameObject.SetActive(true);

        Exploded = false;
    }

    void FixedUpdate()
    {
        // Destroy takes effect only at the end of the frame, so this flag stops any further step.
        if (Exploded) return;

        var dtime = Time.fixedDeltaTime;

        if (transform.position.y < 0 || transform.position.y > 500)
        {
            Explode(null, SpecialEffectManager.SPEffects.GroundExplosionSmall, transform.position);
        }

        transform.position += transform.forward * MaxSpeed * dtime;
        // Turns 60 × Gravity degrees per second about world X; Gravity 1 at a 0.02 s step gives
        // 1.2 degrees per step.
        transform.Rotate(60 * dtime * Gravity, 0, 0, Space.World);

        // One random value is used on all three axes, so the head jitters along the diagonal
        // within ±1.
        Head.transform.localPosition = new Vector3(1, 1, 1) * Random.Range(-1f, 1f) * 1;

        var missilePos = transform.position;

        foreach (var oppUnit in OpponentMovingUnits)
        {
            if (Exploded) break;

            if ((missilePos - oppUnit.tranMiddle.position).sqrMagnitude < 30 * 30)
            {
                if (oppUnit.MyDbUnitData.UnitType == MissionManager.UnitType.Soldier)
                {
                    Explode(oppUnit, SpecialEffectManager.SPEffects.GroundExplosionSmall, oppUnit.transform.position + new Vector3(Random.Range(-10f, 10f), 0, Random.Range(-10f, 10f)));
                }
                else if (oppUnit.MyDbUnitData.UnitType == MissionManager.UnitType.Vehicle || oppUnit.MyDbUnitData.UnitType == MissionManager.UnitType.Helicopter)
                {
                    // The ray starts 10 up and 100 back along the flight line and reaches 200
                    // units. If it misses, nothing explodes this step; buildings have no case and
                    // never trigger an explosion.
                    var ray = new Ray(oppUnit.transform.position + new Vector3(0, 10, 0) - transform.forward * 100, transform.forward);
                    var hit = new RaycastHit();
                    if (Physics.Raycast(ray, out hit, 200))
                    {
                        Explode(oppUnit, SpecialEffectManager.SPEffects.VehicleExplosionSmall, hit.point);
                    }
                }
            }
        }
    }

    void Explode(GameUnit oppUnit, SpecialEffectManager.SPEffects exEffect, Vector3 position)
    {
        // Area damage is measured from the missile's own position, not from the effect position.
        if (Radius > 0)
        {
            var myPos = transform.position;

            foreach (var oppUnt in OpponentMovingUnits)
            {
                if ((myPos - oppUnt.tranMiddle.position).sqrMagnitude < Radius * Radius)
                {
                    var dam = 1f;
                    if (MyTeam == MissionManager.Team.Opponent) dam *= AIManager.AIDiff;
                    oppUnt.ApplyDamage(Attack * dam);
                }
            }
        }
        else if (oppUnit != null)
        {
            oppUnit.ApplyDamage(Attack);
        }

        SpecialEffectManager.ShowEffect(exEffect, position, new Quaternion(), 0);
        if (Trail != null)
        {
            // The trail is detached so it lasts three seconds after the missile is gone.
            Trail.transform.parent = null;
            Destroy(Trail, 3);
        }
        Exploded = true;
        Destroy(gameObject);
    }
}
