using System;

/// <summary>
/// A spell a player holds and can put on a ball.
/// </summary>
[Serializable]
public class PlayerSpell
{
	public CatalystType type;
	public bool isSelected;
}
