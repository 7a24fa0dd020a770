/*
 * Drives the lobby screen. Start randomly decides whether player counters are shown and records
 * the choice as a Firebase user property. Update refreshes names, button state, the match canvas
 * and the counters every frame from Photon and PlayFab state. Button handlers create or join rooms
 * through PlayerNetwork. A friend match looks up the friend by display name, creates a room and
 * asks a cloud script to notify them.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Firebase.Analytics;

public class MainCanvasManager : MonoBehaviour
{
    [SerializeField]
    private Button onlineMatchButton;
    [SerializeField]
    private Canvas playerMatchCanvas;
    [SerializeField]
    private Animator oponentSelectorAnimator;
    [SerializeField]
    private Text playerName;
    [SerializeField]
    private Text selectorName;
    [SerializeField]
    private Text onlinePlayersCounter;
    [SerializeField]
    private Text playersWaitingCounter;
    [SerializeField]
    private Animator playersCounterFrame;
    [SerializeField]
    private Text opponentSelectorName;
    [SerializeField]
    private InputField playerNameInput;
    [SerializeField]
    private InputField oponentNameInput;
    private VideoPlayer backgroundVideo;
    private bool willActivatePlayerCouner;

    private void Start()
    {
        //Firebase analytics
        willActivatePlayerCouner = UnityEngine.Random.Range(1, 3) % 2 == 0;
        FirebaseAnalytics.SetUserProperty("PlayerCounterEnabled", willActivatePlayerCouner.ToString());
        playersCounterFrame.gameObject.SetActive(willActivatePlayerCouner);
    }

    private void Update()
    {
        bool isTryingToEnter = PlayerNetwork.Instance.tryingToEnterRoom;
        // The room property is read only inside a room; outside one, vsCPU is false.
        bool vsCPU = PhotonNetwork.inRoom ? (bool)PhotonNetwork.room.customProperties["vsCPU"] : false;
        playerName.text = PlayFabAuthenticator.Instance.playFabDisplayName;
        selectorName.text = PlayFabAuthenticator.Instance.playFabDisplayName;

        // Online play needs a live connection, no room and no pending room join.
        onlineMatchButton.interactable = !PhotonNetwork.offlineMode && PhotonNetwork.connectedAndReady && !PhotonNetwork.inRoom && !isTryingToEnter;
        // The match canvas shows while searching, in an online room, or in an offline room against
        // the CPU; local and tutorial rooms hide it.
        playerMatchCanvas.gameObject.SetActive(isTryingToEnter || (PhotonNetwork.inRoom && !PhotonNetwork.offlineMode) || (PhotonNetwork.inRoom && PhotonNetwork.offlineMode && vsCPU));
        if (vsCPU)
        {
            opponentSelectorName.text = (string)PhotonNetwork.room.customProperties["CPU_Name"];
            oponentSelectorAnimator.SetBool("foundPlayer", true);
        }
        else if (PhotonNetwork.playerList.Length > 1 && playerMatchCanvas.gameObject.activeSelf)
        {
            opponentSelectorName.text = PhotonNetwork.otherPlayers[0].name;
            oponentSelectorAnimator.SetBool("foundPlayer", true);
        }
        else if (playerMatchCanvas.gameObject.activeSelf)
        {
            opponentSelectorName.text = string.Empty;
            oponentSelectorAnimator.SetBool("foundPlayer", false);
        }

        if (PhotonNetwork.connectedAndReady)
        {
            onlinePlayersCounter.text = PhotonNetwork.countOfPlayers.ToString();
            // Counts free seats, with two seats per room: 10 rooms and 17 seated players give 3.
            playersWaitingCounter.text = ((PhotonNetwork.countOfRooms * 2) - PhotonNetwork.countOfPlayersInRooms).ToString();
        }
    }

    public void SetNewName()
    {
        PlayFabAuthenticator.Instance.UpdateDisplayName(playerNameInput.text);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    #region Button Events

    public void OnClick_LocalMatch()
    {
        PlayerNetwork.Instance.CreateRoom("OfflineRoom", SceneNames.GAME, false, true, false);
    }

    public void OnClick_HowToPlay()
    {
        PlayerNetwork.Instance.CreateRoom("TutorialRoom", SceneNames.TUTORIAL, false, true, false);
    }

    public void OnClick_OnlineMatch()
    {
        // A second click while already in a room does nothing.
        if (PhotonNetwork.inRoom)
            return;
        PlayerNetwork.Instance.JoinRandomRoom(SceneNames.GAME);
    }

    public void OnClick_PlayWithFriend()
    {
        string friendsName = oponentNameInput.text;
        GetAccountInfoRequest request = new GetAccountInfoRequest();
        // The friend is looked up by their PlayFab title display name.
        request.TitleDisplayName = friendsName;
        PlayFabClientAPI.GetAccountInfo(request,
            OnGetFriendId,
            (error) => { Debug.LogError(error.GenerateErrorReport()); });
    }

    private void OnGetFriendId(GetAccountInfoResult result)
    {
        string playerId = PlayFabAuthenticator.Instance.playFabId;
        string friendId = result.AccountInfo.PlayFabId;
        // The room name joins the caller's PlayFab id, "vs", then the friend's id.
        string combinedRoom = playerId + "vs" + friendId;
        PlayerNetwork.Instance.CreateRoom(combinedRoom, SceneNames.GAME, false, false, false);
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
        {
            FunctionName = "NotifyFriend",//The name of the cloudscript
            FunctionParameter = new { friendId = result.AccountInfo.PlayFabId, yourId = playerId },//The info I want to pass to the cloud script
        };
        // The room is created before this call, whatever its result; failures are only logged.
        PlayFabClientAPI.ExecuteCloudScript(request, executeResult => {
            Debug.Log(executeResult);
        }, error =>
        {
            Debug.LogError(error.GenerateErrorReport());
        });
    }

    public void OnClick_LeaveRoom()
    {
        PlayerNetwork.Instance.LeaveRoom();
    }
    #endregion
}
