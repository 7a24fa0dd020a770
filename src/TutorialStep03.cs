/*
 * Waits for a pocketed ball and then for a turn to start before it reports step 3. BALL_POCKETED
 * changes the text to praise and sets the flag, and TURN_STARTED reports only once that flag is
 * set, so a turn that starts with no pocket does nothing. OnStepDone removes both listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep03 : TutorialStep {

	/// <summary>
	/// Stays true once set, so each later TURN_STARTED reports the step again until the listeners
	/// are removed.
	/// </summary>
	bool pocketed;

	public Text text;

	void Awake () {
		com.ootii.Messages.MessageDispatcher.AddListener( MessageTypes.BALL_POCKETED, new com.ootii.Messages.MessageHandler(OnBallPocketed) );
		com.ootii.Messages.MessageDispatcher.AddListener( MessageTypes.TURN_STARTED, new com.ootii.Messages.MessageHandler(OnTurnStarted) );
	}

	void OnBallPocketed(com.ootii.Messages.IMessage message) {
		text.text = "Well done!";
		pocketed = true;
	}

	void OnTurnStarted(com.ootii.Messages.IMessage message) {
		if (pocketed) {
            TutorialManager.Instance.StepDone(3);
		}
	}

	public override IEnumerator OnStepDone() {
		com.ootii.Messages.MessageDispatcher.RemoveListener(MessageTypes.BALL_POCKETED, new com.ootii.Messages.MessageHandler(OnBallPocketed) );
		com.ootii.Messages.MessageDispatcher.RemoveListener(MessageTypes.TURN_STARTED, new com.ootii.Messages.MessageHandler(OnTurnStarted) );
		return null;
	}
}
