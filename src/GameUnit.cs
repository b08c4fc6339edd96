/*
 * Drives one battle unit's life. Initialize lifts it above the ground and sets its team, health
 * and lane direction. FixedUpdate lowers it each tick until MissionManager.TotFrames reaches
 * StartFrame; then Activate adds it to its team's moving list, and DoAI runs every tick after
 * that. Kill only flags the unit, and the next FixedUpdate removes it from its list and counts the
 * multi-kill. Shoot prepares the shared BonusAttackMltp that callers multiply into ApplyDamage,
 * and Update keeps the screen and minimap icons in place.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for every battle unit: parachute drop, activation at its start frame, lane blocking, target
/// search, damage, healing and line crossing. Orientation comes from LTR, which is 1 for the units
/// that start on the left (the host's player units, or the opponent's on the other side) and 0 for
/// the others.
/// </summary>
public class GameUnit : MonoBehaviour
{

    protected float MaxSpeed;
    protected float Accel;
    protected float LTR;
    /// <summary>
    /// LTR mapped to +1 or -1, so multiplying x by it turns both travel directions into one
    /// "greater is further ahead" comparison.
    /// </summary>
    protected float LTR1M1;
    /// <summary>
    /// Extra look-ahead per unit of Speed in the blocking checks: 0 for soldiers, 2 for every other
    /// type.
    /// </summary>
    protected float SpeedEffectOnBlocking;
    public float StartUnitHeight = 50;
    public ParachuteControl[] Parachutes;
    public float GroundPosY;
    public CommonDB.UnitData MyDbUnitData;
    public GameClient.ClientUnit MyClUnitData;
    protected float StartTime;

    internal float Speed;
    internal float OldSpeed;
    internal float DesSpeed;
    internal int MyWayLine;


    public Transform tranRank;
    public Transform tranMiddle;
    public ParticleSystem EffHealing;
    public ParticleSystem EffRepairing;
    internal GUIHealthAndRank MyRankIcon;
    internal UISprite MyMiniMapIcon;

    #region -------------------------------  Status
    internal float Health;
    internal float MaxHealth;
    internal MissionManager.Team MyTeam;
    internal bool InPeace = true;
    internal bool IsDead = false;
    /// <summary>
    /// Set by Kill so the next FixedUpdate removes the unit from its moving list, and then cleared.
    /// </summary>
    internal bool RemoveOnNextFrame = false;

    #endregion


    #region -------------------------------  AI 

    [Header("AI ------------------------------- ")]
    internal float UnitSizeRadius = 10;

    protected List<GameUnit> OurTeamUnits;
    protected List<GameUnit> OtherTeamUnits;

    protected int StartFrame;

    internal float BonusAttackMltp=1;

    /// <summary>
    /// Counts DoAI ticks since Activate reset it to 0; subclasses use it for firing cadence.
    /// </summary>
    protected int AITimer;

    internal bool IsActive = false;

    #endregion

    /// <summary>
    /// The x positions of this unit's own start line and of the far line it must reach, chosen by
    /// LTR in Initialize.
    /// </summary>
    private float OurLine;
    private float OpponentLine;

    private ParticleSystem OurLineEffect;
    private ParticleSystem OppLineEffect;

    #region ------------------ Other
    protected int EMPLastFrame;

    protected int ShootPosIdx;

    #endregion

    public virtual void Initialize(int startFrame, CommonDB.UnitData unitData, MissionManager.Team myTeam)
    {
        MyDbUnitData = unitData;
        // Player units read level data from the local client and all others from the opponent's
        // data, both keyed by UID.
        if (myTeam == MissionManager.Team.Player)
            MyClUnitData = GameManager.Client.units_data[MyDbUnitData.UID];
        else
            MyClUnitData = GameManager.Opponent.units_data[MyDbUnitData.UID];
        MyTeam = myTeam;

        InPeace = true;
        IsDead = false;
        RemoveOnNextFrame = false;

        StartFrame = startFrame;
        IsActive = false;
        ShootPosIdx = 0;
        EMPLastFrame = 0;

        // Health grows linearly with level. With base 100, UpgradePercent 0.1 and level 3 it is
        // 100 * (0.1*2 + 1) = 120, while level 1 keeps the base value.
        Health = MaxHealth = MyDbUnitData.Health * (CommonDB.UpgradePercent * (MyClUnitData.Level - 1) + 1);

        if (MyDbUnitData.ShowRank)
        {
            MyRankIcon = Instantiate(GUIManager.Me.SampleHealthAndRank.gameObject, GUIManager.Me.SampleHealthAndRank.transform.parent).GetComponent<GUIHealthAndRank>();
            MyRankIcon.transform.localScale = new Vector3(1f, 1f, 1f);
            MyRankIcon.Initialize(this, MyClUnitData.Level);
            MyRankIcon.IconStat.spriteName = "icon Flag White";
            MyRankIcon.prgHealth.value = 0;

            MyMiniMapIcon = Instantiate(GUIManager.Me.SampleMinimapUnit.gameObject, GUIManager.Me.SampleMinimapUnit.transform.parent).GetComponent<UISprite>();
            MyMiniMapIcon.transform.localScale = new Vector3(1f, 1f, 1f);
            MyMiniMapIcon.gameObject.SetActive(true);
            MyMiniMapIcon.color = Color.white;
        }

        MaxSpeed = MyDbUnitData.Speed;
        Accel = MaxSpeed;


        var MSM = MissionManager.Me;
        // True for the host's player units and for the non-host's opponent units; these get LTR 1
        // and start from the left line.
        if (MissionManager.Host == (MyTeam == MissionManager.Team.Player))
        {
            LTR = 1;
            OurLine = MSM.LineLeft.transform.position.x;
            OpponentLine = MSM.LineRight.transform.position.x;
            OurLineEffect = MSM.EffLineLeft;
            OppLineEffect = MSM.EffLineRight;
        }
        else
        {
            LTR = 0;
            OurLine = MSM.LineRight.transform.position.x;
            OpponentLine = MSM.LineLeft.transform.position.x;
            OurLineEffect = MSM.EffLineRight;
            OppLineEffect = MSM.EffLineLeft;
        }

        // LTR 1 gives 1, and LTR 0 gives -1.
        LTR1M1 = 2 * (LTR - 0.5f);

        if (MyDbUnitData.UnitType == MissionManager.UnitType.Soldier)
            SpeedEffectOnBlocking = 0;
        else
            SpeedEffectOnBlocking = 2;

        if (EffHealing != null)
            EffHealing.gameObject.SetActive(false);
        if (EffRepairing != null)
            EffRepairing.gameObject.SetActive(false);

        // Starts the drop StartUnitHeight above the given position; FixedUpdate then overrides y
        // until StartFrame.
        this.transform.position += StartUnitHeight * Vector3.up;

        foreach (ParachuteControl PC in Parachutes)
        {
            if (PC != null)
                PC.gameObject.SetActive(true);
        }
        this.gameObject.SetActive(true);
    }

    public virtual void Kill()
    {
        IsDead = true;
        IsActive = false;
        // Removal from the moving list waits for the next FixedUpdate, so a Kill made during a
        // foreach over the team lists, as in SelfDestruct, leaves them unchanged mid-loop.
        RemoveOnNextFrame = true;

        // The object stays for five seconds, while the icons below are removed at once.
        Destroy(this.gameObject, 5);

        if (MyRankIcon != null)
            Destroy(MyRankIcon.gameObject);

        if (MyMiniMapIcon != null)
            Destroy(MyMiniMapIcon.gameObject);


        if (EffHealing != null)
            EffHealing.gameObject.SetActive(false);
        if (EffRepairing != null)
            EffRepairing.gameObject.SetActive(false);


    }

    public virtual void CrossedOppLine()
    {
        // The finish effect sits at the opponent line's x, at the unit's own height and depth.
        var newEffect = Instantiate(SpecialEffectManager.Me.SampleFinishEffect, new Vector3(OpponentLine, transform.position.y, transform.position.z), SpecialEffectManager.Me.SampleFinishEffect.transform.rotation);
        newEffect.ShowEffect();
        OppLineEffect.gameObject.SetActive(true);
        if (MyTeam == MissionManager.Team.Player)
        {
            MissionManager.PlayerMovingUnits.Remove(this);
            // A player unit reaching the far line lowers OppLineCross by its Count, clamped at 0;
            // opponent units lower PlayerLineCross the same way.
            MissionManager.OppLineCross = Mathf.Max(0, MissionManager.OppLineCross - MyDbUnitData.Count);
        }
        else
        {
            MissionManager.OpponentMovingUnits.Remove(this);
            MissionManager.PlayerLineCross = Mathf.Max(0, MissionManager.PlayerLineCross - MyDbUnitData.Count);
        }
        // Unlike Kill, this removes the unit from its list and destroys it right away, with no
        // IsDead flag and no multi-kill count.
        Destroy(this.gameObject);
    }

    protected virtual void DoAI()
    {
        AITimer++;
        //**************************** Set Inpeace or not
        if (InPeace)
        {
            // The unit's leading edge has passed its own line: for LTR 1 that means x +
            // UnitSizeRadius > OurLine, and for LTR 0 x - UnitSizeRadius < OurLine. Nothing here
            // sets InPeace back to true.
            if (LTR1M1 * this.transform.position.x + UnitSizeRadius > LTR1M1 * OurLine)
            {
                InPeace = false;
            }
        }

        if (MyRankIcon != null)
        {
            if (InPeace)
            {
                MyRankIcon.IconStat.spriteName = "icon Flag White";
            }
            else
            {
                MyRankIcon.IconStat.spriteName = string.Empty;
            }
        }

        // These are refreshed every tick. FindMovingUnit, CheckBlockedByUnit and SelfDestruct read
        // them, so they need at least one DoAI first.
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

        // The same leading-edge test, made against the far line.
        if (LTR1M1 * this.transform.position.x + UnitSizeRadius > LTR1M1 * OpponentLine)
        {
            CrossedOppLine();
        }

        OldSpeed = Speed;
    }

    protected GameUnit FindMovingUnit(MissionManager.UnitMedia media)
    {
        // A unit that has not yet left its own side does not target anything, and the check on
        // GU.InPeace below keeps it from being targeted.
        if (InPeace)
            return null;
        foreach (GameUnit GU in OtherTeamUnits)
        {
            // GrAndAir matches any media. The first match in list order within Range is returned,
            // not the nearest one.
            if ((media == MissionManager.UnitMedia.GrAndAir || GU.MyDbUnitData.Media == media) && GU.IsActive && !GU.InPeace && GU.MyDbUnitData.ShowRank)
            {
                var Dist = (this.transform.position - GU.transform.position).sqrMagnitude;
                // Comparing squared distance with Range squared gives the same result without a
                // square root.
                if (Dist < MyDbUnitData.Range * MyDbUnitData.Range)
                {
                    return GU;
                }
            }
        }
        return null;
    }


    protected Transform CheckBlockedByShield(int wayLine)
    {
        float MinXUnit;
        // The window reaches only ahead: for LTR 1 it is (x, x + r + k*Speed), and for LTR 0 it is
        // (x - r - k*Speed, x). A vehicle at x 100 with r 10 and Speed 5 checks (100, 120).
        MinXUnit = transform.position.x - (UnitSizeRadius + SpeedEffectOnBlocking * Speed) * (1 - LTR);

        float MaxXUnit = transform.position.x + (UnitSizeRadius + SpeedEffectOnBlocking * Speed) * LTR;

        var PosOfOurWayLine = MissionManager.Me.WayLines[wayLine].position;

        foreach (Transform TS in MissionManager.Me.Shields)
        {
            var D = PosOfOurWayLine - TS.position;
            // Shields within 30 units in z of the lane's point count as being in this lane.
            if (Mathf.Abs(D.z) < 30)
            {
                if (MinXUnit < TS.position.x)
                {
                    if (TS.position.x < MaxXUnit)
                    {
                        return TS;
                    }
                }
            }
        }
        return null;
    }

    protected GameUnit CheckBlockedByUnit(int wayLine)
    {
        float MinXUnit;
        MinXUnit = transform.position.x - (UnitSizeRadius + SpeedEffectOnBlocking * Speed) * (1 - LTR);

        float MaxXUnit = transform.position.x + (UnitSizeRadius + SpeedEffectOnBlocking * Speed) * LTR;

        var PosOfOurWayLine = MissionManager.Me.WayLines[wayLine].position;

        // Own team is checked first, so a friendly unit ahead is returned even when an enemy is
        // also in the window.
        foreach (GameUnit GU in OurTeamUnits)
        {
            if (GU == this)
                continue;
            // Only ranked units of the same media block each other, so ground and air units pass
            // each other.
            if (GU.MyDbUnitData.ShowRank && MyDbUnitData.Media == GU.MyDbUnitData.Media)
            {
                var PosGU = GU.transform.position;
                var D = GU.transform.position - PosOfOurWayLine;
                if (Mathf.Abs(D.z) < 30)
                {
                    // The leading side of the window widens by the other unit's radius, so edges
                    // are compared rather than centers.
                    if (MinXUnit - (1 - LTR) * GU.UnitSizeRadius < PosGU.x)
                    {
                        if (PosGU.x < MaxXUnit + LTR * GU.UnitSizeRadius)
                        {
                            return GU;
                        }
                    }
                }
            }
        }
        foreach (GameUnit GU in OtherTeamUnits)
        {
            if (GU.MyDbUnitData.ShowRank && MyDbUnitData.Media == GU.MyDbUnitData.Media)
            {
                var PosGU = GU.transform.position;
                var D = GU.transform.position - PosOfOurWayLine;
                if (Mathf.Abs(D.z) < 30)
                {
                    if (MinXUnit - (1 - LTR) * GU.UnitSizeRadius < PosGU.x)
                    {
                        if (PosGU.x < MaxXUnit + LTR * GU.UnitSizeRadius)
                        {
                            return GU;
                        }
                    }
                }
            }
        }
        return null;
    }


    protected void FixedUpdate()
    {

        if (!IsDead)
        {
            if (IsActive)
            {
                DoAI();
            }
            //***************** Check StartDelay
            else
            {
                if (MissionManager.TotFrames >= StartFrame)
                {
                    Activate();
                }
                else
                {
                    // Linear descent: y is StartUnitHeight when StartUnitDelay frames remain and
                    // reaches GroundPosY at StartFrame. With height 50, ground 0 and 50 of 100
                    // frames left, y is 25; earlier frames place the unit higher still.
                    transform.position = new Vector3(transform.position.x, (StartUnitHeight - GroundPosY) * (StartFrame - MissionManager.TotFrames) / MissionManager.StartUnitDelay + GroundPosY, transform.position.z);
                }
            }
        }

        else
        {
            if (RemoveOnNextFrame)
            {
                if (MyTeam == MissionManager.Team.Player)
                {
                    // A dying player unit adds to the opponent's kill streak and the other way
                    // round, but buildings do not count. The streak timer is reset to 160, and the
                    // banner shows from the second kill.
                    if (MyDbUnitData.UnitType != MissionManager.UnitType.Building)
                    {
                        MissionManager.OppMultiKillNo++;
                        MissionManager.OppMultiKillTimer = 160;
                        if (MissionManager.OppMultiKillNo >= 2)
                            MissionManager.Me.OppMultipleKills.ShowKills(MissionManager.OppMultiKillNo);
                    }
                    MissionManager.PlayerMovingUnits.Remove(this);
                }
                else
                {
                    if (MyDbUnitData.UnitType != MissionManager.UnitType.Building)
                    {
                        MissionManager.PlayerMultiKillNo++;
                        MissionManager.PlayerMultiKillTimer = 160;
                        if (MissionManager.PlayerMultiKillNo >= 2)
                            MissionManager.Me.PlayerMultipleKills.ShowKills(MissionManager.PlayerMultiKillNo);
                    }
                    MissionManager.OpponentMovingUnits.Remove(this);
                }
                // Cleared so that the removal and the streak count happen only once while the
                // object waits out its delayed Destroy.
                RemoveOnNextFrame = false;

            }
        }
    }
    protected virtual void Activate()
    {
        IsActive = true;
        AITimer = 0;
        // The last descent step ran one frame before StartFrame, so y is still above the ground
        // here.
        transform.position = new Vector3(transform.position.x, GroundPosY, transform.position.z);
        foreach (ParachuteControl PC in Parachutes)
        {
            if (PC != null)
                PC.enabled = true;
        }
        // Joining the team list makes the unit visible to enemy target searches and to the
        // blocking checks.
        if (MyTeam == MissionManager.Team.Player)
        {
            MissionManager.PlayerMovingUnits.Add(this);
            if (MyMiniMapIcon != null)
                MyMiniMapIcon.color = Color.green;
        }
        else if (MyTeam == MissionManager.Team.Opponent)
        {
            MissionManager.OpponentMovingUnits.Add(this);
            if (MyMiniMapIcon != null)
                MyMiniMapIcon.color = Color.red;
        }
    }

    /// <summary>
    /// Also covers objects destroyed without Kill, as in CrossedOppLine, so the GUI icons go with
    /// the unit.
    /// </summary>
    private void OnDestroy()
    {
        if (MyRankIcon != null)
            Destroy(MyRankIcon.gameObject);
        if (MyMiniMapIcon != null)
            Destroy(MyMiniMapIcon.gameObject);
    }

    public virtual void DoEMP(int frames)
    {
        // EMPLastFrame holds an absolute frame, TotFrames + frames, not a duration.
        EMPLastFrame = MissionManager.TotFrames + frames;
    }

    public virtual void ApplyDamage(float damage)
    {
        Health -= damage;
        if (MyRankIcon != null)
        {
            var showScore = Instantiate(GUIManager.Me.SampleHealthReduce, GUIManager.Me.SampleHealthReduce.transform.parent);
            showScore.transform.localScale = new Vector3(1f, 1f, 1f);
            // For player units the shown number is divided by AIDiff, removing the factor Shoot
            // adds for opponent shooters. With other multipliers at 1, an attack of 20 with AIDiff
            // 1.5 deals 30 but shows -20.
            float Shown = -damage;
            if (MyTeam == MissionManager.Team.Player)
                Shown /= AIManager.AIDiff;
            showScore.InitializeLocal(Mathf.RoundToInt(Shown), MyRankIcon.transform.localPosition);
        }
        if (Health <= 0)
        {
            Kill();
        }
    }

    public virtual void Heal(float health)
    {
        Health += health;
        // Clamped to MaxHealth. The heal and repair effects are switched on here and off only by
        // Initialize and Kill.
        if (Health > MaxHealth) Health = MaxHealth;

        if (EffHealing != null)
            EffHealing.gameObject.SetActive(true);
        if (EffRepairing != null)
            EffRepairing.gameObject.SetActive(true);
    }

    public virtual void Shoot(GameUnit oppUnit)
    {
        // Only computes BonusAttackMltp and fires nothing. Callers multiply it into ApplyDamage
        // straight after, because every call overwrites it. An opponent with AIDiff 1.5,
        // VehicleDamageBonus 2 and level 1 gets 3 against a vehicle.
        BonusAttackMltp = 1;
        if (MyTeam == MissionManager.Team.Opponent)
            BonusAttackMltp *= AIManager.AIDiff;

        // Unit types outside these four get no type bonus.
        switch (oppUnit.MyDbUnitData.UnitType)
        {
            case MissionManager.UnitType.Soldier:
                BonusAttackMltp *= MyDbUnitData.SoldierDamageBonus;
                break;
            case MissionManager.UnitType.Vehicle:
                BonusAttackMltp *= MyDbUnitData.VehicleDamageBonus;
                break;
            case MissionManager.UnitType.Helicopter:
                BonusAttackMltp *= MyDbUnitData.HelicopterDamageBonus;
                break;
            case MissionManager.UnitType.Building:
                BonusAttackMltp *= MyDbUnitData.BuildingDamageBonus;
                break;
        }

        BonusAttackMltp *= (CommonDB.UpgradePercent * (MyClUnitData.Level - 1) + 1);
    }

    public virtual void SelfDestruct(GameUnit oppUnit)
    {
        SpecialEffectManager.ShowEffect(SpecialEffectManager.SPEffects.BigExplosion, this.transform.position, new Quaternion(), 0);
        // Radius only switches area mode on, and the area itself uses Range. Every unit in the
        // enemy list within Range is hit, whatever its media or InPeace state.
        if (MyDbUnitData.Radius > 0)
        {
            foreach (GameUnit GU in OtherTeamUnits)
            {
                var Dist = (this.transform.position - GU.transform.position).sqrMagnitude;
                if (Dist < MyDbUnitData.Range * MyDbUnitData.Range)
                {
                    Shoot(GU);
                    GU.ApplyDamage(BonusAttackMltp * MyDbUnitData.Attack);
                }
            }
        }
        else
        {
            Shoot(oppUnit);
            oppUnit.ApplyDamage(BonusAttackMltp * MyDbUnitData.Attack);
        }
        // The bomber is killed after its damage is dealt.
        Kill();
    }

    public void Update()
    {
        if (MyRankIcon != null)
        {
            var anchor = MissionCamera.Me.Cam.WorldToScreenPoint(tranRank.position);
            MyRankIcon.SetAnchors(anchor);

            // Eases the bar toward the real health fraction at a rate of 5 per second instead of
            // jumping.
            MyRankIcon.prgHealth.value = Mathf.Lerp(MyRankIcon.prgHealth.value, Health / MaxHealth, Time.deltaTime * 5);
        }
        if (MyMiniMapIcon != null)
        {
            float LTR1 = 1;
            if (!MissionManager.Host)
            {
                LTR1 = -1f;
            }
            float MaxUnitX = LTR1 * MissionManager.Me.ArrowLTR.position.x;
            // Maps world x onto a minimap 650 wide. With ArrowLTR x at 1000 on the host, a unit at
            // x 500 sits at -162.5; on a non-host the sign flips.
            MyMiniMapIcon.transform.localPosition = new Vector3(-1 * 650 / 2 * transform.position.x / MaxUnitX, 115, 0);
        }
    }
}
