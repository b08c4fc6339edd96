/*
 * Runs a timed bomb on the mission's shared frame counter. Initialize places it, picks its skin
 * and audio clip, and reads unit and level data for its team. FixedUpdate activates it once
 * MissionManager.TotFrames reaches the start frame. ROF frames after that start frame it shows its
 * effect and applies its special ability once to the units within Radius. It is then marked dead
 * and the object is removed two seconds later; Initialize has to run first, since FixedUpdate
 * reads the data it sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class BombController : MonoBehaviour
{
    public CommonDB.UnitData MyUnitData;
    /// <summary>
    /// Client-side record for this unit's UID, taken from the player or the opponent by team; only
    /// its Level is read, to scale damage and healing.
    /// </summary>
    public GameClient.ClientUnit MyClUnitData;
    public MissionManager.Team MyTeam;

    /// <summary>
    /// Indexed by the unit's SkinNo; Initialize hides every entry and Activate shows the chosen
    /// one.
    /// </summary>
    public SingleBomb[] Skins;

    internal SingleBomb CurrentBomb;

    /// <summary>
    /// Filled at detonation from MissionManager's moving-unit lists, swapped by team, so they hold
    /// whatever units exist at that frame.
    /// </summary>
    protected List<GameUnit> OurTeamUnits;
    protected List<GameUnit> OtherTeamUnits;

    /// <summary>
    /// IsActive is true only between activation and detonation; IsDead stays true after detonation
    /// so the start-frame test cannot reactivate the bomb.
    /// </summary>
    bool IsActive = false;
    bool IsDead = false;
    int StartFrame = 0;

    AudioSource srcAudio;

    public void Initialize(int startFrame, CommonDB.UnitData unitData, MissionManager.Team myTeam, Vector3 pos)
    {
        MyUnitData = unitData;
        if (myTeam == MissionManager.Team.Player)
        {
            MyClUnitData = GameManager.Client.units_data[MyUnitData.UID];
        }
        else
        {
            MyClUnitData = GameManager.Opponent.units_data[MyUnitData.UID];
        }
        MyTeam = myTeam;
        transform.position = pos;

        foreach (var skin in Skins)
        {
            skin.gameObject.SetActive(false);
        }
        CurrentBomb = Skins[unitData.SkinNo];

        StartFrame = startFrame;

        gameObject.SetActive(true);

        // Both flags are reset so that a later call to Initialize starts the whole cycle again.
        IsActive = false;
        IsDead = false;

        srcAudio = GetComponent<AudioSource>();

        srcAudio.clip = CurrentBomb.clipMain;
    }

    protected void FixedUpdate()
    {
        // TotFrames stays at or above StartFrame after detonation, so without the IsDead test this
        // would fire again on every step.
        if (!IsDead && !IsActive && MissionManager.TotFrames >= StartFrame)
        {
            Activate();
        }
        // Detonation is timed from StartFrame, not from activation: StartFrame 100 with ROF 30
        // activates at frame 100 and detonates at 130. With ROF 0 both blocks run in the same
        // step.
        if (IsActive && MissionManager.TotFrames >= StartFrame + MyUnitData.ROF)
        {
            // The effect is turned to match the left-to-right arrow for the player and the
            // right-to-left arrow for the opponent.
            var rot = MyTeam == MissionManager.Team.Player ? MissionManager.Me.ArrowLTR.transform.rotation : MissionManager.Me.ArrowRTL.transform.rotation;
            SpecialEffectManager.ShowEffect(CurrentBomb.BombEffect, transform.position, rot, 0);

            if (MyTeam == MissionManager.Team.Player)
            {
                OtherTeamUnits = MissionManager.OpponentMovingUnits;
                OurTeamUnits = MissionManager.PlayerMovingUnits;
            }
            else
            {
                OtherTeamUnits = MissionManager.PlayerMovingUnits;
                OurTeamUnits = MissionManager.OpponentMovingUnits;
            }

            var pos = transform.position;

            switch (MyUnitData.SpecAbility)
            {
                #region SlfDstAll
                case MissionManager.SpecAbilType.SlfDstAll:

                    foreach (var oppUnit in OtherTeamUnits)
                    {
                        var diff = oppUnit.transform.position - pos;
                        // Comparing squared values avoids a square root. The test is strict, so a
                        // unit exactly at Radius is skipped, and the distance is measured in 3D.
                        if (diff.sqrMagnitude < MyUnitData.Radius * MyUnitData.Radius)
                        {
                            var dam = 1f;
                            // AIDiff scales only the opponent's bombs.
                            if (MyTeam == MissionManager.Team.Opponent) dam *= AIManager.AIDiff;

                            switch (oppUnit.MyDbUnitData.UnitType)
                            {
                                case MissionManager.UnitType.Soldier:
                                    // The per-type bonus multiplies dam, so the AI difficulty
                                    // stays in it. For a type outside the listed cases, dam stays
                                    // at its starting value.
                                    dam *= MyUnitData.SoldierDamageBonus;
                                    break;
                                case MissionManager.UnitType.Vehicle:
                                    dam *= MyUnitData.VehicleDamageBonus;
                                    break;
                                case MissionManager.UnitType.Helicopter:
                                    dam *= MyUnitData.HelicopterDamageBonus;
                                    break;
                                case MissionManager.UnitType.Building:
                                    dam *= MyUnitData.BuildingDamageBonus;
                                    break;
                            }

                            // Level factor: with UpgradePercent 0.1 and Level 3 it is 0.1 × 2 + 1
                            // = 1.2, and Level 1 gives 1. A soldier bonus of 1.5 then gives 1.5 ×
                            // 1.2 = 1.8, and Attack 100 deals 180.
                            dam = dam * (CommonDB.UpgradePercent * (MyClUnitData.Level - 1) + 1);

                            oppUnit.ApplyDamage(dam * MyUnitData.Attack);
                        }
                    }

                    break;
                #endregion

                #region EMP
                case MissionManager.SpecAbilType.EMP:

                    foreach (var oppUnit in OtherTeamUnits)
                    {
                        // Only vehicles and helicopters react to EMP; soldiers and buildings in
                        // range are ignored.
                        if (oppUnit.MyDbUnitData.UnitType == MissionManager.UnitType.Vehicle || oppUnit.MyDbUnitData.UnitType == MissionManager.UnitType.Helicopter)
                        {
                            var diff = oppUnit.transform.position - pos;
                            if (diff.sqrMagnitude < MyUnitData.Radius * MyUnitData.Radius)
                            {
                                // The EMP value is Attack × 40 (Attack 2 gives 80), with no AI
                                // difficulty, type bonus or level factor.
                                oppUnit.DoEMP(MyUnitData.Attack * 40);
                            }
                        }
                    }

                    break;
                #endregion

                #region HealthBomb
                case MissionManager.SpecAbilType.HealthBomb:

                    // Heals the bomb's own team, using the damage bonus fields, AI difficulty and
                    // level factor as healing multipliers in the same way as SlfDstAll.
                    foreach (var ourUnit in OurTeamUnits)
                    {
                        var diff = ourUnit.transform.position - pos;
                        if (diff.sqrMagnitude < MyUnitData.Radius * MyUnitData.Radius)
                        {
                            var rec = 1f;
                            if (MyTeam == MissionManager.Team.Opponent) rec *= AIManager.AIDiff;

                            switch (ourUnit.MyDbUnitData.UnitType)
                            {
                                case MissionManager.UnitType.Soldier:
                                    rec *= MyUnitData.SoldierDamageBonus;
                                    break;
                                case MissionManager.UnitType.Vehicle:
                                    rec *= MyUnitData.VehicleDamageBonus;
                                    break;
                                case MissionManager.UnitType.Helicopter:
                                    rec *= MyUnitData.HelicopterDamageBonus;
                                    break;
                                case MissionManager.UnitType.Building:
                                    rec *= MyUnitData.BuildingDamageBonus;
                                    break;
                            }

                            rec = rec * (CommonDB.UpgradePercent * (MyClUnitData.Level - 1) + 1);

                            ourUnit.Heal(rec * MyUnitData.Attack);
                        }
                    }

                    break;
                    #endregion
            }

            // Reached whatever the ability, even one that matches no case, so every bomb detonates
            // only once.
            IsActive = false;
            IsDead = true;

            // The object stays for two seconds, and IsDead keeps FixedUpdate idle until it is
            // destroyed.
            Destroy(gameObject, 2);
        }
    }

    /// <summary>
    /// Shows the chosen skin, rewinds the MainAnim clip to its start before playing it, and starts
    /// the clip set in Initialize.
    /// </summary>
    protected virtual void Activate()
    {
        IsActive = true;
        CurrentBomb.gameObject.SetActive(true);
        GetComponent<Animation>()["MainAnim"].normalizedTime = 0;
        GetComponent<Animation>().Play();
        srcAudio.Play();
    }
}
