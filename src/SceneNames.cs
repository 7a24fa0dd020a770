/*
 * Scene names that scene-loading code uses, grouped by role.
 */
using UnityEngine;

public class SceneNames
{
	public static string LOADING = "IntroLoading";
	public static string MENU = "Lobby";
	public static string GAME = "Game";
	public static string TUTORIAL = "GameTutorial";
}
