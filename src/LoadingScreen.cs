/*
 * Shows one randomly chosen charge prefab as a child during loading. On a VIDEO_LOADED message it
 * hides itself and shows the menu canvas, and the listener is removed in OnDestroy.
 */
using com.ootii.Messages;
using UnityEngine;

public class LoadingScreen : MonoBehaviour {

    [SerializeField]    
    private GameObject[] chargePrefabs;

    [SerializeField]
    private Canvas menuCanvas;

    private bool videoLoaded;
    private bool joinedMaster;

    void Awake() {
        // The integer overload excludes the max, so any index of chargePrefabs can be picked.
        int i = Random.Range(0, chargePrefabs.Length);
        Instantiate(chargePrefabs[i], transform.position, chargePrefabs[i].transform.rotation, transform);

        MessageDispatcher.AddListener(MessageTypes.VIDEO_LOADED, HideLoading);
    }

    void HideLoading(IMessage rMessage) {
        this.gameObject.SetActive(false);
        menuCanvas.gameObject.SetActive(true);
    }

    private void OnDestroy() {
        MessageDispatcher.RemoveListener(MessageTypes.VIDEO_LOADED, HideLoading);
    }
}
