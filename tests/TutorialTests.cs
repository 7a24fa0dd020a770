/*
 * Plays the HowToPlay tutorial in a local match, following progress through TutorialManager's
 * non-public currentStep and the live TutorialStep objects. Tests check that steps advance only on
 * the current step's event, that PLAYED_TUTORIAL is set only by finishing, and that finishing or
 * skipping returns to a menu that can start a normal match.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Play;

public class TutorialTests
{
    static int Step { get { return (int)Get(TutorialManager.Instance, "currentStep"); } }

    static void Tutorial()
    {
        LocalMatch("HowToPlay");
        // The tutorial starts with only balls 0 and 1 and the Step00 object.
        Assert.Equal(new[] { 0, 1 }, State.balls.Select(b => b.number).OrderBy(n => n));
        Assert.Equal(new[] { "Step00" }, Object.FindObjectsOfType<TutorialStep>().Select(s => s.name));
    }

    static void BackInTheLobbyForALocalMatch()
    {
        // Waits up to five seconds for the menu, then checks the lobby is online, out of any room,
        // and can start a non-tutorial match.
        Until(() => SceneManager.GetActiveScene().name == SceneNames.MENU && Shown("MenuCanvas"), 5);
        Assert.False(PhotonNetwork.inRoom);
        Assert.False(PhotonNetwork.offlineMode);
        Do("click LocalMatch");
        Until(() => Game && !Game.isTutorial && State.players.Count == 2);
    }

    [Fact]
    public void EachStepIsDoneByWhatItWaitsForThenTheTutorialCountsAsPlayed()
    {
        Tutorial();
        Do("click Overlay", "aim 90", "run 0.1");
        Assert.Equal(1, Step);
        Aim(Scenes.TutorialBall);
        // Aiming at the tutorial ball and setting power finishes two steps, from 1 to 3.
        Do("run 0.1", "power 1", "run 0.1");
        Assert.Equal(3, Step);
        Do("shoot");
        Until(() => Step == 4);
        Assert.True(Ball(1).isPoted);
        // Potting ball 1 brings balls 2 to 4 onto the table.
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, State.balls.Select(b => b.number).OrderBy(n => n));
        Do("click Overlay", "spells");
        Until(() => Step == 6, 1);
        Do("select 0", "run 0.1", "tap 2", "run 0.1");
        Assert.Equal(8, Step);
        Aim(Scenes.TutorialSpellBalls[0]);
        Do("run 0.1", "power 1", "run 0.1");
        Assert.Equal(10, Step);
        Do("shoot");
        Until(() => Find<Text>("Text").text == "Well done!", 2);
        Until(() => Step == 11);
        // At step 11 the tutorial is not yet counted as played; the final overlay click sets it to
        // 1.
        Assert.Equal(0, PlayerPrefs.GetInt(PlayerPrefsKeys.PLAYED_TUTORIAL));
        Do("click Overlay", "run 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefsKeys.PLAYED_TUTORIAL));
        BackInTheLobbyForALocalMatch();
    }

    [Fact]
    public void OnlyTheCurrentStepCountsOnce()
    {
        Tutorial();
        // Reporting a step other than the current one is ignored.
        TutorialManager.Instance.StepDone(1);
        Assert.Equal(0, Step);
        TutorialManager.Instance.StepDone(0);
        // Repeating step 0 advances only once, and Step00 is replaced by Step01.
        TutorialManager.Instance.StepDone(0);
        Assert.Equal(1, Step);
        Assert.Equal(new[] { "Step01" }, Object.FindObjectsOfType<TutorialStep>().Select(s => s.name));
    }

    [Fact]
    public void SkipLeavesTheTutorialRoomForTheLobby()
    {
        Tutorial();
        Do("click SkipTutorial");
        BackInTheLobbyForALocalMatch();
        // Skipping leaves PLAYED_TUTORIAL at 0.
        Assert.Equal(0, PlayerPrefs.GetInt(PlayerPrefsKeys.PLAYED_TUTORIAL));
    }
}
