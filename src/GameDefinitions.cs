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
