/*
 * Reports step 7 on every frame in which the current player has no selected spell; with no flag,
 * each such frame reports it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialStep07 : TutorialStep {
    // Update is called once per frame
    void Update () {
		PlayerSpell selectedSpell = GameManager.Instance.GetCurrentPlayer().GetSpells().Find(s => s.isSelected);
		if (selectedSpell == null) {
			TutorialManager.Instance.StepDone(7);
		}
    }

	public override IEnumerator OnStepDone() {
		return null;
	}
}
