/*
 * PlayerPrefs key strings, each one identical to its field name.
 */
using UnityEngine;

public class PlayerPrefsKeys
{
	public static string CHAT_ROOM_KEY = "CHAT_ROOM_KEY";
	public static string PLAYED_TUTORIAL = "PLAYED_TUTORIAL";
	public static string PLAYFAB_DISPLAY_NAME = "PLAYFAB_DISPLAY_NAME";
    public static string PLAYFAB_ID = "PLAYFAB_ID";
}
