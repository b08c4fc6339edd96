using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Team = MissionManager.Team;
using UnitType = MissionManager.UnitType;

public class DeployTests
{
    static int Step;
    static T Get<T>(object o, string field) => HomeTests.Get<T>(o, field);
    static float Health(GameUnit u) => Get<float>(u, "Health");
    static bool Dead(GameUnit u) => u == null || Get<bool>(u, "IsDead");

    static CardMain[] Hand() => Get<CardMain[]>(GUIManager.Section<WidgetMissionAction>(), "BottomCards");
    static CommonDB.UnitData Card(int slot) => Get<CommonDB.UnitData>(Hand()[slot], "MyDbUnit");

    static GameUnit[] Units(Team team) => Resources.FindObjectsOfTypeAll(typeof(GameUnit)).Cast<GameUnit>()
        .Where(u => u.gameObject.activeInHierarchy && !Dead(u) && Get<Team>(u, "MyTeam") == team).ToArray();

    /// <summary>The AI stopped and the field emptied, so a test sets up the fight it looks at; the lives
    /// set (many, so the units a test deploys do not end the match by crossing).</summary>
    internal static void Clear(int lives = 100)
    {
        MissionManager.OppLineCross = MissionManager.PlayerLineCross = lives;
        MissionManager.Me.AIPlayer.enabled = false;
        foreach (var u in Resources.FindObjectsOfTypeAll(typeof(GameUnit)).Cast<GameUnit>().Where(u => u.gameObject.activeInHierarchy)) UnityEngine.Object.Destroy(u.gameObject);
        ClearCrates();
        MissionManager.PlayerMovingUnits.Clear();
        MissionManager.OpponentMovingUnits.Clear();
        Game.Type("wait 0.1");
    }

    /// <summary>No bonus crate on the field, so none pays score while a test counts it.</summary>
    static void ClearCrates()
    {
        foreach (var crate in Resources.FindObjectsOfTypeAll(typeof(BonusObject)).Cast<BonusObject>().Where(b => b.gameObject.activeInHierarchy)) UnityEngine.Object.Destroy(crate.gameObject);
    }

    /// <summary>A unit of a side put on the field at x in a lane (a building at its pose), active at once.</summary>
    static GameUnit Put(int uid, Team team, int lane, float x, Vector3 pose = default)
    {
        var before = Units(team);
        MissionManager.Me.SpawnMovingUnit(CommonDB.AllUnits[uid], MissionManager.TotFrames, team, lane, pose);
        var unit = Units(team).Except(before).Single();
        if (pose == default) unit.transform.position = new Vector3(x, unit.transform.position.y, unit.transform.position.z);
        return unit;
    }

    static void SetHealth(GameUnit unit, float health) => typeof(GameUnit).GetField("Health", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(unit, health);

    /// <summary>The hand slot of a card of the type, dragging the others into play until one is dealt.</summary>
    static int Bring(UnitType type)
    {
        for (int i = 0; i < 8 && !Enumerable.Range(0, 4).Any(s => Card(s).UnitType == type); i++)
        {
            MissionManager.MissionScore = 1000;
            Game.Type($"drag {Enumerable.Range(0, 4).First(s => Card(s).UnitType != UnitType.Building)} -120 0", "wait 4");
        }
        return Enumerable.Range(0, 4).First(s => Card(s).UnitType == type);
    }

    /// <summary>Drags a hand card of the type onto the point: its cost is paid and the next card dealt.</summary>
    static CommonDB.UnitData Deploy(UnitType type, float x, float z)
    {
        int slot = Bring(type);
        var card = Card(slot);
        ClearCrates();
        MissionManager.MissionScore = 1000;
        Game.Type($"drag {slot} {x} {z}");
        Assert.InRange((int)MissionManager.MissionScore, 1000 - card.CardCost, 1000 - card.CardCost + 30);
        Assert.NotSame(card, Card(slot));
        return card;
    }

    [Fact]
    public void DraggedCardsDeployInTheLaneDroppedOnBuildingsOnAFreeBuildPoseBombsAnywhereAndNothingWithoutScoreOrSpot()
    {
        try
        {
            Game.Attack(SECTION.MissionAction);
            Clear();
            foreach (var (type, z, lane) in new[] { (UnitType.Soldier, 55f, 2), (UnitType.Vehicle, -60f, 0), (UnitType.Helicopter, 5f, 1) })
            {
                var card = Deploy(type, -120, z);
                Game.Type("wait 3.5");
                var unit = MissionManager.PlayerMovingUnits.Last();
                Assert.Equal(card.UID, unit.MyDbUnitData.UID);
                Assert.Equal(lane, Get<int>(unit, "MyWayLine"));
                Assert.Equal(MissionManager.Me.WayLines[lane].position.z, unit.transform.position.z, 0);
            }

            // A building dropped near a build pose stands on it; bombs fall where dropped.
            Deploy(UnitType.Building, -100, -40);
            Game.Type("wait 3.5");
            var building = MissionManager.PlayerMovingUnits.Last();
            Assert.Equal(UnitType.Building, building.MyDbUnitData.UnitType);
            Assert.Equal(0, (building.transform.position - MissionManager.Me.BuildPosesLeft[1].position).magnitude, 0);

            Deploy(UnitType.Bomb, 30, 20);
            var bomb = Resources.FindObjectsOfTypeAll(typeof(BombController)).Cast<BombController>().Single(b => b.gameObject.activeInHierarchy);
            Assert.Equal(new Vector3(30, 0, 20), bomb.transform.position);

            // The build pose in reach taken, none in reach, or too little score: the card stays, nothing is paid or spawned.
            foreach (var (x, z) in new[] { (-100, -40), (0, 0) })
            {
                int slot = Bring(UnitType.Building);
                var held = Card(slot);
                var before = Units(Team.Player);
                MissionManager.MissionScore = 1000;
                Game.Type($"drag {slot} {x} {z}");
                Assert.Same(held, Card(slot));
                Assert.Equal(1000, (int)MissionManager.MissionScore);
                Assert.Empty(Units(Team.Player).Except(before));
            }

            MissionManager.MissionScore = -1000;
            var cheap = Card(0);
            var had = Units(Team.Player);
            Game.Type("drag 0 -120 0");
            Assert.Same(cheap, Card(0));
            Assert.Empty(Units(Team.Player).Except(had));
            Assert.False(MissionManager.HasMovingCard);

            // Two fingers on the map, moved and lifted together: the view glides on with no error.
            var touch = GUIManager.Me.FreeTouch;
            var sensitivity = touch.Sensitivity;
            void Fingers(TouchPhase phase, float y) => Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(200, y), phase = phase }, new Touch { fingerId = 1, position = new Vector2(500, y), phase = phase } };
            (touch.Sensitivity, touch.Smoothing) = (1, 10);
            try
            {
                Assert.Null(Game.Thrown(() =>
                {
                    Fingers(TouchPhase.Began, 100);
                    touch.DoPressEvent(true);
                    Engine.Frame();
                    Fingers(TouchPhase.Moved, 150);
                    Engine.Frame();
                    Fingers(TouchPhase.Ended, 150);
                    touch.DoPressEvent(false);
                    Input.touches = new Touch[0];
                    Game.Type("wait 1");
                }));
            }
            finally { touch.Sensitivity = sensitivity; }
        }
        finally { Game.Leave(); }
    }

    [Fact]
    public void EachUnitTypeFightsThroughItsControllerKillsPayMultiKillMoneyAndACrateGivesScore()
    {
        try
        {
            Game.Attack(SECTION.MissionAction);
            // Squads shoot each other in a lane and lose members as their health falls.
            Clear();
            var mine = (SoldierController)Put(0, Team.Player, 1, -40);
            var theirs = (SoldierController)Put(0, Team.Opponent, 1, 40);
            Game.WaitFor(() => Dead(mine) || Dead(theirs), 30);
            Step = 1; Assert.True(Dead(mine) || Dead(theirs));
            Step = 2; Assert.True(Dead(theirs) ? Health(mine) < Get<float>(mine, "MaxHealth") : Health(theirs) < Get<float>(theirs, "MaxHealth"));
            Step = 3; Assert.True(mine.Soldiers.Length < 3 || theirs.Soldiers.Length < 3);
            // More hits in the frame a squad's last member falls (a blast and a shot) only hurt.
            var fallen = (SoldierController)Put(0, Team.Opponent, 1, 100);
            fallen.ApplyDamage(Get<float>(fallen, "MaxHealth"));
            for (int i = 0; i < 40; i++) fallen.ApplyDamage(1);
            Step = 18; Assert.Empty(fallen.Soldiers);

            // Rockets, tank shots and helicopter guns hit their targets; the helicopter's exhaust follows its speed.
            foreach (var (shooter, target) in new[] { (1, 3), (3, 2), (4, 0) })
            {
                Clear();
                var unit = Put(shooter, Team.Player, 1, -60);
                var enemy = Put(target, Team.Opponent, 1, 60);
                Game.WaitFor(() => Health(enemy) < Get<float>(enemy, "MaxHealth"), 15);
                Step = 4; Assert.True(Health(enemy) < Get<float>(enemy, "MaxHealth"), CommonDB.AllUnits[shooter].Name + " did not hit");
                if (unit is HelicopterController heli)
                    Assert.Equal(20 * Get<float>(heli, "Speed") / Get<float>(heli, "MaxSpeed"), heli.GetComponentInChildren<MovingUnitParticle>().GetComponent<ParticleSystem>().emission.rateOverTimeMultiplier, 3);
            }

            // The medic truck heals its squad; a jeep leaves the lane its shield blocks.
            Clear();
            var hurt = Put(0, Team.Player, 1, -20);
            Put(13, Team.Player, 1, -60);
            SetHealth(hurt, 100);
            Game.Type("wait 2");
            Step = 6; Assert.True(Health(hurt) > 100);
            Clear();
            var jeep = Put(2, Team.Player, 0, -60);
            Game.WaitFor(() => Math.Abs(jeep.transform.position.z - MissionManager.Me.WayLines[0].position.z) > 5, 10);
            Step = 7; Assert.True(Math.Abs(jeep.transform.position.z - MissionManager.Me.WayLines[0].position.z) > 5);

            // The flame tower burns a passing squad; the mine blows up on a vehicle (an anti-air truck, which drives past it).
            Clear();
            Put(5, Team.Player, 0, 0, MissionManager.Me.BuildPosesLeft[1].position);
            var burnt = Put(0, Team.Opponent, 0, -100);
            Game.Type("wait 1");
            Step = 8; Assert.True(Health(burnt) < Get<float>(burnt, "MaxHealth"));
            Clear();
            var mineField = Put(7, Team.Player, 0, 0, MissionManager.Me.BuildPosesLeft[0].position);
            var tank = Put(11, Team.Opponent, 0, -60);
            Game.WaitFor(() => Dead(mineField), 10);
            Step = 9; Assert.True(Dead(mineField));
            Step = 10; Assert.True(Health(tank) <= Get<float>(tank, "MaxHealth") - 400);

            // An air strike kills the weak squads in its radius, not the jeep beyond it: a double kill pays
            // its money when the streak ends. An EMP stops a vehicle.
            Clear();
            var squads = new[] { Put(0, Team.Opponent, 1, 0), Put(0, Team.Opponent, 1, 20) };
            foreach (var squad in squads) SetHealth(squad, 1);
            var far = Put(2, Team.Opponent, 2, 0);
            int money = MissionManager.MultiKillMoney;
            MissionManager.Me.SpawnMovingUnit(CommonDB.AllUnits[6], MissionManager.TotFrames, Team.Player, 0, new Vector3(0, 0, 0));
            Game.Type("wait 1.5");
            Step = 11; Assert.All(squads, squad => Assert.True(Dead(squad)));
            Step = 13; Assert.Equal(Get<float>(far, "MaxHealth"), Health(far));
            Game.Type("wait 4");
            Step = 14; Assert.Equal(money + 2 * CommonDB.MultiKillMoney, (int)MissionManager.MultiKillMoney);
            MissionManager.Me.SpawnMovingUnit(CommonDB.AllUnits[12], MissionManager.TotFrames, Team.Player, 0, far.transform.position);
            Game.Type("wait 1.5");
            float x = far.transform.position.x;
            Game.Type("wait 1");
            Step = 15; Assert.Equal(x, far.transform.position.x);

            // The AI's air strike hurts by its difficulty too, and made a healing bomb it heals the AI's units by it.
            Clear();
            AIManager.AIDiff = 1.5f;
            var strike = CommonDB.AllUnits[6];
            float scaled = 1.5f * strike.VehicleDamageBonus * (CommonDB.UpgradePercent * (GameManager.Opponent.units_data[6].Level - 1) + 1) * strike.Attack;
            var hit = Put(14, Team.Player, 0, -100);
            var healed = Put(14, Team.Opponent, 2, 100);
            SetHealth(healed, 100);
            Game.Type("wait 0.1");
            MissionManager.Me.SpawnMovingUnit(strike, MissionManager.TotFrames, Team.Opponent, 0, hit.transform.position);
            Game.Type("wait 1.5");
            Step = 19; Assert.Equal(Get<float>(hit, "MaxHealth") - scaled, Health(hit), 1);
            strike.SpecAbility = MissionManager.SpecAbilType.HealthBomb;
            try
            {
                MissionManager.Me.SpawnMovingUnit(strike, MissionManager.TotFrames, Team.Opponent, 0, healed.transform.position);
                Game.Type("wait 1.5");
            }
            finally { strike.SpecAbility = MissionManager.SpecAbilType.SlfDstAll; }
            Step = 20; Assert.Equal(100 + scaled, Health(healed), 1);

            // A crate falls on a lane; a unit of the player's reaching it gives the bonus score.
            Clear();
            BonusObject[] Crates() => Resources.FindObjectsOfTypeAll(typeof(BonusObject)).Cast<BonusObject>().Where(b => b.gameObject.activeInHierarchy).ToArray();
            var earlier = Crates();
            MissionManager.Me.InstantiateBonusObject();
            var crate = Crates().Except(earlier).Single();
            Game.WaitFor(() => crate.transform.position.y < 30, 10);
            MissionManager.MissionScore = 0;
            int frames = MissionManager.TotFrames;
            Put(0, Team.Player, Array.FindIndex(MissionManager.Me.WayLines, l => l.position.z == crate.transform.position.z), crate.transform.position.x);
            Game.Type("wait 1");
            Step = 16; Assert.True(crate == null);
            Step = 17; Assert.Equal(CommonDB.BonusScore, MissionManager.MissionScore - (MissionManager.TotFrames - frames));
        }
        catch (Exception e) { throw new Exception("step " + Step, e); }
        finally { Game.Leave(); }
    }

    [Fact]
    public void OnTheSideThatIsNotTheHostTheAIsUnitsComeFromTheLeftAndTheCameraLeadsThePlayersFrontLeftward()
    {
        try
        {
            Game.Attack(SECTION.MissionAction);
            Clear();
            // The sides as MissionManager sets them for a client that is not the host.
            MissionManager.Host = false;
            void Arrow(string field, Transform arrow) => typeof(MissionManager).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(MissionManager.Me, arrow);
            Arrow("PlayerArrow", MissionManager.Me.ArrowRTL);
            Arrow("OppArrow", MissionManager.Me.ArrowLTR);
            MissionCamera.Me.ResetFromDB();

            // An AI squad behind its line (x -150) walks right, and has crossed nothing.
            var squad = Put(0, Team.Opponent, 1, -200);
            Game.Type("wait 1");
            Assert.False(Dead(squad));
            Assert.True(squad.transform.position.x > -200);
            Assert.Equal(100, (int)MissionManager.PlayerLineCross);

            // A jeep of the player's held behind its line (x 150): the camera leads 100 left of that line.
            Clear();
            var jeep = Put(2, Team.Player, 0, 200);
            jeep.DoEMP(100000);
            Game.Type("wait 20");
            Assert.Equal(50, MissionCamera.Me.transform.position.x, 0);
        }
        finally
        {
            MissionManager.Host = true;
            Game.Leave();
        }
    }

    [Fact]
    public void DraggedUnitsCrossingTheAIsLineTakeItsLivesAndWinTheMatch()
    {
        try
        {
            Game.Attack(SECTION.MissionAction);
            Clear(5);
            for (int i = 0; i < 20 && Game.Section == SECTION.MissionAction; i++)
            {
                int lives = MissionManager.OppLineCross;
                MissionManager.MissionScore = 1000;
                Game.Type($"drag {Enumerable.Range(0, 4).First(s => Card(s).UnitType <= UnitType.Helicopter)} -120 {63 * (i % 3 - 1)}");
                Game.WaitFor(() => MissionManager.OppLineCross < lives || Game.Section != SECTION.MissionAction, 30);
                Assert.True(MissionManager.OppLineCross < lives || Game.Section != SECTION.MissionAction);
            }
            Game.WaitFor(SECTION.MissionEnding, 5);
            Assert.Equal(0, (int)MissionManager.OppLineCross);
            Assert.Equal(5, (int)MissionManager.PlayerLineCross);
            // A win: trophies gained (a loss or draw gives none).
            Assert.True(MissionManager.MissionTrophy > 0);
        }
        finally { Game.Leave(); }
    }
}
