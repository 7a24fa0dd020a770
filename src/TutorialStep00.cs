/*
 * Clicking the overlay button reports step 0 as done to TutorialManager; OnStepDone has nothing to
 * undo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep00 : TutorialStep {

	public Button overlay;

	// Use this for initialization
	void Awake () {
		overlay.onClick.AddListener(() => {
			TutorialManager.Instance.StepDone(0);
		});
	}

	public override IEnumerator OnStepDone() {
		return null;
	}
}
