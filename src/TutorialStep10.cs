/*
 * Waits for a spell to be activated and then for a turn to start before it reports step 10.
 * SPELL_ACTIVATED shows the praise text and sets a flag that stays set, and TURN_STARTED reports
 * only once that flag is set. As a result, the report comes at the first turn start after a spell,
 * and again at each later one until OnStepDone removes both listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep10 : TutorialStep {

	bool activatedSpell;
	public Text text;

	void Awake () {
		com.ootii.Messages.MessageDispatcher.AddListener( MessageTypes.SPELL_ACTIVATED, new com.ootii.Messages.MessageHandler(OnSpellActivated) );
		com.ootii.Messages.MessageDispatcher.AddListener( MessageTypes.TURN_STARTED, new com.ootii.Messages.MessageHandler(OnTurnStarted) );
	}

	void OnSpellActivated(com.ootii.Messages.IMessage message) {
		text.text = "Well done!";
		activatedSpell = true;
	}

	void OnTurnStarted(com.ootii.Messages.IMessage message) {
		if (activatedSpell) {
            TutorialManager.Instance.StepDone(10);
		}
	}

	public override IEnumerator OnStepDone() {
		com.ootii.Messages.MessageDispatcher.RemoveListener(MessageTypes.SPELL_ACTIVATED, new com.ootii.Messages.MessageHandler(OnSpellActivated) );
		com.ootii.Messages.MessageDispatcher.RemoveListener(MessageTypes.TURN_STARTED, new com.ootii.Messages.MessageHandler(OnTurnStarted) );
		return null;
	}
}
