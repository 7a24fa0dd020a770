namespace Assets.Scripts.CORE.OOTII
{
	/// <summary>
	/// Data of the TURN_STARTED message: the player whose turn starts.
	/// </summary>
	public class TurnInfo
	{
		public PlayerController player;

		public TurnInfo(PlayerController player)
		{
			this.player = player;
		}
	}
}
