using System;
using UnityEngine;

/// <summary>
/// Numeric order matters: PlayerBallType indexes its sprite array by these values.
/// </summary>
public enum BallType
{
	NONE,
	WHITE,
	STRIPED,
	SOLID,
	BALL8
}

[Serializable]
public enum CatalystType
{
	NONE,
	COMBUSTION,
	TIME,
	FIREBALL,
	BLIND,
	FREEZE,
	BLOCK_POCKET,
	SHADOW,
    LIGHTINING
}

public enum CPUState
{
	IDLE,
	AIMING,
	SHOOTING
}

/// <summary>
/// GameManager's phases, in the order a turn goes through them; a new GameState starts in WAITING_PLAYERS.
/// </summary>
public enum GamePhase
{
	WAITING_PLAYERS,
	PREPARE_BALLS,
	WAIT_PLAYER_INPUT,
	GAME,
	WAIT_MASTER_RESPONSE,
	LOAD_NEXT_TURN,
	FINISH
}
