/*
 * End-to-end tests that start the program through the Play helpers, enter a local or CPU match and
 * drive it with the host's text commands while frames run until a condition holds. Assertions read
 * the game state, messages collected by Listen, and UI components found by object name. The theory
 * bypasses shooting: it sets groups, potted flags and the first-hit type by reflection and RPC,
 * then calls the turn-judging RPC and checks the outcome. Each test boots the program again
 * through Start or LocalMatch.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.CORE.OOTII;
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static BallType;
using static Play;

public class MatchTests
{
    /// <summary>
    /// Single throws when no player, or more than one, has the order, so a test fails at once if
    /// the match has not made its players.
    /// </summary>
    static PlayerController Player(int order) { return State.players.Single(p => p.order == order); }

    [Fact]
    public void ALocalMatchRacksTheBallsAimsShootsAndJudgesTheTurn()
    {
        Start();
        List<IMessage> turns = Listen(MessageTypes.TURN_STARTED), aims = Listen(MessageTypes.AIMING_BALL), drags = Listen(MessageTypes.STARTED_DRAGGING_CUE);
        Do("click LocalMatch");
        Until(() => Game && State.players.Count == 2);
        // All sixteen balls, 0 to 15, are racked, yet no turn message has gone out when both
        // players exist; the first one comes only once input is awaited, naming player 1.
        Assert.Equal(Enumerable.Range(0, 16), State.balls.Select(b => b.number).OrderBy(n => n));
        Assert.Empty(turns);
        UntilInput();
        Assert.Equal(Player(1), ((TurnInfo)Assert.Single(turns).Data).player);

        // Aiming along +x for 0.1 s sends one aim message naming ball 1, whose position is kept to
        // prove it moved after the shot.
        Do("aim 0", "run 0.1");
        Assert.Equal(Ball(1), Assert.Single(aims).Data);
        Vector3 apex = Ball(1).transform.position;
        Do("power 0.5");
        Assert.Single(drags);
        Do("shoot", "run 1.5");
        // After 1.5 s the balls still roll, so the phase is still GAME; once input returns,
        // firstTurn has cleared and a second turn message has gone out.
        Assert.Equal(GamePhase.GAME, State.phase);
        Assert.NotEqual(apex, Ball(1).transform.position);
        UntilInput();
        Assert.False(State.firstTurn);
        Assert.Equal(2, turns.Count);
    }

    [Fact]
    public void ABallShotWithSpinAtACushionComesBackAndPlaysTheBumperSound()
    {
        LocalMatch();
        // With no arguments, Park moves every object ball off the table to (-20 - number, -20, 0),
        // for example ball 5 to (-25, -20, 0), so the cue ball travels alone.
        Park();
        AudioSource bumper = (AudioSource)Get(Ball(0), "hitBumperAudio");
        Do("aim 180", "spin 0.5 0", "power 0.5", "shoot");
        Assert.NotEqual(Vector3.zero, Ball(0).GetComponent<Rigidbody>().angularVelocity);
        Assert.False(bumper.isPlaying);
        // A positive x velocity within 3 s marks the rebound off the left cushion; by then the
        // bumper sound plays and the cue ball lies between -9 and -8.5 in x.
        Until(() => Ball(0).GetComponent<Rigidbody>().velocity.x > 0, 3);
        Assert.True(bumper.isPlaying);
        Assert.InRange(Game.GetWhiteBallPosition().x, -9f, -8.5f);
    }

    [Fact]
    public void PottingSetsTheGroupsAndKeepsTheTurnAFoulOrTheClockPassesIt()
    {
        LocalMatch();
        Park(1);
        LineUp(1, 2);
        Shoot();
        Assert.True(Ball(1).isPoted);
        // Potting a solid first gives player 1 solids and player 2 stripes, and player 1 shoots
        // again without ball in hand.
        Assert.Equal((1, false, SOLID, STRIPED), (State.currentPlayer, State.canMoveWhiteBall, Player(1).playerBallType, Player(2).playerBallType));

        // With ball 1 gone, aiming at 180 hits nothing, a foul that gives player 2 the turn with
        // ball in hand, used at once to place the cue ball at (-6, 1, 0).
        Do("aim 180");
        Shoot();
        Assert.Equal((2, true), (State.currentPlayer, State.canMoveWhiteBall));
        Do("place -6 1");
        Assert.Equal(new Vector3(-6, 1, 0), Game.GetWhiteBallPosition());

        // With no shot taken, the clock runs out and the turn goes back to player 1, again with
        // ball in hand.
        Until(() => State.currentPlayer == 1);
        Assert.True(State.canMoveWhiteBall);
    }

    [Fact]
    public void PottingTheEightWinsShowsTheBannerAndGoesBackToTheLobby()
    {
        LocalMatch();
        Park(8);
        // Setting player 1's group to the eight makes potting ball 8 a win instead of a loss.
        Player(1).playerBallType = BALL8;
        LineUp(8, 2);
        Do("power 1", "shoot");
        Until(() => State.phase == GamePhase.FINISH);
        Assert.Equal(1, State.winner);
        Assert.False(PhotonNetwork.room.open);
        Run(0.1f);
        Assert.Equal("YouWin", Find<Image>("FinishBanner").sprite.name);
        // After the banner, the scene returns to the menu within 4.5 s and the room is left.
        Until(() => SceneManager.GetActiveScene().name == SceneNames.MENU, 4.5f);
        Assert.False(PhotonNetwork.inRoom);
    }

    [Fact]
    public void TheCpuAimsAtItsNearestBallAndShoots()
    {
        Start();
        PlayerNetwork.Instance.CreateRoom("CPURoom", SceneNames.GAME, false, true, true);
        Until(() => Game && State.players.Count == 2);
        List<IMessage> aims = Listen(MessageTypes.AIMING_BALL);
        // The test only waits for the CPU's turn and never issues a command, so any aim and shot
        // by player 2 come from the CPU.
        Until(() => State.currentPlayer == 2 && State.phase == GamePhase.WAIT_PLAYER_INPUT);
        // With groups, a potted ball of its own on a rail beside the table, nearer than ball 1, is not aimed at.
        Player(2).playerBallType = BallType.SOLID;
        Ball(2).Set("_isPoted", true).Set("active", false).transform.position = new Vector3(0, 6, 0);
        Vector3 white = Game.GetWhiteBallPosition();
        Until(() => State.phase == GamePhase.GAME, 20);
        // Exactly one aim message is sent by player 2 within 20 s, naming ball 1, and 0.5 s later
        // the cue ball has moved.
        Assert.Equal(Ball(1), Assert.Single(aims, m => ReferenceEquals(m.Sender, Player(2))).Data);
        Run(0.5f);
        Assert.NotEqual(white, Game.GetWhiteBallPosition());
        UntilInput();
    }

    [Fact]
    public void TheScreenShowsNamesGroupsClockAndTurnAndEscapeLeaves()
    {
        Start();
        Do("type PlayerNameInput Alice", "click SetName", "click LocalMatch");
        Until(() => Game && State.phase == GamePhase.WAIT_PLAYER_INPUT);
        Run(0.1f);
        // The typed name replaces player 1's label, while player 2 keeps its default.
        Assert.Equal(("Alice", "Player 2"), (Find<Text>("NameP1").text, Find<Text>("NameP2").text));
        // No group icon shows before the groups are set.
        Assert.False(Find<Image>("GroupP1").enabled);
        Assert.True(Find<AudioSource>("PlayerUI").isPlaying);
        Assert.Equal(1, Find<Animator>("TimerPointer").GetInteger("currentPlayer"));
        Park(1);
        LineUp(1, 2);
        Shoot();
        Run(0.1f);
        Assert.Equal(("Solids", "Stripes", "Solids"), (Find<Image>("GroupP1").sprite.name, Find<Image>("GroupP2").sprite.name, Find<Image>("GroupBanner").sprite.name));

        AudioSource clock = (AudioSource)Get(Find<Timer>("Timer"), "clockAudio");
        Assert.False(clock.isPlaying);
        // The timer's fill falls as the clock runs; once it reaches 0.3 or less, the clock sound
        // plays a frame later.
        Until(() => Find<Image>("Timer").fillAmount <= 0.3f);
        Run(0.1f);
        Assert.True(clock.isPlaying);
        Until(() => State.currentPlayer == 2);
        Run(0.1f);
        Assert.Equal(2, Find<Animator>("TimerPointer").GetInteger("currentPlayer"));

        // Escape and then a click on Leave return to the menu scene and leave the room.
        Do("key Escape", "run 0.1", "click Leave", "run 0.1");
        Assert.Equal(SceneNames.MENU, SceneManager.GetActiveScene().name);
        Assert.False(PhotonNetwork.inRoom);
    }

    /// <summary>
    /// RemoveEmptyEntries makes an empty list give no numbers, where int.Parse would throw on the
    /// empty string; "0,8" gives 0 and 8.
    /// </summary>
    static IEnumerable<int> Numbers(string list) { return list.Split(',', System.StringSplitOptions.RemoveEmptyEntries).Select(int.Parse); }

    /// <summary>
    /// For example, the second row pots the cue ball and the eight while groups are set, so player
    /// 2 wins; the thirteenth pots 7 after 1 to 6, so player 1 keeps the turn and moves to the
    /// eight.
    /// </summary>
    [Theory]
    // groups of players 1 and 2, first ball the cue ball hit, balls potted on the shot and before it;
    // then the player in turn, ball in hand, the winner (0: none) and the groups after.
    [InlineData(NONE, NONE, SOLID, "0", "", 2, true, 0, NONE, NONE)]
    [InlineData(SOLID, STRIPED, SOLID, "0,8", "", 0, false, 2, SOLID, STRIPED)]
    [InlineData(NONE, NONE, SOLID, "0,3", "", 2, true, 0, SOLID, STRIPED)]
    [InlineData(STRIPED, SOLID, STRIPED, "0,3", "", 2, true, 0, STRIPED, SOLID)]
    [InlineData(SOLID, STRIPED, NONE, "", "", 2, true, 0, SOLID, STRIPED)]
    [InlineData(SOLID, STRIPED, SOLID, "8", "", 0, false, 2, SOLID, STRIPED)]
    [InlineData(SOLID, STRIPED, SOLID, "8", "1,2,3,4,5,6,7", 0, false, 1, SOLID, STRIPED)]
    [InlineData(BALL8, STRIPED, BALL8, "8", "1,2,3,4,5,6,7", 0, false, 1, BALL8, STRIPED)]
    [InlineData(NONE, NONE, SOLID, "8", "", 0, false, 2, NONE, NONE)]
    [InlineData(SOLID, STRIPED, SOLID, "3", "", 1, false, 0, SOLID, STRIPED)]
    [InlineData(SOLID, STRIPED, SOLID, "", "", 2, false, 0, SOLID, STRIPED)]
    [InlineData(SOLID, STRIPED, STRIPED, "", "", 2, true, 0, SOLID, STRIPED)]
    [InlineData(SOLID, STRIPED, SOLID, "7", "1,2,3,4,5,6", 1, false, 0, BALL8, STRIPED)]
    [InlineData(SOLID, STRIPED, SOLID, "", "9,10,11,12,13,14,15", 2, false, 0, SOLID, BALL8)]
    [InlineData(NONE, NONE, STRIPED, "12", "", 1, false, 0, STRIPED, SOLID)]
    public void LoadNextTurnJudgesTheShot(BallType p1, BallType p2, BallType firstHit, string potted, string before,
        int next, bool ballInHand, int winner, BallType p1After, BallType p2After)
    {
        LocalMatch();
        Player(1).playerBallType = p1;
        Player(2).playerBallType = p2;
        List<Ball> earlier = Numbers(before).Select(n => Play.Ball(n)).ToList();
        // Balls potted earlier and those of this shot are all flagged as potted, but only the
        // earlier ones are recorded as potted before the shot, so the judge sees the rest as this
        // shot's.
        foreach (Ball b in earlier.Concat(Numbers(potted).Select(n => Play.Ball(n)))) b.Set("_isPoted", true);
        Game.Set("ballsPotedBeforeShoot", earlier);
        Ball(0).GetComponent<PhotonView>().RPC("RPC_SetFirstBallTouchedType", PhotonTargets.All, firstHit);
        Game.GetComponent<PhotonView>().RPC("RPC_LoadNextTurn", PhotonTargets.All);
        Assert.Empty(Engine.exceptions);
        Assert.Equal(winner == 0 ? null : winner, State.winner);
        // Without a winner, the phase after judging is PREPARE_BALLS, not input, and only then are
        // the turn and ball in hand checked.
        Assert.Equal(winner == 0 ? GamePhase.PREPARE_BALLS : GamePhase.FINISH, State.phase);
        if (winner == 0) Assert.Equal((next, ballInHand), (State.currentPlayer, State.canMoveWhiteBall));
        Assert.Equal((p1After, p2After), (Player(1).playerBallType, Player(2).playerBallType));
    }

    [Fact]
    public void PrepareBallsGivesThreeOfTheSixPocketsAPowerUp()
    {
        LocalMatch();
        // Repeating the private PrepareBalls 20 times checks that the count of three power-up
        // pockets holds on every call, not just once.
        for (int i = 0; i < 20; i++)
        {
            typeof(GameManager).GetMethod("PrepareBalls", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Game, null);
            Assert.Equal(3, Game.GetPockets().Count(p => p.GetPowerUp() != CatalystType.NONE));
        }
    }
}
