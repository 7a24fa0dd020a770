/*
 * Reports step 6 once, on the first frame in which the current player has any selected spell; the
 * flag stops repeat reports.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialStep06 : TutorialStep {
	bool hasSelectedSpell;
	
	// Update is called once per frame
	void Update () {
		PlayerSpell selectedSpell = GameManager.Instance.GetCurrentPlayer().GetSpells().Find(s => s.isSelected);
		if (selectedSpell != null && !hasSelectedSpell) {
			hasSelectedSpell = true;
			TutorialManager.Instance.StepDone(6);
		}
	}

	public override IEnumerator OnStepDone() {
		return null;
	}
}
