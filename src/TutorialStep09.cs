/*
 * Reports step 9 as done on STARTED_DRAGGING_CUE, listening from Awake until OnStepDone removes
 * the handler. Each such message in between reports the step again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep09 : TutorialStep {

	void Awake() {
		com.ootii.Messages.MessageDispatcher.AddListener( MessageTypes.STARTED_DRAGGING_CUE, new com.ootii.Messages.MessageHandler(OnStartedDraggingCue) );
	}

	private void OnStartedDraggingCue(com.ootii.Messages.IMessage message) {
        TutorialManager.Instance.StepDone(9);
	}

	public override IEnumerator OnStepDone() {
		com.ootii.Messages.MessageDispatcher.RemoveListener( MessageTypes.STARTED_DRAGGING_CUE, new com.ootii.Messages.MessageHandler(OnStartedDraggingCue) );
		return null;
	}
}
