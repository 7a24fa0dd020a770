/*
 * When called, loads the menu scene through a black fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkipTutorialButton : MonoBehaviour
{
	public void SkipTutorial()
	{
		Initiate.Fade(SceneNames.MENU, Color.black, 1f, false);
	}
}
