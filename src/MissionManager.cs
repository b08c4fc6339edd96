/*
 * Runs a single-player mission against AIManager. StartMission resets the shared static state.
 * FixedUpdate then waits in the starting mode until both ready flags are set and runs a 150-frame
 * intro coroutine. In action mode each tick advances the frame counter, adds score, expires
 * multi-kill streaks and drops bonus objects, and the mission ends on time-up or when a side's
 * line-cross count reaches zero. EndMovingCard turns a released card into a unit through
 * SpawnMovingUnit. Most state is static and reached through Me, which FirstTimeInit must set
 * before any static member is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives an AI mission on a fixed-step clock. TotFrames counts FixedUpdate ticks, 40 per second.
/// </summary>
public class MissionManager : MonoBehaviour {
    public static MissionManager Me;

    public AIManager AIPlayer;

    internal Transform PlayerArrow;
    internal Transform OppArrow;

    private GameSettings.SettingState Graphics;
    private Coroutine lastStartCoroutine;

    #region Misson & Card Params
    //Mission Settings
    public static bool Host = false;
    public static bool PlayerReady = false;
    public static bool OpponentReady = false;
    public static int LevelNo = 0;

    /// <summary>
    /// EndMovingCard adds this to TotFrames, so a dropped player unit starts this many ticks after
    /// the drop.
    /// </summary>
    public static int StartUnitDelay = 120; //120: 3 Seconds

    //Mission Params
    public static SafeInt PlayerLineCross = new SafeInt();
    public static SafeInt OppLineCross = new SafeInt();
    /// <summary>
    /// Spendable score: card costs are taken from it, and FixedUpdate adds 1 or 2 to it per tick,
    /// capped at CommonDB.MaxScore.
    /// </summary>
    public static SafeInt MissionScore = new SafeInt();
    public static SafeInt MissionTrophy = new SafeInt();
    public static SafeInt MultiKillMoney = new SafeInt();

    public static List<GameUnit> PlayerMovingUnits = new List<GameUnit>();
    public static List<GameUnit> OpponentMovingUnits = new List<GameUnit>();
    #endregion

    #region MultipleKill Params
    //Bonus Appearance. Random: -3 ~ 3
    public static int BonusLine = 1;

    //Multiple Kill 
    public static int PlayerMultiKillTimer = 0;
    /// <summary>
    /// Kills in the current streak. When the timer runs out, two or more kills pay
    /// PlayerMultiKillNo times CommonDB.MultiKillMoney; for example, 3 kills at 10 each add 30 to
    /// MultiKillMoney.
    /// </summary>
    public static int PlayerMultiKillNo = 0;
    public GUIKills PlayerMultipleKills;

    //Multiple Kill 
    public static int OppMultiKillTimer = 0;
    /// <summary>
    /// The opponent's streak expires like the player's but earns no money here.
    /// </summary>
    public static int OppMultiKillNo = 0;
    public GUIKills OppMultipleKills;
    #endregion


    [Header("Mission")]
    public GameObject[] SampleGameUnits;
    public BonusObject SampleBonusObject;

    [Header("Special Effects")]
    public GameObject SpawnEffects;
    public GameObject SpawnBombffect;
    public ParticleSystem SpawnBombParticle;

    public GameObject SpawnEffectUnit;
    public GameObject SpawnEffectBuilding;

    [Header("Mission Helpers")]
    public Vector3 CameraBounds;
    public float CamSensitivity;
    public Transform ArrowRTL;
    public Transform ArrowLTR;

    public Transform LineLeft;
    public ParticleSystem EffLineLeft;

    public Transform LineRight;
    public ParticleSystem EffLineRight;

    public Transform[] Shields;
    public Transform[] WayLines;

    /// <summary>
    /// Advances only in action mode. MaxFrames is CommonDB.MultiplayerTime times 40, so a value of
    /// 180 gives 7200 ticks.
    /// </summary>
    public static int TotFrames;
    public static int MaxFrames;

    internal float ReadyTime;
    internal WidgetMissionAction wdgMissionAction;

    public Transform[] BonusPosesLeft;
    public Transform[] BonusPosesRight;
    public Transform[] BuildPosesLeft;
    public Transform[] BuildPosesRight;


    public enum Mission_ENDREASON { TimeUp, PlayerWon, OpponentWon, PlayerTimeOut, OpponentTimeOut };

    /// <summary>
    /// Hides the templates and helper renderers. The way lines stay active but invisible, so their
    /// positions can still serve as spawn lanes.
    /// </summary>
    private void Awake() {
        SampleBonusObject.gameObject.SetActive(false);

        SpawnEffects.SetActive(true);
        SpawnBombffect.SetActive(false);
        SpawnEffectUnit.SetActive(false);
        SpawnEffectBuilding.SetActive(false);

        //Mission helpers
        foreach (Transform wayLine in WayLines) {
            wayLine.GetComponent<MeshRenderer>().enabled = false;

            wayLine.gameObject.SetActive(true);
        }

        ArrowLTR.GetComponent<MeshRenderer>().enabled = false;
        ArrowRTL.GetComponent<MeshRenderer>().enabled = false;
    }

    /// <summary>
    /// Depends on Me and on wdgMissionAction, which ResetFromDB assigns.
    /// </summary>
    public static bool HasMovingCard { get { return Me.wdgMissionAction.MovingCard.gameObject.activeInHierarchy; } }

    #region StartFinishMission
    public void FirstTimeInit() {
        Me = this;
        gameObject.SetActive(false);

        foreach (GameObject go in SampleGameUnits) {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Called when a dragged card is released. It hides the card and, if the card may spawn,
    /// charges its cost, spawns a player unit at the snapped effect position with the start delay
    /// added, and refills the card's slot. A card that cannot spawn returns early, so the hint and
    /// way-line steps below are skipped.
    /// </summary>
    public static void EndMovingCard() {
        if (HasMovingCard) {
            GUIMovingCard card = Me.wdgMissionAction.MovingCard;
            card.gameObject.SetActive(false);

            if (card.CanSpawn == false) return;

            if (Me.wdgMissionAction.MovingCard.CanSpawn) { //Spawn Unit
                int spawnFrameNo = MissionManager.TotFrames + MissionManager.StartUnitDelay;
                // Rounds each coordinate to the nearest whole unit; for example, (3.4, 0.6, -2.7)
                // becomes (3, 1, -3).
                Vector3 dropPos = Snap(Me.SpawnEffects.transform.position, 1f);

                MissionManager.MissionScore -= card.MyUnitData.CardCost;
                Me.SpawnMovingUnit(card.MyUnitData, spawnFrameNo, MissionManager.Team.Player, card.WayLineNo, dropPos);

                Me.wdgMissionAction.ShowNextCard(card.CardSlot);
            }

            // The hand hint is dismissed on the first successful drop. The flag stored in
            // PlayerPrefs keeps it hidden in later sessions.
            if (!PlayerPrefs.HasKey("CardMoved")) {
                GUIManager.Section<WidgetMissionAction>().objMovingHand.SetActive(false);
                PlayerPrefs.SetInt("CardMoved", 1);
            }
        }


        //Mission helpers
        foreach (Transform wayLine in Me.WayLines) {
            wayLine.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// Puts every static back to the values a new mission starts with. Both ready flags are set, so
    /// FixedUpdate starts the intro on its next tick in the starting mode. Host is set to true,
    /// which gives the player the left-to-right arrow below.
    /// </summary>
    private void ResetFromDB() {
        Me.gameObject.SetActive(true);
        PlayerReady = true;
        OpponentReady = true;

        Host = true;
        PlayerMovingUnits.Clear();
        OpponentMovingUnits.Clear();

        // Stops any intro still running from an earlier start, so a restart doesn't run two intros
        // at once.
        if (Me.lastStartCoroutine != null) {
            Me.StopCoroutine(Me.lastStartCoroutine);
        }

        GameManager.GameMode = Game_MODE.MissionStarting;

        PlayerLineCross = 5;
        OppLineCross = 5;

        MissionScore = CommonDB.InitScore;
        MissionTrophy = 0;
        MultiKillMoney = 0;

        PlayerMultiKillTimer = 0;
        PlayerMultiKillNo = 0;
        PlayerMultipleKills.Percent = 1.0f;

        OppMultiKillTimer = 0;
        OppMultiKillNo = 0;
        OppMultipleKills.Percent = 1.0f;

        TotFrames = 0;

        MaxFrames = CommonDB.MultiplayerTime * 40;

        Me.ReadyTime = Time.unscaledTime;

        // Runs after the counters are reset and before the GUI section is fetched, so the assets
        // reset against the fresh mission state.
        MissionAssets.Me.ResetFromDB();

        Me.wdgMissionAction = GUIManager.Section<WidgetMissionAction>();
        Me.wdgMissionAction.lblWaiting4Opponent.gameObject.SetActive(true);

        if (Host) {
            PlayerArrow = Me.ArrowLTR;
            OppArrow = Me.ArrowRTL;
        } else {
            PlayerArrow = Me.ArrowRTL;
            OppArrow = Me.ArrowLTR;
        }

        //Mission helpers
        foreach (Transform wayLine in WayLines) {
            wayLine.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// Resets the mission and then the AI before switching the GUI to the starting section.
    /// FixedUpdate picks up the ready flags on its next tick.
    /// </summary>
    public static void StartMission() {
        //MainMenu Action Must be Prepared Prior to StartMission (Replays)
        Me.ResetFromDB();

        //Prepare AI Variation
        Me.AIPlayer.ResetFromDB();

        GUIManager.GoToSection(SECTION.MissionStarting, string.Empty);
    }

    public static void RestartMission() {
        // Reloads through the LoadMission section with an argument such as "AI;3" for level 3.
        GUIManager.GoToSection(SECTION.LoadMission, string.Format("AI;{0}", LevelNo));
    }

    public static void FinishMission(Mission_ENDREASON reason) {
        ZenrilorDebug.Log("Finishing Mission. Cause : " + reason.ToString());

        GameManager.GameMode = Game_MODE.MissionEnding;
        // The reason is passed as its integer text; for example, PlayerWon becomes "1".
        GUIManager.GoToSection(SECTION.MissionEnding, ((int)reason).ToString());
    }

    /// <summary>
    /// The intro lasts 150 rendered frames, with Percent rising from 0 to about 0.994 (149 ×
    /// 0.00667). It then switches to action mode, which is when FixedUpdate starts counting
    /// TotFrames.
    /// </summary>
    private IEnumerator StartingCoroutine() {

        ZenrilorDebug.Log("Starting Mission Coroutine");

        PacketManager.MissionOnlineStart();

        wdgMissionAction.lblWaiting4Opponent.gameObject.SetActive(false);
        wdgMissionAction.MissionStarting.gameObject.SetActive(true);
        wdgMissionAction.MissionStarting.Init();

        for (int i = 0; i < 150; i++) {
            wdgMissionAction.MissionStarting.Percent = i * 0.00667f;
            yield return null;
        }

        GUIManager.GoToSection(SECTION.MissionAction, string.Empty);
        GameManager.GameMode = Game_MODE.MissionAction;

        yield return null;
    }
    #endregion

    #region Other Functions

    /// <summary>
    /// Alternates sides. A positive BonusLine drops on the left at index 0–2 and stores a negative
    /// value; otherwise the drop is on the right and a value of 1–3 is stored. The initial value of
    /// 1 makes the first drop land on the left.
    /// </summary>
    public void InstantiateBonusObject() {
        if (BonusLine > 0) {
            BonusLine = -UnityEngine.Random.Range(1, 4);

            // Spawns 150 units above the pose, to fall in. A negative BonusLine maps to
            // index 0-2.
            BonusObject bonus = Instantiate(SampleBonusObject, Me.BonusPosesLeft[(-BonusLine) - 1].position + new Vector3(0, 150, 0), SampleBonusObject.transform.rotation);
            bonus.Initialize();
        } else {
            BonusLine = UnityEngine.Random.Range(1, 4);

            BonusObject bonus = Instantiate(SampleBonusObject, Me.BonusPosesRight[BonusLine - 1].position + new Vector3(0, 150, 0), SampleBonusObject.transform.rotation);
            bonus.Initialize();
        }
    }
    #endregion

    private void FixedUpdate() {
        if (MissionAssets.Me == null) return;

        if (GameManager.GameMode == Game_MODE.MissionAction) {

            TotFrames++;
            
            // The timer is clamped back to 0 once it runs out, so it only counts down after a kill
            // sets it to a positive value.
            PlayerMultiKillTimer--;
            if (PlayerMultiKillTimer <= 0) {
                //Calc MultiKillMoney;
                if (PlayerMultiKillNo >= 2) {
                    MultiKillMoney += (PlayerMultiKillNo * CommonDB.MultiKillMoney);
                }

                PlayerMultiKillNo = 0;
                PlayerMultiKillTimer = 0;
            }

            OppMultiKillTimer--;
            if (OppMultiKillTimer <= 0) {
                OppMultiKillNo = 0;
                OppMultiKillTimer = 0;
            }

            // At time-up the side with more remaining line crosses wins, and equal counts end as
            // TimeUp.
            if (TotFrames > MaxFrames) {
                if (OppLineCross == PlayerLineCross) {
                    FinishMission(Mission_ENDREASON.TimeUp);
                } else if (OppLineCross < PlayerLineCross) {
                    FinishMission(Mission_ENDREASON.PlayerWon);
                } else if (OppLineCross > PlayerLineCross) {
                    FinishMission(Mission_ENDREASON.OpponentWon);
                }
            }

            // 2400 ticks is the last 60 seconds; score then grows by 2 per tick instead of 1.
            if (TotFrames > MaxFrames - 2400) { //Last 60 Seconds
                MissionScore = Mathf.Min(MissionScore + 2, CommonDB.MaxScore);
            } else {
                MissionScore = Mathf.Min(MissionScore + 1, CommonDB.MaxScore);
            }

            // Reaching zero line crosses ends the mission, checked every tick after the time-up
            // test.
            if (OppLineCross <= 0) {
                FinishMission(Mission_ENDREASON.PlayerWon);
            }
            if (PlayerLineCross <= 0) {
                FinishMission(Mission_ENDREASON.OpponentWon);
            }

            // TotFrames is incremented before this test, so the first bonus drops at tick 600 (15
            // seconds) and then every 600 ticks.
            if (TotFrames % 600 == 0) {
                InstantiateBonusObject();
            }
        } else if (GameManager.GameMode == Game_MODE.MissionStarting) {
            if (PlayerReady && OpponentReady) {
                Me.lastStartCoroutine = Me.StartCoroutine(Me.StartingCoroutine());
                // Clearing both flags right after starting the coroutine makes the intro start
                // only once per mission.
                PlayerReady = false;
                OpponentReady = false;
            }
        }
    }

    public enum ChestType { None = -1, Small, Medium, Large, Huge, VIP };
    public enum Team { Player = 0, Opponent = 1 };

    public enum UnitType { None = -2, All = -1, Soldier = 0, Vehicle, Helicopter, Building, Bomb };
    public enum WeaponType { None, Rifle, Rocket, Cannon, Fire, Artillery, MiniCannon, Repair };
    public enum UnitMedia { Ground, Air, GrAndAir };

    public enum AIType {
        None,
        APL, APH, APOnly, AVL, AVH, AVOnly
        , HP, HV, HAll, Ecn
        , AL, AH, AAL, AAH, HHL, HHH
    };

    public enum SpecAbilType { None, Health, Ammo, Repair, SlfDstAll, SlfDstVeh, HealthBomb, EMP, Flame };

    /// <summary>
    /// Rounds to the nearest multiple of precision; for example, 7.3 at 0.5 gives 7.3 / 0.5 = 14.6,
    /// which rounds to 15, giving 7.5.
    /// </summary>
    private static float Snap(float realValue, float precision) {
        return Mathf.Round(realValue / precision) * precision;
    }

    private static Vector3 Snap(Vector3 realValue, float precision) {
        return new Vector3(Snap(realValue.x, precision),
            Snap(realValue.y, precision), Snap(realValue.z, precision));
    }

    /// <summary>
    /// Picks the template by the integer value of UnitType, so SampleGameUnits must be ordered
    /// Soldier, Vehicle, Helicopter, Building, Bomb (indexes 0–4). The spawn takes x from the
    /// side's arrow, y from the template and z from the way line. Moving units receive the way
    /// line, while buildings and bombs receive dropPos. WayLines is indexed for every unit type, so
    /// wayLine must be a valid index even for buildings and bombs.
    /// </summary>
    public void SpawnMovingUnit(CommonDB.UnitData unitData, int startFrame, MissionManager.Team myTeam, int wayLine, Vector3 dropPos) {

        Quaternion rotation = (myTeam == Team.Player) ? PlayerArrow.rotation : OppArrow.rotation;
        Vector3 spawnArrowPos = (myTeam == Team.Player) ? PlayerArrow.position : OppArrow.position;

        GameObject sample = SampleGameUnits[(int)unitData.UnitType];
        GameObject go = GameObject.Instantiate(sample,
            new Vector3(spawnArrowPos.x, sample.transform.position.y,
            Me.WayLines[wayLine].position.z), rotation);

        switch (unitData.UnitType) {
            case UnitType.Soldier: go.GetComponent<SoldierController>().Initialize(startFrame, unitData, myTeam, wayLine); break;
            case UnitType.Vehicle: go.GetComponent<VehicleController>().Initialize(startFrame, unitData, myTeam, wayLine); break;
            case UnitType.Helicopter: go.GetComponent<HelicopterController>().Initialize(startFrame, unitData, myTeam, wayLine); break;
            case UnitType.Building: go.GetComponent<BuildingController>().Initialize(startFrame, unitData, myTeam, dropPos); break;
            case UnitType.Bomb: go.GetComponent<BombController>().Initialize(startFrame, unitData, myTeam, dropPos); break;
        }
    }
}
