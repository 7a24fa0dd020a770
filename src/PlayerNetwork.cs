using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Rooms over Photon: creates and joins them, loads the match scene once the room is ready, plays the CPU
/// when no opponent comes in time, and creates the players once the match scene's GameManager has started.
/// </summary>
public class PlayerNetwork : MonoBehaviour
{
    public static PlayerNetwork Instance;
    public bool tryingToEnterRoom;
    [SerializeField]
    private float waitForOpponentTime = 15f;
    [SerializeField]
    private string cpuName = "CPU";
    [SerializeField]
    private string localOpponentName = "Player 2";

    private string sceneToLoad;
    private bool waitingGameManager;

    private void Awake()
    {
        Instance = this;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// Every room says whether it is against the CPU, and the CPU's name when it is.
    /// </summary>
    public void CreateRoom(string roomName, string sceneName, bool isVisible, bool offline, bool vsCPU)
    {
        PhotonNetwork.offlineMode = offline;
        sceneToLoad = sceneName;
        Hashtable properties = new Hashtable { { "vsCPU", vsCPU } };
        if (vsCPU)
        {
            properties.Add("CPU_Name", cpuName);
        }
        RoomOptions options = new RoomOptions { isVisible = isVisible, maxPlayers = 2, customRoomProperties = properties };
        PhotonNetwork.CreateRoom(roomName, options, null);
    }

    public void JoinRandomRoom(string sceneName)
    {
        tryingToEnterRoom = true;
        sceneToLoad = sceneName;
        PhotonNetwork.JoinRandomRoom();
    }

    public void LeaveRoom()
    {
        tryingToEnterRoom = false;
        CancelInvoke("PlayAgainstCPU");
        PhotonNetwork.LeaveRoom();
    }

    /// <summary>
    /// A finished match takes no newcomers.
    /// </summary>
    public void FinishGame(int winner)
    {
        PhotonNetwork.room.open = false;
    }

    private void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        CreateRoom(null, sceneToLoad, true, false, false);
    }

    private void OnJoinedRoom()
    {
        if (PhotonNetwork.offlineMode || PhotonNetwork.room.playerCount >= 2)
        {
            LoadMatch();
        }
        else if (tryingToEnterRoom)
        {
            Invoke("PlayAgainstCPU", waitForOpponentTime);
        }
    }

    private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (PhotonNetwork.room.playerCount >= 2)
        {
            CancelInvoke("PlayAgainstCPU");
            LoadMatch();
        }
    }

    private void PlayAgainstCPU()
    {
        PhotonNetwork.LeaveRoom();
        CreateRoom("CPURoom", sceneToLoad, false, true, true);
    }

    private void LoadMatch()
    {
        tryingToEnterRoom = false;
        SceneManager.LoadScene(sceneToLoad);
    }

    private void OnConnectedToMaster()
    {
        if (SceneManager.GetActiveScene().name == SceneNames.LOADING)
        {
            SceneManager.LoadScene(SceneNames.MENU);
        }
    }

    /// <summary>
    /// Back in the Lobby still in a room (the tutorial skipped), the room is left as GameManager.LeaveGame does.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        waitingGameManager = scene.name == SceneNames.GAME || scene.name == SceneNames.TUTORIAL;
        if (scene.name == SceneNames.MENU && PhotonNetwork.inRoom)
        {
            bool wasOffline = PhotonNetwork.offlineMode;
            PhotonNetwork.offlineMode = false;
            PhotonNetwork.LeaveRoom();
            if (wasOffline)
            {
                PlayFabAuthenticator.Instance.AuthenticateWithPlayFab();
            }
        }
    }

    /// <summary>
    /// Online each client creates its own player, the master first. Offline this player is first and the
    /// CPU, or a second player on this device, second.
    /// </summary>
    private void Update()
    {
        if (!waitingGameManager || !GameManager.Instance)
        {
            return;
        }
        waitingGameManager = false;
        string myName = PlayFabAuthenticator.Instance.playFabDisplayName;
        if (!PhotonNetwork.offlineMode)
        {
            GameManager.Instance.CreatePlayer(PhotonNetwork.isMasterClient ? 1 : 2, myName, false);
            return;
        }
        bool vsCPU = (bool)PhotonNetwork.room.customProperties["vsCPU"];
        GameManager.Instance.CreatePlayer(1, myName, false);
        GameManager.Instance.CreatePlayer(2, vsCPU ? (string)PhotonNetwork.room.customProperties["CPU_Name"] : localOpponentName, vsCPU);
    }
}
