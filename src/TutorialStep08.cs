/*
 * Listens for AIMING_BALL and reports step 8 only when the aimed ball, carried as the message data
 * and cast to Ball, is number 2. OnStepDone removes the listener.
 */
using com.ootii.Messages;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialStep08 : TutorialStep {
	public void Awake() {
		MessageDispatcher.AddListener( MessageTypes.AIMING_BALL, new MessageHandler(OnAimingBall) );
	}

	private void OnAimingBall(IMessage message) {
		Ball ball = (Ball)message.Data;
		if (ball.number == 2) {
			TutorialManager.Instance.StepDone(8);
		}
	}

	public override IEnumerator OnStepDone() {
		MessageDispatcher.RemoveListener( MessageTypes.AIMING_BALL, new MessageHandler(OnAimingBall) );
		return null;
	}
}
