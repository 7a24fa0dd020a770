/*
 * Each frame, copies the current player from GameManager's state into the Animator's currentPlayer
 * integer, so animator transitions can follow whose turn it is.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TimerPointer : MonoBehaviour
{
	private Animator timerPointerAnim;

	private void Awake()
	{
		this.timerPointerAnim = base.GetComponent<Animator>();
	}

	private void Update()
	{
		if (GameManager.Instance)
		{
			int currentPlayer = GameManager.Instance.GetGameState().currentPlayer;
			this.timerPointerAnim.SetInteger("currentPlayer", currentPlayer);
		}
	}
}
