/*
 * Runs a stationary unit that shows one chosen skin and waits out GameUnit's drop and activation.
 * On each AI tick it looks for an enemy in range and either self-destructs on it or, for Flame
 * units, damages it directly. Each override calls its base method first, so flags, timers and team
 * lists are set before this class acts on them.
 */
using UnityEngine;

public class BuildingController : GameUnit
{
    private int ShootFrame;
    public SingleBuilding[] Skins;

    internal SingleBuilding CurrentBuilding;

    private GameUnit EnemyInSight;

    public void Initialize(int startFrame, CommonDB.UnitData unitData, MissionManager.Team myTeam, Vector3 pos)
    {

        base.Initialize(startFrame, unitData, myTeam);

        foreach (SingleBuilding S in Skins)
        {
            S.gameObject.SetActive(false);
        }

        // SkinNo indexes Skins directly, and every other skin stays hidden.
        CurrentBuilding = Skins[unitData.SkinNo];
        CurrentBuilding.gameObject.SetActive(true);

        foreach (GameObject Go in CurrentBuilding.Effects)
        {
            Go.SetActive(false);
        }

        // This replaces the StartUnitHeight lift that base.Initialize added; FixedUpdate
        // recomputes y each tick until StartFrame.
        this.transform.position = pos;
        ShootFrame = startFrame - 100;

    }

    protected override void DoAI()
    {
        // Returning before base.DoAI also freezes AITimer, so the firing cadence and the Flame
        // lifetime only advance in MissionAction mode.
        if (GameManager.GameMode != Game_MODE.MissionAction)
            return;

        base.DoAI();
        float Dt = Time.fixedDeltaTime;

        //**************************** Shoot
        EnemyInSight = FindMovingUnit(MyDbUnitData.Target);
        bool Shooting = false;

        // With integer fields, this fires every ROF ticks, but only in magazine blocks of
        // ROF*Magazine ticks whose index is a multiple of Reload. With ROF 10, Magazine 3 and
        // Reload 2 it fires at 0, 10 and 20, pauses from 30 to 59, and resumes at 60.
        if ((EnemyInSight != null) && AITimer % MyDbUnitData.ROF == 0 && (AITimer / (MyDbUnitData.ROF * MyDbUnitData.Magazine)) % MyDbUnitData.Reload == 0)
        {
            if ((this.transform.position - EnemyInSight.transform.position).sqrMagnitude < MyDbUnitData.Range * MyDbUnitData.Range)
            {
                Shooting = true;
                if (MyDbUnitData.SpecAbility == MissionManager.SpecAbilType.SlfDstAll || (MyDbUnitData.SpecAbility == MissionManager.SpecAbilType.SlfDstVeh && EnemyInSight.MyDbUnitData.UnitType == MissionManager.UnitType.Vehicle))
                {
                    //#########  Commando - Bomber
                    SelfDestruct(EnemyInSight);
                }
                else if (MyDbUnitData.SpecAbility == MissionManager.SpecAbilType.Flame)
                {
                    //####### Flame
                    Shoot(EnemyInSight);
                    // Shoot only sets BonusAttackMltp, so it has to run before this damage call.
                    EnemyInSight.ApplyDamage(BonusAttackMltp * MyDbUnitData.Attack);
                }
            }
        }
        // Flame units expire 1000 AI ticks after Activate resets AITimer.
        if (MyDbUnitData.SpecAbility == MissionManager.SpecAbilType.Flame && AITimer>=1000)
        {
            Kill();
        }
    }

    protected override void Activate()
    {
        base.Activate();
        foreach (GameObject Go in CurrentBuilding.Effects)
        {
            Go.SetActive(true);
        }
        CurrentBuilding.AudActive.Play();
    }

    public override void Kill()
    {
        base.Kill();
        CurrentBuilding.gameObject.SetActive(false);
    }
}
