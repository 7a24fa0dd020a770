/*
 * Reports step 1 as done on each AIMING_BALL message from Awake onward. OnStepDone removes the
 * listener registered in Awake and returns no routine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialStep01 : TutorialStep {

	void Awake() {
		com.ootii.Messages.MessageDispatcher.AddListener( MessageTypes.AIMING_BALL, new com.ootii.Messages.MessageHandler(OnBallAimed) );
	}

	public void OnBallAimed(com.ootii.Messages.IMessage message) {
        TutorialManager.Instance.StepDone(1);
	}

	public override IEnumerator OnStepDone() {
		com.ootii.Messages.MessageDispatcher.RemoveListener( MessageTypes.AIMING_BALL, new com.ootii.Messages.MessageHandler(OnBallAimed) );
		return null;
	}
}
