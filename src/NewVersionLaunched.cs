/*
 * Checks every frame for a deprecated-version flag from PlayFabAuthenticator and, the first time
 * it is set, activates every descendant to show a dialog whose button opens a store URL.
 */
using UnityEngine;

public class NewVersionLaunched : MonoBehaviour {

    bool alreadyShown;
    // Update is called once per frame
    void Update () {
        if (PlayFabAuthenticator.Instance && PlayFabAuthenticator.Instance.versionDeprecated) {
            ShowDialog();
        }
    }

    public void ShowDialog() {
        if (!alreadyShown) {
            // Includes the root's own transform, and the true argument reaches inactive children.
            foreach (Transform child in this.gameObject.GetComponentsInChildren<Transform>(true)) {
                child.gameObject.SetActive(true);
            }
        }
        alreadyShown = true;
    }

    public void OnClick_Download() {
        Application.OpenURL("market://details?id=com.billiardswizards");
    }
}
