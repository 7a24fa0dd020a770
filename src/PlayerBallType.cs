/*
 * Each frame, shows the sprite for the ball type of the player whose order matches playerOrder,
 * read from the shared GameManager state.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerBallType : MonoBehaviour
{
	private Image image;

	[SerializeField]
	private int playerOrder;

	[SerializeField]
	private Sprite[] ballTypes;

	private void Awake()
	{
		this.image = base.GetComponent<Image>();
	}

	private void Update()
	{
		if (GameManager.Instance)
		{
			PlayerController playerController = GameManager.Instance.GetGameState().players.Find((PlayerController p) => p.order == this.playerOrder);
			if (playerController)
			{
				// The enum value is the index, so SOLID (3) reads ballTypes[3]; a null slot, such
				// as one for NONE, hides the image.
				Sprite sprite = this.ballTypes[(int)playerController.playerBallType];
				this.image.enabled = sprite;
				this.image.sprite = sprite;
			}
		}
	}
}
