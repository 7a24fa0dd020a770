using UnityEngine;

/// <summary>
/// Message types sent through MessageDispatcher.
/// </summary>
public class MessageTypes
{
	public static string TURN_STARTED = "TURN_STARTED";
	public static string SPELL_ACTIVATED = "SPELL_ACTIVATED";
	public static string BALL_POCKETED = "BALL_POCKETED";
	public static string VIDEO_LOADED = "VIDEO_LOADED";
	public static string AIMING_BALL = "AIMING_BALL";
	public static string STARTED_DRAGGING_CUE = "STARTED_DRAGGING_CUE";
}
