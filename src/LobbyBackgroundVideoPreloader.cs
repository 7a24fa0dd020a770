/*
 * Prepares a child VideoPlayer ten seconds after Start. Whenever the loading or menu scene loads,
 * it either plays a video that is already prepared or parks it out of view and prepares it again
 * two seconds later. When preparation completes, it moves the video to the origin, plays it and
 * sends VIDEO_LOADED, which LoadingScreen waits for. Parking at z -100 is how the video is hidden.
 */
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class LobbyBackgroundVideoPreloader : MonoBehaviour {

    VideoPlayer video;
    MeshRenderer meshRenderer;

    // Use this for initialization
    void Awake() {
        // The true argument finds the player even on an inactive child.
        video = GetComponentInChildren<VideoPlayer>(true);
        video.prepareCompleted += OnVideoLoaded;
        SceneManager.sceneLoaded += OnSceneFinishedLoading;
    }

    private void Start() {
        Invoke("LoadVideo", 10f);
    }

    private void OnSceneFinishedLoading(Scene scene, LoadSceneMode mode) {
        if (scene.name == SceneNames.LOADING || scene.name == SceneNames.MENU) {
            if (video.isPrepared && !video.isPlaying) {
                ActivateVideo();
            }
            else {
                video.transform.position = new Vector3(0, 0, -100);
                Invoke("LoadVideo", 2f);
            }
        }
    }
    private void LoadVideo() {
        video.enabled = true;
        video.Prepare();
    }

    void OnVideoLoaded(VideoPlayer video) {
        video.transform.position = Vector3.zero;
        ActivateVideo();
        MessageDispatcher.SendMessage(MessageTypes.VIDEO_LOADED);
    }

    /// <summary>
    /// Stops the video and parks it at z -100 after the given number of seconds.
    /// </summary>
    public void HideAfter(float seconds) {
        Invoke("Hide", seconds);
    }

    public void ActivateVideo() {
        video.Play();
        video.transform.position = Vector3.zero;
    }

    void Hide() {
        video.Stop();
        video.transform.position = new Vector3(0, 0, -100);
    }
}
