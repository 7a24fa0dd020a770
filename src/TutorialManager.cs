using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the tutorial's steps in order with only the current one shown. After the last, the tutorial
/// counts as played and the game goes back to the Lobby as Skip does.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public static TutorialManager Instance;
    [SerializeField]
    private List<TutorialStep> steps;
    private int currentStep;

    private void Awake()
    {
        Instance = this;
        for (int i = 0; i < steps.Count; i++)
        {
            steps[i].gameObject.SetActive(i == 0);
        }
    }

    /// <summary>
    /// Only the current step counts, so a step reported early or twice does nothing.
    /// </summary>
    public void StepDone(int step)
    {
        if (step != currentStep)
        {
            return;
        }
        IEnumerator onStepDone = steps[step].OnStepDone();
        if (onStepDone != null)
        {
            StartCoroutine(onStepDone);
        }
        steps[step].gameObject.SetActive(false);
        currentStep++;
        if (currentStep < steps.Count)
        {
            steps[currentStep].gameObject.SetActive(true);
            return;
        }
        PlayerPrefs.SetInt(PlayerPrefsKeys.PLAYED_TUTORIAL, 1);
        Initiate.Fade(SceneNames.MENU, Color.black, 1f, false);
    }
}
