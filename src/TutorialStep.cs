/*
 * Base for tutorial steps: each returns a routine from OnStepDone, and the shown steps use it for
 * cleanup and return null.
 */
using System.Collections;
using UnityEngine;

public abstract class TutorialStep : MonoBehaviour {
    public abstract IEnumerator OnStepDone();
}
