/*
 * Each frame, copies the name of the player whose order equals playerOrder into the attached Text;
 * nothing changes while there is no GameManager or no matching player.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class PlayerName : MonoBehaviour
{
	private Text playerName;

	[SerializeField]
	private int playerOrder;

	private void Awake()
	{
		this.playerName = base.GetComponent<Text>();
	}

	private void Update()
	{
		if (GameManager.Instance)
		{
			PlayerController playerController = GameManager.Instance.GetGameState().players.Find((PlayerController p) => p.order == this.playerOrder);
			if (playerController)
			{
				this.playerName.text = playerController.GetName();
			}
		}
	}
}
