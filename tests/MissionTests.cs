/*
 * Plays whole matches against the AI through the `Game` driver and checks what the screens and
 * `MissionManager` show. The tests cover closing the online search, the versus screen, the opening
 * hand, the match clock, the AI's buying and unit movement, the payout and AI difficulty after a
 * win and after a draw, and the pause menu. Several tests change shared state such as the AI's
 * hand, a unit's `AIType` or the match's frame limit. Each test calls `Game.Leave` in a `finally`
 * block, so the next test starts outside a match even when an assertion fails.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests
{
    [Fact]
    public void AttackShowsTheVersusScreenThenTheMatchWithAHandOfFourCardsAndTheClockRunningAndAClosedSearchNone()
    {
        try
        {
            // A search closed, by its button or Back, starts no match.
            foreach (var close in new[] { "tap WidgetOnlineSearch.btnClose_Clicked", "back" })
            {
                // Each pass starts from Home, so the second close action is tested from the same
                // state as the first.
                HomeTests.AtHome();
                Game.Type("tap WidgetHome.btnAttack_Clicked", close, "wait 4");
                // The four-second wait gives a match time to start, so still being on Home shows
                // that the search was closed without one.
                Assert.Equal(SECTION.Home, Game.Section);
            }

            Game.Attack();
            var versus = GUIManager.Section<WidgetMissionStarting>();
            Assert.Equal(GameManager.Client.name, versus.lblPlayerName.text);
            Assert.Equal(GameManager.Opponent.name, versus.lblOppName.text);

            Game.WaitFor(SECTION.MissionAction);
            Game.Type("wait 1");
            var action = GUIManager.Section<WidgetMissionAction>();
            // The hand's card slots are a non-public member read through `HomeTests.Get`; inactive
            // slots are filtered out on the next lines.
            var hand = HomeTests.Get<CardMain[]>(action, "BottomCards");
            var deck = GameManager.Client.deck_data.Select(c => (int)c.CardID).ToList();
            var uids = hand.Where(c => c.gameObject.activeInHierarchy).Select(c => HomeTests.Get<CommonDB.UnitData>(c, "MyDbUnit").UID).ToList();
            // Counts the distinct UIDs in the hand that also appear in the deck. Four active slots
            // holding a duplicate or a card from outside the deck would give fewer than 4.
            Assert.Equal(4, uids.Distinct().Count(deck.Contains));
            int score = MissionManager.MissionScore, frames = MissionManager.TotFrames;
            Game.Type("wait 2");
            // A two-second wait adds exactly 80 frames, so the match runs at 40 frames per second
            // of game time.
            Assert.Equal(frames + 80, MissionManager.TotFrames);
            Assert.True(MissionManager.MissionScore > score);
            // The timer shows the frames left as minutes and seconds: 2400 frames make a minute
            // and 40 make a second. For example, 7300 frames left gives 7300 / 2400 = 3 and 7300 %
            // 2400 / 40 = 100 / 40 = 2, so the label reads "03:02".
            Assert.Equal(string.Format("{0:00}:{1:00}", (MissionManager.MaxFrames - MissionManager.TotFrames) / 2400,
                (MissionManager.MaxFrames - MissionManager.TotFrames) % 2400 / 40), action.lblTimer.text);
        }
        finally { Game.Leave(); }
    }

    [Fact]
    public void TheAIBuysCardsAndItsUnitsWalkTheirLanesFightAndCrossThePlayersLine()
    {
        try
        {
            Game.Attack(SECTION.MissionAction);
            // The AI's score full, so its first buys come at once whatever pace it plays.
            AIManager.MissionScore = 1000 - AIManager.AIDiff;
            // Returns the first opponent unit that is not a building, or null while the AI has
            // played none.
            GameUnit Walker() => MissionManager.OpponentMovingUnits.FirstOrDefault(u => u.MyDbUnitData.UnitType != MissionManager.UnitType.Building);
            // Polls for at most 60 half-second waits, about 30 seconds, and stops as soon as a
            // walking unit appears.
            for (int i = 0; i < 60 && Walker() == null; i++) Game.Type("wait 0.5");
            var unit = Walker();
            Assert.NotNull(unit);
            float x = unit.transform.position.x;
            // A dropped unit lands for 3 s before it walks.
            Game.Type("wait 4");
            // The x position falls as an opponent unit walks toward the player's side.
            Assert.True(unit.transform.position.x < x);

            // Riflemen of the player's in every lane, as a dropped card spawns them: they meet the AI's units.
            for (int lane = 0; lane < 3; lane++)
                MissionManager.Me.SpawnMovingUnit(CommonDB.AllUnits[0], MissionManager.TotFrames, MissionManager.Team.Player, lane, Vector3.zero);
            // `FindObjectsOfTypeAll` also returns inactive objects, so only active soldiers of the
            // player's team are kept.
            var riflemen = Resources.FindObjectsOfTypeAll(typeof(SoldierController)).Cast<SoldierController>()
                .Where(s => s.gameObject.activeInHierarchy && HomeTests.Get<MissionManager.Team>(s, "MyTeam") == MissionManager.Team.Player).ToList();
            Assert.Equal(3, riflemen.Count);
            // A soldier compares equal to null after Unity destroys it, so a rifleman that was
            // killed counts as hit, as does one with health below its maximum.
            bool Hit() => riflemen.Any(s => s == null || HomeTests.Get<float>(s, "Health") < HomeTests.Get<float>(s, "MaxHealth"));
            for (int i = 0; i < 120 && !Hit(); i++) Game.Type("wait 0.5");
            Assert.True(Hit());

            // Player's riflemen on the field: a healing bomb drawn while the AI has no unit to heal (the EMP
            // blast made one), or a building with every build slot of the AI's taken, spawns nothing.
            DeployTests.Clear();
            MissionManager.Me.SpawnMovingUnit(CommonDB.AllUnits[0], MissionManager.TotFrames, MissionManager.Team.Player, 1, Vector3.zero);
            Game.Type("wait 0.1");
            // This is the AI's live hand array, so writing into it changes the cards the AI plays.
            // The clone keeps the original cards, and they are copied back before the last check.
            var hand = HomeTests.Get<int[]>(MissionManager.Me.AIPlayer, "BottomCardUIDs");
            var cards = (int[])hand.Clone();
            // Fills all four slots with the same card, so any card the AI picks is that one. It
            // then refills the AI's score and runs the AI for one 0.1-second wait. The assertion
            // requires that the wait throws no exception. The AI is switched off again afterwards
            // so it does not keep playing.
            void Draw(int uid)
            {
                for (int i = 0; i < 4; i++) hand[i] = uid;
                AIManager.MissionScore = 1000 - AIManager.AIDiff;
                MissionManager.Me.AIPlayer.enabled = true;
                Assert.Null(Game.Thrown(() => Game.Type("wait 0.1")));
                MissionManager.Me.AIPlayer.enabled = false;
            }
            // The shared unit table is edited in place, so the original `AIType` is restored in
            // `finally` and later tests see the table unchanged.
            var emp = CommonDB.AllUnits[12];
            var aiType = emp.AIType;
            emp.AIType = MissionManager.AIType.HP;
            try { Draw(emp.UID); }
            finally { emp.AIType = aiType; }
            // Places one of the opponent's buildings on every right-hand build pose, so the AI has
            // no free build slot.
            foreach (var pose in MissionManager.Me.BuildPosesRight)
                MissionManager.Me.SpawnMovingUnit(CommonDB.AllUnits[5], MissionManager.TotFrames, MissionManager.Team.Opponent, 0, pose.position);
            Game.Type("wait 0.1");
            // Draws the card with UID 5 while every slot is taken.
            Draw(5);

            // Last, as a unit of several soldiers crossing may take every life and end the match.
            DeployTests.Clear(5);
            cards.CopyTo(hand, 0);
            MissionManager.Me.AIPlayer.enabled = true;
            // The player starts with 5 lives. The loop waits at most 60 seconds for the AI's units
            // to cross the player's line and take at least one.
            for (int i = 0; i < 120 && MissionManager.PlayerLineCross == 5; i++) Game.Type("wait 0.5");
            Assert.True(MissionManager.PlayerLineCross < 5);
        }
        finally { Game.Leave(); }
    }
    [Fact]
    public void AWinByLivesPaysTrophiesMoneyAndAChestTheNextMatchPlaysTheHarderAIAndADrawByTimeEasesItAgain()
    {
        Game.Boot();
        var client = GameManager.Client;
        try
        {
            // Under 10 trophies the match takes what there is and gives it back.
            client.trophy = 4;
            // With a difficulty of 0.75, a win is expected to raise it to 0.75 × 1.05 = 0.7875.
            client.ai_diff = 0.75f;
            int money = client.money, wins = client.win_no;
            Game.Attack(SECTION.MissionAction);
            // Both screens show the trophies the player came with: the stake taken is added back.
            Assert.Equal("4", GUIManager.Section<WidgetMissionStarting>().lblPlayerTrophy.text);
            Assert.Equal("4", GUIManager.Section<WidgetMissionAction>().lblPlayerTrophy.text);
            // The AI's lives gone, as the player's units crossing its line take them.
            MissionManager.OppLineCross = 0;
            Game.WaitFor(SECTION.MissionEnding);
            // The ending screen is read only after an 8-second wait.
            Game.Type("wait 8");
            var end = GUIManager.Section<WidgetMissionEnding>();
            // The prize label starts with '+', which is trimmed before the number is parsed.
            int won = MissionManager.MissionTrophy, prize = int.Parse(end.lblPrizeMoney.text.TrimStart('+'));
            Assert.InRange(won, 17, 22);
            Assert.Equal("+" + won, end.lblTrophy.text);
            Assert.InRange(prize, 20, 29);
            // The player came with 4 trophies, so a win of 17 leaves 21.
            Assert.Equal(4 + won, (int)client.trophy);
            // Money rises by the prize plus the multi-kill bonus the match recorded.
            Assert.Equal(money + prize + MissionManager.MultiKillMoney, (int)client.money);
            Assert.Equal(wins + 1, (int)client.win_no);
            var chest = client.chestlist_data[0];
            // The first chest slot must now hold a chest, that is, an ID other than -1.
            Assert.NotEqual(-1, (int)chest.ChestID);
            Assert.Equal(CommonDB.Chests[chest.ChestID].Name, end.lblChest.text);
            // The difficulty is compared to 4 decimal places: 0.7875 after this win.
            Assert.Equal(0.75f * 1.05f, client.ai_diff, 4);
            Assert.True(end.btnOK.activeSelf);

            Game.Type("tap WidgetMissionEnding.GoMainBase_Clicked");
            Game.WaitFor(SECTION.Home);
            Game.Type("wait 1");
            Assert.Equal($"{4 + won:N0}", GUIManager.Section<WidgetHome>().lbltrophy.text);
            Assert.Equal($"{(int)client.money:N0}", GUIManager.Me.TopWidget.lblMoney.text);

            Game.Attack();
            // The next match runs its AI at the raised difficulty stored on the client.
            Assert.Equal(client.ai_diff, AIManager.AIDiff, 4);
            Game.WaitFor(SECTION.MissionAction);
            // The frame limit is set 40 frames (one second) past the current frame, so the clock
            // runs out before either side takes a life, and the match ends in a draw by time.
            MissionManager.MaxFrames = MissionManager.TotFrames + 40;
            Game.WaitFor(SECTION.MissionEnding);
            Assert.Equal(0, (int)MissionManager.MissionTrophy);
            Assert.Equal(4 + won, (int)client.trophy);
            // After the draw, the difficulty goes from 0.7875 back to 0.75.
            Assert.Equal(0.75f, client.ai_diff, 4);
        }
        finally { Game.Leave(); }
    }

    [Fact]
    public void PauseStopsTheMatchAndResumesRestartsOrExitsToHome()
    {
        try
        {
            Game.Attack(SECTION.MissionAction);
            Game.Type("wait 1", "tap WidgetMissionAction.btnPaused_Clicked");
            Assert.Equal(SECTION.Pause, Game.Section);
            int frames = MissionManager.TotFrames;
            // Two seconds of waiting while paused must add no frames.
            Game.Type("wait 2");
            Assert.Equal(frames, MissionManager.TotFrames);

            Game.Type("tap WidgetPause.btnResume_Clicked");
            Assert.Equal(SECTION.MissionAction, Game.Section);
            Assert.True(MissionManager.TotFrames > frames);

            Game.Type("tap WidgetMissionAction.btnPaused_Clicked", "tap WidgetPause.btnRestart_Clicked");
            Game.WaitFor(SECTION.MissionStarting);
            // A restart resets the frame count to 0 on the starting screen. The next check allows
            // 1 to 20 frames once the action screen is up.
            Assert.Equal(0, MissionManager.TotFrames);
            Game.WaitFor(SECTION.MissionAction);
            Assert.InRange(MissionManager.TotFrames, 1, 20);

            Game.Type("tap WidgetMissionAction.btnPaused_Clicked", "tap WidgetPause.btnExit_Clicked");
            Game.WaitFor(SECTION.Home);
            Assert.Equal(Game_MODE.MainMenu, GameManager.GameMode);
            // Leaving from the pause menu must restore normal time, and the match object must be
            // inactive.
            Assert.Equal(1f, Time.timeScale);
            Assert.False(MissionManager.Me.gameObject.activeSelf);
        }
        finally { Game.Leave(); }
    }
}
