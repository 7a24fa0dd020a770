/*
 * Hides the pointing finger as soon as the current player's spells widget is visible, then reports
 * step 5 half a second later. The flag keeps the delayed report from being scheduled more than
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialStep05 : TutorialStep {

	bool openedSpellsWidget;
	public GameObject finger;

	void Update() {
		Debug.Log(GameManager.Instance.GetCurrentPlayer().IsSpellsWidgetVisible());
		if (!openedSpellsWidget && GameManager.Instance.GetCurrentPlayer().IsSpellsWidgetVisible()) {
			openedSpellsWidget = true;
			finger.SetActive(false);
			Invoke("Finish", 0.5f);
		}
	}

	void Finish() {
		TutorialManager.Instance.StepDone(5);
	}

	public override IEnumerator OnStepDone() {
		return null;
	}
}
