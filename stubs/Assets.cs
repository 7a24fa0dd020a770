// Stand-ins for two store assets: Initiate, the scene-fade asset (it loads the scene; nothing fades),
// and PigeonCoopToolkit's Trail, the trail effect (a component with `enabled`; nothing is drawn).
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Initiate
{
    public static void Fade(string scene, Color col, float multiplier, bool ignoreTimeScale)
    {
        SceneManager.LoadScene(scene);
    }
}

namespace PigeonCoopToolkit.Effects.Trails
{
    public class Trail : MonoBehaviour { }
}
