using System.Collections.Generic;

/// <summary>
/// The match as GameManager keeps it: phase, turn, clock, players, balls and active spells.
/// </summary>
public class GameState
{
	public GamePhase phase = GamePhase.WAITING_PLAYERS;
	public int currentPlayer;
	public float timeRemaining;
	public List<PlayerController> players = new List<PlayerController>();
	public List<Ball> balls = new List<Ball>();
	public List<Spell> spells = new List<Spell>();
	public List<Ball> ballsPotedOnTurn = new List<Ball>();
	public bool firstTurn = true;
	public bool canMoveWhiteBall;
	public int? winner;
}
