/*
 * Each frame, fills the attached image by the fraction of turn time left and plays the clock sound
 * while that fraction is 0.3 or less.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class Timer : MonoBehaviour
{
	[SerializeField]
	private AudioSource clockAudio;

	private Image timerBar;

	private void Awake()
	{
		this.timerBar = base.GetComponent<Image>();
	}

	private void Update()
	{
		if (GameManager.Instance)
		{
			float remainingFraction = GameManager.Instance.GetTimeRemaining() / GameManager.Instance.turnTime;
			this.timerBar.fillAmount = remainingFraction;
			// For example, 3 of 10 seconds left gives 0.3, which starts the clock; a larger
			// fraction stops it.
			if (remainingFraction <= 0.3 && !this.clockAudio.isPlaying)
			{
				this.clockAudio.Play();
			}
			else if (remainingFraction > 0.3 && this.clockAudio.isPlaying)
			{
				this.clockAudio.Stop();
			}
		}
	}
}
