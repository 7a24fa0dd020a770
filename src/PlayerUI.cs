/*
 * Each frame, reads the shared GameManager state to drive the local player's HUD. It plays a sound
 * when the phase turns to waiting for input, and shows the stripes or solids notice once the local
 * ball type is set outside the tutorial. Escape opens the settings menu, and at the finish a win
 * or loss image appears.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour
{
	[SerializeField]
	private Image finishGameMessage;

	[SerializeField]
	private Sprite youWinSprite;

	[SerializeField]
	private Sprite youLostSprite;

	[SerializeField]
	private Image ballTypeMessage;

	[SerializeField]
	private Sprite stripesSprite;

	[SerializeField]
	private Sprite solidSprite;

	[SerializeField]
	private AudioSource changeTurnAudio;

	[SerializeField]
	private GameObject settingsMenu;

	private bool alreadyShown;

	/// <summary>
	/// Starting at PREPARE_BALLS rather than WAIT_PLAYER_INPUT lets the sound play even if the
	/// first frame already waits for input.
	/// </summary>
	private GamePhase currentPhase = GamePhase.PREPARE_BALLS;

	private void Update()
	{
		if (GameManager.Instance.GetGameState().phase == GamePhase.WAIT_PLAYER_INPUT && this.currentPhase != GamePhase.WAIT_PLAYER_INPUT)
		{
			this.changeTurnAudio.Play();
		}
		// The phase is stored after the check, so the sound plays only on the frame the phase
		// changes into WAIT_PLAYER_INPUT.
		this.currentPhase = GameManager.Instance.GetGameState().phase;

		PlayerController myPlayer = GameManager.Instance.GetMyPlayer();
		
		if (myPlayer && myPlayer.playerBallType != BallType.NONE && !this.alreadyShown && !GameManager.Instance.isTutorial)
		{
			this.ShowPlayerBallTypeMessage(myPlayer.playerBallType);
			this.alreadyShown = true;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			settingsMenu.SetActive(true);
		}
		
		if (GameManager.Instance.GetGameState().players.Count < 2)
		{
			return;
		}

		// IsActive stops this from running again once the image is shown; a null winner never
		// equals order, so it shows the loss image.
		if (GameManager.Instance.GetGameState().phase == GamePhase.FINISH && !this.finishGameMessage.IsActive())
		{
			int order = GameManager.Instance.GetMyPlayer().order;
			int? winner = GameManager.Instance.GetGameState().winner;
			if (winner == order)
			{
				this.finishGameMessage.sprite = this.youWinSprite;
				this.finishGameMessage.gameObject.SetActive(true);
			}
			else
			{
				this.finishGameMessage.sprite = this.youLostSprite;
				this.finishGameMessage.gameObject.SetActive(true);
			}
		}
	}

	private void OnGUI()
	{
	}

	private void ShowPlayerBallTypeMessage(BallType ballType)
	{
		if (ballType == BallType.STRIPED)
		{
			this.ballTypeMessage.sprite = this.stripesSprite;
			this.ballTypeMessage.gameObject.SetActive(true);
		}
		if (ballType == BallType.SOLID)
		{
			this.ballTypeMessage.sprite = this.solidSprite;
			this.ballTypeMessage.gameObject.SetActive(true);
		}
	}
}
