// Playing the computer (superpowers, leaving, replaying), the UNet board, and the board rules of
// DGameManager.
// Rule tests set the board through the scene's DPoints; the board's partners are the example's
// (example/ScenePlay.cs). Random choices are made deterministic by leaving only one choice.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using State = DPlayer.DPlayingStates;

public class PlayTests
{
    /// <summary>
    /// The current play scene's manager. Play sets it, every helper here reads it, and each test
    /// replaces it through Play or Board.
    /// </summary>
    private static DGameManager g;

    private static DPoint P(int row, int col) { return g.boardPoints[row, col]; }

    private static DPoint At(DPlace place) { return g.boardPoints[place.row, place.col]; }

    /// <summary>
    /// The 24 points are 3 rows of 8. Index i maps to row i / 8 and column i % 8, so index 13 is
    /// point 1 5.
    /// </summary>
    private static IEnumerable<DPoint> All() { return Enumerable.Range(0, 24).Select(i => g.boardPoints[i / 8, i % 8]); }

    /// <summary>The point's two lines, each as its two partners.</summary>
    private static DPoint[][] Lines(DPoint p) { return new[] { new[] { At(p.p1), At(p.p2) }, new[] { At(p.p3), At(p.p4) } }; }

    /// <summary>
    /// The neighbours a stone could move to, as getMovablePointsOfStone reports them.
    /// </summary>
    private static IEnumerable<DPoint> Neighbours(DPoint p) { return g.getMovablePointsOfStone(p); }

    /// <summary>From Home: the play menu, solo, then the level; answers the game's manager.</summary>
    private static DGameManager Play(string level = "onEasy")
    {
        // Goes through the play menu and solo mode, then clicks the level's button; the default is
        // the easy level.
        Game.Do("click GameManager.OnShowPlayCanvas", "click GameManager.OnSoloPlayer", "click GameManager." + level);
        Game.Until(() => Game.InScene("PlayScene"), 10, "the play scene");
        // A tenth of a second of frames after the scene loads, before its manager is read and its
        // board used.
        Game.Do("wait 0.1");
        return g = Game.The<DGameManager>();
    }

    /// <summary>A guest's easy game with the computer set aside, for the rule tests.</summary>
    private static void Board()
    {
        Game.GuestHome();
        Play();
        // With the computer off, taps on player 2's turn place player 2's stones, so each test
        // drives both sides.
        g.player2.isComputerPlayer = false;
    }

    /// <summary>Puts the player's stones on the points given as row, col pairs.</summary>
    private static void Put(int player, params int[] rc)
    {
        // rc holds row and column pairs: Put(1, 0, 1, 0, 2) puts player 1 on 0 1 and 0 2.
        for (int i = 0; i < rc.Length; i += 2) P(rc[i], rc[i + 1]).setOccupiedWith(player);
    }

    /// <summary>
    /// Taps through the scene's input, so the game handles it like a player's touch.
    /// </summary>
    private static void Tap(DPoint p) { Game.Do("tap " + p.myPlace.row + " " + p.myPlace.col); }

    /// <summary>Runs the frames, skipping the clock on past the computer's delays, until it is the player's turn again.</summary>
    private static void Computer()
    {
        // Each poll skips half a second of clock past the computer's delays. It stops once turn is
        // 1 and player 1 is no longer idle.
        Game.Until(() => { Engine.Skip(0.5); return g.turn == 1 && g.player1.playingState != State.idle; }, 10, "the computer's turn");
    }

    /// <summary>A player's pick: a free, ice-free point closing a line, else one starting a line, else the first free one.</summary>
    private static DPoint Choose()
    {
        // Free means empty and with no ice (getHf is 0).
        List<DPoint> free = All().Where(p => p.getOccupiedWith() == 0 && p.getHf() == 0).ToList();
        // First choice: a point whose two partners in a line are both player 1's, which closes
        // that line. Second: a point with one partner player 1's and none player 2's. Otherwise
        // the first free point.
        return free.FirstOrDefault(p => Lines(p).Any(l => l.All(q => q.getOccupiedWith() == 1)))
            ?? free.FirstOrDefault(p => Lines(p).Any(l => l.Count(q => q.getOccupiedWith() == 1) == 1 && l.All(q => q.getOccupiedWith() != 2)))
            ?? free[0];
    }

    /// <summary>Removes a stone if a line of the player's asks for it, then lets the computer play.</summary>
    private static void EndTurn()
    {
        // If the last tap made a line, the first removable stone is taken so the turn can pass to
        // the computer.
        if (g.turn == 1 && g.player1.playingState == State.removeStone) Tap(All().First(g.canRemoveStone));
        Computer();
    }

    private static Server.WebApiServer.User ServerUser(string email)
    {
        // The server's user list is read under its lock, as Result does with the results list.
        lock (Game.Api.Users) return Game.Api.Users.First(u => u.sebar_user_email == email);
    }

    private static Server.WebApiServer.GameResult Result(string email)
    {
        int id = ServerUser(email).sebar_user_id;
        Server.WebApiServer.GameResult result = null;
        // Polls for the most recent result the server holds for this user.
        Game.Until(() => { lock (Game.Api.Results) return (result = Game.Api.Results.LastOrDefault(r => r.user_id == id)) != null; }, 10, "the result sent");
        return result;
    }

    // ---- play the computer ----

    [Fact]
    public void EasyGameByTapsToAWinSendsTheResult()
    {
        string email = Game.RegisterToHome();
        Play();
        // The easy level starts with no ice on the board.
        Assert.DoesNotContain(All(), p => p.getHf() > 0);
        // Plays until player 1 has made a line and must remove a stone.
        while (g.player1.playingState != State.removeStone)
        {
            // A line has to come before player 1's 12 stones in hand run out.
            Assert.True(g.player1.numberOfStones > 0, "no line made before the hand ran out");
            int computerStones = All().Count(p => p.getOccupiedWith() == 2);
            DPoint pick = Choose();
            Tap(pick);
            Assert.Equal(1, pick.getOccupiedWith());
            // The turn passes only when the tap made no line. The computer's reply then adds
            // exactly one stone to the board.
            if (g.turn == 2)
            {
                Computer();
                Assert.Equal(computerStones + 1, All().Count(p => p.getOccupiedWith() == 2));
            }
        }
        int gained = g.player1.numberOfGainedStones;
        DPoint taken = All().First(g.canRemoveStone);
        Tap(taken);
        Assert.Equal(0, taken.getOccupiedWith());
        // Taking a stone raises player 1's gained count by one.
        Assert.Equal(gained + 1, g.player1.numberOfGainedStones);
        Computer();

        // The end of the game, set through the board: no stones in hand, one move from a second
        // line, five stones gained.
        foreach (DPoint p in All())
        {
            // Clears every stone and freeze from the board.
            p.setOccupiedWith(0);
            p.freez = false;
        }
        g.player1.numberOfStones = g.player2.numberOfStones = 0;
        g.player1.numberOfGainedStones = 5;
        g.player2.numberOfGainedStones = 2;
        Put(1, 0, 1, 0, 2, 1, 0, 2, 5);
        Put(2, 2, 3, 2, 6);
        g.player1.playingState = State.moveStone;
        Game.Do("tap 1 0");
        Assert.True(P(0, 0).isGlowing());
        Game.Do("tap 0 0");
        Assert.Equal(new[] { 1, 0 }, new[] { P(0, 0).getOccupiedWith(), P(1, 0).getOccupiedWith() });
        Assert.Equal(State.removeStone, g.player1.playingState);
        // Taking 2 3 is the sixth stone gained, with two lines, so player 1 wins and the result is
        // sent.
        Game.Do("tap 2 3");
        Assert.True(g.WinnerUI.activeSelf);
        Server.WebApiServer.GameResult result = Result(email);
        Assert.Equal("Win", result.condition);
        // The server's achievement progress after the win, in the order it lists achievements.
        Assert.Equal(new[] { 1, 1, 6, 6 }, ServerUser(email).achievements.Select(a => a.progress));
        Game.Until(() => UserManager.instance.UserData.user_data.sebar_user_ex_points == 1, 10, "the user data the server answered");
        Assert.Equal(1, UserManager.instance.UserData.user_data.achievements.First(a => a.achievement_id == 1).progress);
        // A win keeps all 5 lives.
        Assert.Equal(5, PlayerPrefs.GetInt("p_lifes"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MediumIceTakesATurnAndALossCostsALife()
    {
        string email = Game.RegisterToHome();
        Play("onMedium");
        List<DPoint> iced = All().Where(p => p.getHf() > 0).ToList();
        // The medium level starts with between 3 and 5 iced points.
        Assert.InRange(iced.Count, 3, 2 + 1 + 2);
        // The computer is one stone from its second line and sixth stone; the player's stone at
        // 2 4 is its to take.
        foreach (DPoint p in new[] { P(1, 0), P(1, 1), P(1, 2), P(2, 4) }) p.setHf(0);
        // The computer holds 1 1 and 1 2, so 1 0, freed of ice just above, closes its line.
        Put(2, 1, 1, 1, 2);
        Put(1, 2, 4);
        g.player2.numberOfFreezedLines = 1;
        g.player2.numberOfGainedStones = 5;
        DPoint ice = iced.First(p => p.getHf() > 0);
        // At hf 2, a tap cracks the ice to 1 and places nothing. The turn passes, and player 1's
        // hand stays at 12.
        ice.setHf(2);
        Tap(ice);
        Assert.Equal(new[] { 1, 0, 2, 12 }, new[] { ice.getHf(), ice.getOccupiedWith(), g.turn, g.player1.numberOfStones });
        // The computer closes its line at 1 0 and takes player 1's stone at 2 4; that makes its
        // sixth stone and second line, so it wins.
        Game.Until(() => { Engine.Skip(0.5); return g.LosserUI.activeSelf; }, 10, "the computer to win");
        Assert.Equal(new[] { 2, 0 }, new[] { P(1, 0).getOccupiedWith(), P(2, 4).getOccupiedWith() });
        // The loss costs a life, taking 5 down to 4.
        Assert.Equal(4, PlayerPrefs.GetInt("p_lifes"));
        Assert.Equal("Lose", Result(email).condition);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HardTimerPassesTheTurnAfterFifteenSeconds()
    {
        Game.GuestHome();
        Play("onHard");
        Assert.True(g.TimerUI.activeSelf);
        // On the hard level every iced point starts at hf 2.
        Assert.All(All().Where(p => p.getHf() > 0), p => Assert.Equal(2, p.getHf()));
        Assert.InRange(All().Count(p => p.getHf() > 0), 3, 5 + 2 + 4);
        // After 14 s the turn is still player 1's, and the timer shows 00:01, which puts the limit
        // at 15 s.
        Game.Seconds(14);
        Engine.Frame();
        Assert.Equal(1, g.turn);
        Assert.Equal("00:01", g.TimerText.text);
        // The clock is skipped one second at a time until the timer passes the turn.
        Game.Until(() => { Engine.Skip(1); return g.turn == 2; }, 5, "the turn to pass");
        // A turn lost to the timer places nothing, so player 1's hand is still 12. The computer
        // then plays one stone, taking its hand to 11.
        Assert.Equal(12, g.player1.numberOfStones);
        Computer();
        Assert.Equal(11, g.player2.numberOfStones);

        // A game over stops the clock: no more turns pass.
        int turn = g.turn;
        // After gameOverAction, 31 s of clock pass and the turn does not change.
        g.gameOverAction(DGameManager.WinState.lose);
        Game.Seconds(31);
        Assert.Equal(turn, g.turn);
        Assert.Empty(Engine.Exceptions);
    }

    // ---- superpowers ----

    [Fact]
    public void SuperpowersChangeRemoveShuffleAndMeltAndAreReported()
    {
        string email = Game.RegisterToHome();
        Play("onMedium");
        // One ordinary move each, so the computer has a stone on the board.
        Tap(Choose());
        Computer();

        DPoint theirs = All().First(p => p.getOccupiedWith() == 2);
        // ChangeColor turns the tapped computer stone into player 1's.
        Game.Do("click SuperPowers.ChangeColor");
        Tap(theirs);
        Assert.Equal(1, theirs.getOccupiedWith());
        EndTurn();

        theirs = All().First(g.canRemoveStone);
        // RemoveStone takes the tapped removable computer stone off the board.
        Game.Do("click SuperPowers.RemoveStone");
        Tap(theirs);
        Assert.Equal(0, theirs.getOccupiedWith());
        EndTurn();

        // Picks a removable computer stone that has a free, ice-free neighbour. The neighbour must
        // not close a player 1 line, so placing on it asks for no removal.
        theirs = All().First(p => g.canRemoveStone(p) && Neighbours(p).Any(q => q.getOccupiedWith() == 0 && q.getHf() == 0));
        DPoint mine = Neighbours(theirs).First(q => q.getOccupiedWith() == 0 && q.getHf() == 0 && !Lines(q).Any(l => l.All(x => x.getOccupiedWith() == 1)));
        Tap(mine);
        Computer();
        Game.Do("click SuperPowers.ShuffleTwoStones");
        // ShuffleTwoStones: tapping player 1's stone marks the neighbouring computer stone as
        // shuffling, and tapping that stone swaps the two.
        Tap(mine);
        Assert.True(theirs.isShuffling());
        Tap(theirs);
        Assert.Equal(new[] { 2, 1 }, new[] { mine.getOccupiedWith(), theirs.getOccupiedWith() });
        EndTurn();

        DPoint ice = All().First(p => p.getHf() > 0);
        // MindIce melts the tapped ice to 0 without placing a stone, and the turn passes.
        Game.Do("click SuperPowers.MindIce");
        Tap(ice);
        Assert.Equal(new[] { 0, 0, 2 }, new[] { ice.getHf(), ice.getOccupiedWith(), g.turn });

        // Each power was used once, and every count is now 0: in the local user data, on the power
        // buttons' labels, and then on the server.
        Assert.All(UserManager.instance.UserData.user_data.superpower, s => Assert.Equal(0, s.SuperpowerCount));
        Assert.All(g.superPowers.numberOfStones, t => Assert.Equal("0 Stones.", t.text));
        Game.Until(() => ServerUser(email).superpower.All(s => s.SuperpowerCount == 0), 10, "the uses reported");
        Assert.Empty(Engine.Exceptions);
    }

    // ---- leave or replay ----

    [Fact]
    public void LeaveOrReplayAGame()
    {
        Game.GuestHome();
        Play();
        // Escape opens the back panel and continue closes it. The back button opens it again, and
        // a tap on 0 0 still takes a turn.
        Game.Do("key escape");
        Assert.True(g.BackUI.activeSelf);
        Game.Do("click DGameManager.continuePressed");
        Assert.False(g.BackUI.activeSelf);
        Game.Do("click DGameManager.OnBackPressed");
        Assert.True(g.BackUI.activeSelf);
        Game.Do("tap 0 0");
        Computer();

        DGameManager old = g;
        Game.Do("click DGameManager.playAgain");
        // The scene has reloaded once the manager is a different instance. g is then set to the
        // new one.
        Game.Until(() => Game.The<DGameManager>() != old, 5, "the scene reloaded");
        Game.Do("wait 0.1");
        g = Game.The<DGameManager>();
        Assert.True(Game.InScene("PlayScene"));
        // The reloaded board is empty and the back panel is closed.
        Assert.All(All(), p => Assert.Equal(0, p.getOccupiedWith()));
        Assert.False(g.BackUI.activeSelf);

        Game.Do("click DGameManager.goHome");
        Game.Until(() => Game.InScene("HomeNoLogin"), 5, "Home");
        // Going home keeps 5 lives, while going home and losing costs one.
        Assert.Equal(5, PlayerPrefs.GetInt("p_lifes"));
        Game.Do("wait 0.2");
        Play();
        Game.Do("click DGameManager.goHomeAndLose");
        Game.Until(() => Game.InScene("HomeNoLogin"), 5, "Home");
        Assert.Equal(4, PlayerPrefs.GetInt("p_lifes"));
        Assert.Empty(Engine.Exceptions);
    }

    // ---- the UNet board ----

    [Fact]
    public void UNetBoardTapsPlaceStonesAndLinesScore()
    {
        // The UNet board is a separate scene. Its MGameManager keeps boardPoints static.
        Game.Start("UNetBoard");
        // The taps alternate between the players. The sequence ends with player 1 having to remove
        // a stone.
        Game.Do("wait 0.1", "tap 0 0", "tap 2 3", "tap 0 1", "tap 2 5", "tap 0 0", "tap 0 2");
        MGameManager m = Game.The<MGameManager>();
        Assert.Equal(MPlayer.MPlayingStates.removeStone, m.player1.playingState);
        // The stones of a closed line are frozen.
        Assert.True(MGameManager.boardPoints[0, 1].freez);
        // Tapping 0 1 removes nothing. Tapping 2 3 takes player 2's stone, after which the turn is
        // player 2's, with hands of 9 and 10.
        Game.Do("tap 0 1", "tap 2 3", "wait 0.1");
        Assert.Equal(0, MGameManager.boardPoints[2, 3].occupiedWith);
        Assert.Equal(1, MGameManager.boardPoints[0, 1].occupiedWith);
        Assert.Equal(new[] { 2, 9, 10 }, new[] { m.turn, m.player1.numberOfStones, m.player2.numberOfStones });
        Assert.Equal(MPlayer.MPlayingStates.addStone, m.player2.playingState);
        string shown = Game.Show();
        // The labels show player 1's one line and one gained stone.
        Assert.Contains("Player1Line \"Lines: 1\"", shown);
        Assert.Contains("Player1Stones \"Gain: 1\"", shown);

        // A line with none of the other's stones removable takes one from its hand and passes the turn.
        MGameManager.boardPoints[2, 4].occupiedWith = 2;
        Game.Do("tap 2 6");
        Assert.Equal(new[] { 1, 8, 1 }, new[] { m.turn, m.player1.numberOfStones, m.player2.numberOfGainedStones });
        Assert.Equal(MPlayer.MPlayingStates.addStone, m.player1.playingState);
        Assert.Empty(Engine.Exceptions);
    }

    // ---- the board rules (DGameManager) ----

    [Fact]
    public void TwoLinesAtOnceCountOnceOnACornerAndGiveASecondPlayOnASide()
    {
        Board();
        // Tapping 0 0 closes 0 0 to 0 2 and 0 6 to 0 0 together at a corner. This counts as one
        // line and gives one extra play.
        Put(1, 0, 1, 0, 2, 0, 7, 0, 6);
        Put(2, 2, 3, 2, 5, 2, 6);
        Game.Do("tap 0 0");
        Assert.Equal(new[] { 1, 1 }, new[] { g.player1.numberOfFreezedLines, g.player1.numberOfNextPlays });
        Assert.All(new[] { P(0, 0), P(0, 1), P(0, 2), P(0, 6), P(0, 7) }, p => Assert.True(p.freez));
        Assert.Equal(State.removeStone, g.player1.playingState);
        // Taking 2 3 passes the turn to player 2. Its tap on 1 1 then leaves that point empty.
        Game.Do("tap 2 3");
        Assert.Equal(2, g.turn);
        Game.Do("tap 1 1");
        Assert.Equal(0, P(1, 1).getOccupiedWith());

        g.changeTurn();
        Put(1, 1, 2, 1, 4, 0, 3, 2, 3);
        Game.Do("tap 1 3");
        Assert.Equal(new[] { 3, 2 }, new[] { g.player1.numberOfFreezedLines, g.player1.numberOfNextPlays });
        // The first removal keeps the turn and leaves one extra play. The second removal passes
        // the turn, making three stones gained.
        Game.Do("tap 2 5");
        Assert.Equal(new[] { 1, 1 }, new[] { g.turn, g.player1.numberOfNextPlays });
        Assert.Equal(State.removeStone, g.player1.playingState);
        Game.Do("tap 2 6");
        Assert.Equal(new[] { 2, 3 }, new[] { g.turn, g.player1.numberOfGainedStones });
    }

    [Fact]
    public void ComputersSecondPlayTakesASecondStoneThenTheTurnComesBack()
    {
        Board();
        g.player2.isComputerPlayer = true;
        // With these stones, 1 3 gives the computer two lines at a side. It takes two of player
        // 1's three board stones, leaving one.
        Put(2, 1, 2, 1, 4, 0, 3, 2, 3);
        Put(1, 0, 0, 2, 0);
        Game.Do("tap 2 6");
        Computer();
        Assert.Equal(new[] { 2, 2, 1 }, new[] { P(1, 3).getOccupiedWith(), g.player2.numberOfGainedStones, All().Count(p => p.getOccupiedWith() == 1) });
    }

    [Fact]
    public void FrozenStonesCannotBeRemovedAndAStoneInHandIsTakenInstead()
    {
        Board();
        Put(2, 2, 0, 2, 1, 2, 2, 2, 4);
        foreach (DPoint p in new[] { P(2, 0), P(2, 1), P(2, 2) }) p.freez = true;
        Put(1, 0, 1, 0, 2);
        // Only the unfrozen 2 4 is removable, and player 1's own stone never is.
        Assert.Equal(new[] { P(2, 4) }, g.getRemovableStones());
        Assert.False(g.canRemoveStone(P(0, 1)));
        // A tap on the frozen 2 1 removes nothing and keeps the turn; a tap on 2 4 removes it and
        // passes the turn.
        Game.Do("tap 0 0", "tap 2 1");
        Assert.Equal(new[] { 2, 1 }, new[] { P(2, 1).getOccupiedWith(), g.turn });
        Game.Do("tap 2 4");
        Assert.Equal(new[] { 0, 2 }, new[] { P(2, 4).getOccupiedWith(), g.turn });
        Assert.Empty(g.getRemovableStones());

        // A line with only frozen stones of the other's on the board takes one from its hand.
        g.changeTurn();
        Put(1, 0, 4);
        Game.Do("tap 0 3");
        Assert.Equal(new[] { 11, 2, 2 }, new[] { g.player2.numberOfStones, g.player1.numberOfGainedStones, g.turn });
        Assert.Equal(2, P(2, 1).getOccupiedWith());

        // Two lines at a side with nothing to take: the second play goes with the turn.
        g.changeTurn();
        // Closing two lines at 1 3 finds nothing removable. After the forced turn change, player
        // 1's tap on 1 6 is followed by player 2's turn.
        Put(1, 1, 2, 1, 4, 2, 3);
        Game.Do("tap 1 3");
        g.changeTurn();
        Game.Do("tap 1 6");
        Assert.Equal(2, g.turn);
    }

    [Fact]
    public void StonesMoveToFreeIceFreeNeighboursAroundTheRingButNotAcrossRows()
    {
        Board();
        g.player1.numberOfStones = g.player2.numberOfStones = 0;
        Put(1, 0, 0, 1, 0, 2, 7);
        Put(2, 2, 3, 2, 5);
        P(0, 1).setHf(1);
        P(1, 0).freez = true;
        // From 0 0, 0 1 is iced and 1 0 is occupied, so only 0 7 is left. The ring wraps, so
        // column 7 neighbours column 0.
        Assert.Equal(new[] { P(0, 7) }, g.getAvailableMovablePointsOfStone(P(0, 0)));
        // From 2 7 the ring gives 2 0 and 2 6, and the side link gives 1 7.
        Assert.Equal(new[] { P(2, 0), P(2, 6), P(1, 7) }, g.getAvailableMovablePointsOfStone(P(2, 7)));
        Assert.False(g.canMoveStone(P(1, 0)));
        Assert.False(g.canMoveStone(P(2, 3)));

        g.player1.playingState = State.moveStone;
        // The frozen stone at 1 0 cannot be selected. Selecting 0 0 lights only 0 7.
        Game.Do("tap 1 0", "tap 0 0");
        Assert.Equal(new[] { P(0, 7) }, All().Where(p => p.isGlowing()));
        // A tap on 2 0, which does not glow, moves nothing.
        Game.Do("tap 2 0");
        Assert.Equal(new[] { 1, 0 }, new[] { P(0, 0).getOccupiedWith(), P(2, 0).getOccupiedWith() });
        Game.Do("tap 0 7");
        Assert.Equal(new[] { 0, 1 }, new[] { P(0, 0).getOccupiedWith(), P(0, 7).getOccupiedWith() });
        Assert.DoesNotContain(All(), p => p.isGlowing());
        Assert.Equal(2, g.turn);
        // Once the move is made, the highlights go out and player 2 moves next, also in the moving
        // phase.
        Assert.Equal(State.moveStone, g.player2.playingState);
    }

    [Fact]
    public void ShuffleSwapsWithAnUnfrozenStoneOfTheOthersAndScoresTheLine()
    {
        Board();
        Put(1, 0, 1, 0, 2, 1, 0, 2, 5);
        Put(2, 0, 0, 0, 7, 2, 4);
        P(0, 7).freez = P(2, 5).freez = true;
        // Shuffling needs neighbouring points holding stones of both players, with the other's
        // stone unfrozen. An empty point, one's own stone or a frozen stone all fail.
        Assert.True(g.canShuffleStoneToPoint(P(1, 0), P(0, 0)));
        Assert.False(g.canShuffleStoneToPoint(P(1, 0), P(1, 1)));
        Assert.False(g.canShuffleStoneToPoint(P(0, 1), P(0, 2)));
        Assert.False(g.canShuffleStoneToPoint(P(0, 1), P(0, 7)));
        Assert.False(g.canShuffleStone(P(2, 5)));
        Assert.True(g.canShuffleStone(P(1, 0)));

        g.selectedPointToShuffle = P(1, 0);
        // The swap puts player 1 on 0 0, closing 0 0 to 0 2. The moved stone at 1 0 and 2 4 become
        // removable, while 0 7 stays frozen.
        g.shuffleStone(P(0, 0));
        Assert.Equal(new[] { 2, 1 }, new[] { P(1, 0).getOccupiedWith(), P(0, 0).getOccupiedWith() });
        Assert.Equal(1, g.player1.numberOfFreezedLines);
        Assert.Equal(State.removeStone, g.player1.playingState);
        Assert.Equal(new[] { P(1, 0), P(2, 4) }, g.getRemovableStones());
    }

    [Fact]
    public void TwoLinesAndSixStonesWinAndTooFewMovableStonesEndTheGame()
    {
        Board();
        // Six stones are already gained. The first line's removal of 2 4 does not win, because
        // only one line has been made.
        g.player1.numberOfGainedStones = 6;
        Put(1, 0, 1, 0, 2, 1, 2, 1, 4);
        Put(2, 2, 4, 2, 6);
        Game.Do("tap 0 0");
        Assert.Equal(State.removeStone, g.player1.playingState);
        Game.Do("tap 2 4");
        Assert.False(g.WinnerUI.activeSelf);
        g.changeTurn();
        // The second line, 1 2 to 1 4, wins at once, before any removal, so 2 6 stays.
        Game.Do("tap 1 3");
        Assert.True(g.WinnerUI.activeSelf);
        Assert.Equal(2, P(2, 6).getOccupiedWith());

        // No stones in hand: a turn that leaves the next player one movable stone ends the game.
        Board();
        g.player1.numberOfStones = g.player2.numberOfStones = 0;
        g.player2.numberOfGainedStones = 3;
        Put(1, 0, 0, 1, 2);
        Put(2, 2, 4);
        g.player1.playingState = State.moveStone;
        // After the move, player 2 has a single stone to move, so the game ends. Player 1 is shown
        // the losing UI and loses a life.
        Game.Do("tap 0 0", "tap 0 1");
        Assert.True(g.LosserUI.activeSelf);
        Assert.False(g.WinnerUI.activeSelf);
        Assert.Equal(4, PlayerPrefs.GetInt("p_lifes"));
    }

    [Fact]
    public void ComputerPrefersTwoLinesThenOneThenALineStartThenLessIce()
    {
        Board();
        g.turn = 2;
        // Point 2 0 closes both 2 0 to 2 2 and 2 6 to 2 0, which makes two lines, so it is chosen
        // first.
        Put(2, 0, 5, 0, 6, 2, 1, 2, 2, 2, 7, 2, 6);
        Assert.Same(P(2, 0), g.getEmptyStoneToPlay());
        Put(1, 2, 0);
        Assert.Same(P(0, 4), g.getEmptyStoneToPlay());
        Put(1, 0, 4, 0, 0);
        // With only line starts left, five calls all give 0 1, so the choice is fixed.
        Assert.All(Enumerable.Range(0, 5), _ => Assert.Same(P(0, 1), g.getEmptyStoneToPlay()));
        foreach (DPoint p in All().Where(p => p.getOccupiedWith() == 0)) p.setHf(2);
        P(1, 5).setHf(1);
        // When every free point is iced, the least ice wins: 1 5 at hf 1 is chosen over the points
        // at 2.
        Assert.Same(P(1, 5), g.getEmptyStoneToPlay());

        // On ice the computer's turn cracks it and places nothing.
        P(1, 5).setHf(2);
        // Turn 1 and changeTurn hand the turn to the computer, which is on again.
        g.turn = 1;
        g.player2.isComputerPlayer = true;
        g.changeTurn();
        Computer();
        // The computer's point 0 1 cracks from hf 2 to 1 and holds no stone. The computer's hand
        // stays at 12.
        Assert.Equal(new[] { 1, 0, 12 }, new[] { P(0, 1).getHf(), P(0, 1).getOccupiedWith(), g.player2.numberOfStones });
    }
}
