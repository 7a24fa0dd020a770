/*
 * Each test starts a local match, sets up balls, catalysts or spells, then drives play with text
 * commands through Do and advances time with Run, Until or UntilInput before asserting on the
 * shared State, on catalysts under balls and on spawned spell objects. Which spell a "select"
 * command picks depends on the current player's spell list order, which the first test pins as
 * COMBUSTION, TIME, FIREBALL, with any added spell taking index 3.
 */
using System.Collections.Generic;
using System.Linq;
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CatalystType;
using static Play;

public class SpellTests
{
    /// <summary>
    /// Reads whoever Game reports at the moment of access, so after a shot passes the turn it
    /// refers to the other player.
    /// </summary>
    static PlayerController Current { get { return Game.GetCurrentPlayer(); } }
    /// <summary>
    /// Null means no Catalyst component was found anywhere under the ball, not a catalyst with an
    /// empty type.
    /// </summary>
    static CatalystType? CatalystOn(int ball) { return Ball(ball).GetComponentInChildren<Catalyst>()?.GetCatalystType(); }

    [Fact]
    public void AStartingSpellIsPutOnTheTappedBallAndUsedUp()
    {
        LocalMatch();
        Assert.Equal(new[] { COMBUSTION, TIME, FIREBALL }, Current.GetSpells().Select(s => s.type));
        // Without the "spells" command first, select and tap place nothing, so ball 5 stays
        // without a catalyst.
        Do("select 1", "tap 5", "run 0.1");
        Assert.Null(CatalystOn(5));
        Do("spells", "select 1", "tap 5", "run 0.1");
        Assert.Equal(TIME, CatalystOn(5));
        // Placing the catalyst takes TIME out of the list, leaving the other two in their old
        // order.
        Assert.Equal(new[] { COMBUSTION, FIREBALL }, Current.GetSpells().Select(s => s.type));
        // The used spell no longer lets a tap place anything, so ball 6 gets no catalyst.
        Do("tap 6", "run 0.1");
        Assert.Null(CatalystOn(6));
    }

    [Fact]
    public void CombustionPushesTheBallsAroundAndTheTurnWaitsForIt()
    {
        LocalMatch();
        Park(1, 2);
        LineUp(1, 2, 3f);
        // Ball 2 is set at an offset of (0.38, -1.14, 0) from ball 1, and the dot product at the
        // push check is positive only if ball 2 then moved further away along that same offset.
        Vector3 hit = Ball(1).transform.position, side = hit + new Vector3(0.38f, -1.14f, 0);
        Ball(2).transform.position = side;
        // The list is made before the shot so the activation message it raises is caught.
        List<IMessage> cast = Listen(MessageTypes.SPELL_ACTIVATED);
        Do("spells", "select 0", "tap 1", "power 1", "shoot");
        Until(() => cast.Count == 1, 2);
        Combustion spell = Assert.IsType<Combustion>(cast[0].Data);
        Run(0.1f);
        Assert.Equal("CombustionIcon", ((List<Image>)Get(Find<PlayerSpellUI>("SpellsP2"), "spellIcons"))[0].sprite.name);
        Assert.True(Vector3.Dot(Ball(2).transform.position - side, side - hit) > 0);
        // All balls are stopped, yet after 1.5 seconds the phase is still GAME, so the turn is
        // held while the Combustion object lives.
        State.balls.ForEach(b => b.GetComponent<BallMovement>().Stop());
        Run(1.5f);
        Assert.Equal(GamePhase.GAME, State.phase);
        // Unity's bool conversion makes the spell false once its object is destroyed.
        Until(() => !spell, 1.5f);
        UntilInput();
    }

    [Fact]
    public void FireballSendsTwoFireballsSixtyDegreesApartForTenSeconds()
    {
        LocalMatch();
        Park(1);
        LineUp(1, 2, 3f);
        Do("spells", "select 2", "tap 1", "power 1", "shoot");
        Until(() => State.spells.Count == 2, 2);
        // Both fireballs belong to side 1, the caster.
        Assert.All(State.spells, s => Assert.Equal(1, s.playerSide));
        float cast = Time.time;
        Run(0.1f);
        Vector3[] v = State.spells.Select(s => s.GetComponent<Rigidbody>().velocity).ToArray();
        // Unit vectors sixty degrees apart have a dot product of cos 60° = 0.5, allowed within
        // 0.49 to 0.51.
        Assert.InRange(Vector3.Dot(v[0].normalized, v[1].normalized), 0.49f, 0.51f);
        Until(() => State.spells.Count == 0, 6);
        // Elapsed time is counted from the Time.time taken when both fireballs first appeared.
        Assert.InRange(Time.time - cast, 9.9f, 10.2f);
    }

    [Fact]
    public void TimereaverPutsTheCueBallBackOnTheOwnersNextTurnAndGoesOnTheOpponents()
    {
        LocalMatch();
        Park(1, 2);
        LineUp(1, 2);
        Shoot();
        // The cue ball position after the owner's first shot is what Rewind must bring back.
        Vector3 before = Game.GetWhiteBallPosition();
        // Index 1 is TIME here, putting the catalyst on ball 2 before the shot at it.
        Do("spells", "select 1", "tap 2");
        LineUp(2, 5);
        Shoot();
        Run(0.1f);
        Vector3 after = Game.GetWhiteBallPosition();
        Assert.NotEqual(before, after);
        Do("click Rewind", "run 0.1");
        Assert.Equal(before, Game.GetWhiteBallPosition());
        // A second input on Fire4[1] undoes the rewind, putting the cue ball back where the last
        // shot left it.
        Do("button Fire4[1]", "run 0.1");
        Assert.Equal(after, Game.GetWhiteBallPosition());

        Do("aim 90");
        Shoot();
        // After this shot the turn passes to player 2, and with it the Timereaver and its Rewind
        // button are gone.
        Assert.Equal(2, State.currentPlayer);
        Assert.DoesNotContain(State.spells, s => s is Timereaver);
        Assert.Null(Shown("Rewind(Clone)"));
    }

    [Fact]
    public void APocketsPowerUpGoesToThePlayerAndFreezeHoldsAnOpponentsBall()
    {
        LocalMatch();
        Park(1, 2, 9);
        // Range(10, 6) marks balls 10 to 15 as potted, leaving 9 as the one stripe on the table.
        foreach (int n in Enumerable.Range(10, 6)) Ball(n).Set("_isPoted", true);
        Game.GetPockets()[2].Initialize(FREEZE);
        LineUp(1, 2);
        Shoot();
        // The FREEZE pocket set on pocket 2 adds its spell at the end of the current player's
        // list.
        Assert.Equal(FREEZE, Current.GetSpells().Last().type);

        Ball(2).transform.position = new Vector3(0, 1, 0);
        Ball(9).transform.position = new Vector3(-3, -2, 0);
        // Index 3 is the FREEZE spell just added after the three starting ones.
        Do("spells", "select 3", "tap 2");
        Aim(Ball(2).transform.position);
        Shoot();
        Assert.Equal(2, State.currentPlayer);
        Run(0.1f);
        Freeze freeze = Assert.IsType<Freeze>(Assert.Single(State.spells));
        // The freeze lands on ball 9, the opponent's one remaining ball.
        Assert.Equal(Ball(9).GetComponent<BallMovement>(), freeze.selectedBall);
        Assert.NotNull(Shown("FreezeAura"));
        Vector3 frozen = Ball(9).transform.position;
        Aim(frozen);
        Do("power 1", "shoot", "run 1");
        Assert.Equal(frozen, Ball(9).transform.position);
        // The cue ball did touch a ball, yet ball 9 did not move.
        Assert.NotEqual(BallType.NONE, Ball(0).GetFirstBallTouchedType());

        // A group potted out on a scratch keeps its type, and the 8 is then the ball to freeze.
        UntilInput();
        Current.playerBallType = BallType.SOLID;
        foreach (Ball b in State.balls.FindAll(b => b.GetBallType() == BallType.SOLID)) b.Set("_isPoted", true);
        // 3 - currentPlayer gives the other side: 1 becomes 2 and 2 becomes 1.
        Ball(8).GetComponent<PhotonView>().RPC("RPC_InstantiateSpell", PhotonTargets.All, PhotonNetwork.AllocateViewID(), 3 - State.currentPlayer, FREEZE);
        Run(0.1f);
        Assert.Equal(Ball(8).GetComponent<BallMovement>(), State.spells.OfType<Freeze>().Last().selectedBall);
    }

    [Fact]
    public void ShadowCanopyOnAPottedBallRaisesCanopiesOverThePocketsOnTheOpponentsTurn()
    {
        LocalMatch();
        Park(1);
        // The added SHADOW becomes index 3 in the spell list.
        Current.GetSpells().Add(new PlayerSpell { type = SHADOW });
        Do("spells", "select 3", "tap 1");
        LineUp(1, 2);
        Shoot();
        Assert.IsType<ShadowCanopy>(Assert.Single(State.spells));
        // No canopies show on the owner's turn.
        Assert.Null(Shown("Canopy(Clone)"));
        Do("aim 180");
        Shoot();
        Run(0.1f);
        IEnumerable<Vector3> canopies = Object.FindObjectsOfType<GameObject>().Where(g => g.name == "Canopy(Clone)").Select(g => g.transform.position);
        // Canopy x and y must match the pocket positions in order; z is dropped before comparing.
        Assert.Equal(Scenes.PocketPositions, canopies.Select(c => new Vector3(c.x, c.y, 0)));
    }

    [Fact]
    public void BlindHidesTheOpponentsAimLine()
    {
        LocalMatch();
        Park(2);
        Current.GetSpells().Add(new PlayerSpell { type = BLIND });
        Ball(2).transform.position = Vector3.zero;
        Aim(Vector3.zero);
        Do("spells", "select 3", "tap 2", "run 0.1");
        // The aim line is still shown on the caster's own turn.
        Assert.NotNull(Shown("AimLine"));
        Shoot();
        Assert.Equal(2, State.currentPlayer);
        Run(0.1f);
        Assert.Null(Shown("AimLine"));
    }

    [Fact]
    public void AFourthSpellOfOneTypeIsRemovedAtOnce()
    {
        LocalMatch();
        int[] balls = { 1, 2, 3, 4 };
        // All four balls get COMBUSTION catalysts before any is activated.
        foreach (int n in balls) Ball(n).GetComponent<CatalystManager>().SetActivatedCatalyst(COMBUSTION);
        Run(0.1f);
        foreach (int n in balls) Ball(n).GetComponent<PhotonView>().RPC("RPC_ActivateCatalyst", PhotonTargets.All);
        Run(0.1f);
        // Of four activations only three spells remain, in State and as objects in the scene.
        Assert.Equal(3, State.spells.Count);
        Assert.Equal(3, Object.FindObjectsOfType<Combustion>().Length);
    }

    [Fact]
    public void CatalystsFireOnTheirOwnEventAndATriggerDiscardsTheOthers()
    {
        LocalMatch();
        Park(1, 2, 3);
        Ball(1).GetComponent<CatalystManager>().SetActivatedCatalyst(SHADOW);
        Ball(2).GetComponent<CatalystManager>().SetActivatedCatalyst(COMBUSTION);
        Ball(3).GetComponent<CatalystManager>().SetActivatedCatalyst(SHADOW);
        Run(0.1f);
        // Ball 2 is moved into pocket 0, yet no spell starts and its catalyst is gone.
        Ball(2).transform.position = Scenes.PocketPositions[0];
        Run(0.1f);
        Assert.Empty(State.spells);
        Assert.Null(CatalystOn(2));
        // Potting ball 3 with SHADOW starts a single ShadowCanopy.
        Ball(3).transform.position = Scenes.PocketPositions[3];
        Run(0.1f);
        Assert.IsType<ShadowCanopy>(Assert.Single(State.spells));

        Ball(1).transform.position = new Vector3(0, 1, 0);
        Aim(Ball(1).transform.position);
        Do("power 1", "shoot", "run 1");
        // Hitting ball 1 first leaves one spell and keeps SHADOW on ball 1.
        Assert.Equal(BallType.SOLID, Ball(0).GetFirstBallTouchedType());
        Assert.Single(State.spells);
        Assert.Equal(SHADOW, CatalystOn(1));

        // A late joiner's ball has no catalyst when the buffered spell RPC comes.
        Ball(4).GetComponent<PhotonView>().RPC("RPC_InstantiateSpell", PhotonTargets.All, PhotonNetwork.AllocateViewID(), 2, COMBUSTION);
        // The spell is still made, with playerSide taken from the RPC argument 2.
        Assert.Equal(2, Assert.Single(Object.FindObjectsOfType<Combustion>()).playerSide);
    }
}
