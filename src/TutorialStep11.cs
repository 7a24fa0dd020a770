/*
 * Clicking the overlay button reports step 11 to TutorialManager; OnStepDone has nothing to undo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep11 : TutorialStep {

	public Button overlay;

	void Awake() {
		overlay.onClick.AddListener(() => {
			TutorialManager.Instance.StepDone(11);
		});
	}

	public override IEnumerator OnStepDone() {
		return null;
	}
}
