// Stand-in for Photon PUN classic, the game server's client: this machine alone, with no server and no
// second client. Connecting reaches a master here, a random join always fails as no rooms are served,
// a created room is joined alone, RPCs run at once on this client, and callbacks go by name to every
// active behaviour on the next frame, as PUN sends them.
using System;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>A missing key reads as null.</summary>
    public class Hashtable : System.Collections.Generic.Dictionary<object, object>
    {
        public new object this[object key] { get { return TryGetValue(key, out object v) ? v : null; } set { base[key] = value; } }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public class PhotonPlayer
{
    public PhotonPlayer(int id) { ID = id; }
    public int ID { get; private set; }
    public string name = "";
    public override string ToString() { return "#" + ID.ToString("00") + " '" + name + "'"; }
}

public class RoomOptions
{
    public bool isVisible = true;
    public bool isOpen = true;
    public byte maxPlayers;
    public Hashtable customRoomProperties;
}

public class TypedLobby { }

public class Room
{
    public string name { get; internal set; }
    public Hashtable customProperties { get; internal set; }
    public bool open;
    public bool visible;
    public byte maxPlayers;
    /// <summary>
    /// Always 1 here; PUN's room counts the players actually in it.
    /// </summary>
    public int playerCount { get { return 1; } }
}

public class PhotonStream
{
    readonly System.Collections.Generic.Queue<object> data = new System.Collections.Generic.Queue<object>();
    public PhotonStream(bool write) { isWriting = write; }
    public bool isWriting { get; private set; }
    public bool isReading { get { return !isWriting; } }
    public void SendNext(object obj) { data.Enqueue(obj); }
    public object ReceiveNext() { return data.Dequeue(); }
}

public struct PhotonMessageInfo { public PhotonPlayer sender; }

public static class PhotonNetwork
{
    static bool connectedToMaster;
    static int lastViewId;
    public static bool offlineMode;
    public static Room room { get; private set; }
    public static readonly PhotonPlayer player = new PhotonPlayer(1);
    public static string playerName { get { return player.name; } set { player.name = value; } }
    public static bool connected { get { return connectedToMaster || offlineMode; } }
    public static bool connectedAndReady { get { return connected; } }
    public static bool inRoom { get { return room != null; } }
    public static bool isMasterClient { get { return offlineMode || inRoom; } }
    public static PhotonPlayer[] playerList { get { return inRoom ? new[] { player } : new PhotonPlayer[0]; } }
    public static PhotonPlayer[] otherPlayers { get { return new PhotonPlayer[0]; } }
    public static int countOfPlayers { get { return connectedToMaster ? 1 : 0; } }
    public static int countOfRooms { get { return inRoom && !offlineMode ? 1 : 0; } }
    public static int countOfPlayersInRooms { get { return countOfRooms; } }

    static void Callback(string method, params object[] args) { Engine.Post(() => Engine.Broadcast(method, args)); }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        connectedToMaster = true;
        Callback("OnConnectedToMaster");
        return true;
    }

    public static bool JoinRandomRoom()
    {
        Callback("OnPhotonRandomJoinFailed", new object[] { new object[] { (short)32760, "No match found" } });
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connectedAndReady || inRoom)
        {
            Debug.LogError("CreateRoom failed: not connected to the master, or already in a room");
            return false;
        }
        roomOptions = roomOptions ?? new RoomOptions();
        room = new Room
        {
            name = roomName ?? Guid.NewGuid().ToString(),
            customProperties = roomOptions.customRoomProperties ?? new Hashtable(),
            open = roomOptions.isOpen,
            visible = roomOptions.isVisible,
            maxPlayers = roomOptions.maxPlayers
        };
        Callback("OnCreatedRoom");
        Callback("OnJoinedRoom");
        return true;
    }

    public static bool LeaveRoom()
    {
        room = null;
        Callback("OnLeftRoom");
        return true;
    }

    /// <summary>
    /// Ids simply count up from 1; PUN builds view ids from the owner's player id times 1000 plus a
    /// per-player number.
    /// </summary>
    public static int AllocateViewID() { return ++lastViewId; }

    /// <summary>Clones a prefab registered for Resources, with its view's id, owner and data set before Awake.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate: no prefab at Resources/" + prefabName);
            return null;
        }
        // Cloned whether or not a room is joined, unlike PUN, which refuses to instantiate online
        // outside a room.
        return Engine.Clone(prefab, null, position, rotation, go =>
        {
            PhotonView view = go.GetComponent<PhotonView>();
            view.viewID = AllocateViewID();
            view.owner = player;
            view.instantiationData = data;
        });
    }

    internal static void Reset()
    {
        connectedToMaster = false;
        offlineMode = false;
        room = null;
        player.name = "";
    }
}

public class PhotonView : MonoBehaviour
{
    [SerializeField] private int id;
    public int viewID { get { return id; } set { id = value; } }
    public PhotonPlayer owner { get; internal set; }
    public object[] instantiationData { get; internal set; }
    /// <summary>A view with no owner belongs to the master client.</summary>
    public bool isMine { get { return owner == null ? PhotonNetwork.isMasterClient : owner == PhotonNetwork.player; } }

    /// <summary>Runs the [PunRPC] method at once on this client, but for targets that leave it out.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        // ViaServer targets also run here at once, where PUN runs them only when the server sends
        // them back.
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
        bool found = false;
        foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
        {
            MethodInfo m = Engine.Find(b.GetType(), methodName, typeof(PunRPC));
            if (m == null) continue;
            found = true;
            Engine.Invoke(b, m, parameters);
        }
        if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute");
    }

    public void RequestOwnership()
    {
        // Only this object's behaviours get the request, at once; PUN delivers OnOwnershipRequest
        // as a callback to scripts across the scene.
        foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
            Engine.Send(b, "OnOwnershipRequest", new object[] { new object[] { this, PhotonNetwork.player } });
    }

    public void TransferOwnership(int newOwnerId) { owner = newOwnerId == PhotonNetwork.player.ID ? PhotonNetwork.player : new PhotonPlayer(newOwnerId); }

    public override string ToString() { return "View (" + viewID + ") on " + name; }
}
