/*
 * On the first frame a GameManager exists, it summons the tutorial's spell balls, puts the white
 * ball at its start point and zeroes the player's rotation input, all only once. Clicking the
 * overlay reports step 4.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep04 : TutorialStep {

	bool hasSummoned;
	public Button overlay;

	void Awake() {
		overlay.onClick.AddListener(() => {
			TutorialManager.Instance.StepDone(4);
		});
	}

	void Update() {
		if (GameManager.Instance && !hasSummoned) {
			hasSummoned = true;
			GameManager.Instance.Tutorial_SummonSpellBalls();
			GameManager.Instance.MoveWhiteBall(GameManager.Instance.whiteBallStartPoint);
			GameManager.Instance.GetCurrentPlayer().SetRotationInput(0f);
		}
	}

	public override IEnumerator OnStepDone() {
		return null;
	}
}
