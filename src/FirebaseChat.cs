/*
 * Runs one chat room for the local player over Firebase Realtime Database and shows it in Unity
 * UI. The first activation creates a room-metadata entry and stores its key in PlayerPrefs, and
 * later activations reuse that key. Both paths end in OpenRoomMessages, which subscribes to
 * ChildAdded on that room's messages. Incoming children become Message objects in allMessages, and
 * Update builds and refreshes Text rows from that list each frame. Sending pushes a new child
 * whose JSON comes from Message.ToJson.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Database;
using Firebase;
using Firebase.Unity.Editor;
using UnityEngine.UI;

public class Message
{
    public string id;
    public string userId;
    public string message;
    public string name;
    public DateTime timestamp;
    public int createdAt;

    public Message()
    {
    }

    /// <summary>
    /// The JSON is built by string concatenation. The createdAt field uses the server-value
    /// placeholder, so the database fills in its own time. The timestamp field carries the sender's
    /// clock, which HandleChildAdded later reads back with DateTime.TryParse.
    /// </summary>
    public string ToJson()
    {
        return "{" +
            "\"userId\": \"" + Escape(userId) + "\"," +
            "\"name\": \"" + Escape(name) + "\"," +
            "\"message\": \"" + Escape(message) + "\"," +
            "\"timestamp\": \"" + timestamp.ToString("yyyy-MM-dd HH:mm:ss") + "\"," +
            "\"createdAt\": { \".sv\": \"timestamp\" }" +
        "}";
    }

    /// <summary>
    /// Backslashes are replaced first so the backslashes added for quotes and control characters
    /// are not doubled again: a"b becomes a\"b, whereas escaping the quote first would give a\\"b.
    /// </summary>
    internal static string Escape(string value)
    {
        if (value == null) return null;
        return value.Replace("\\", "\\\\").Replace("\"", "\\\"")
                    .Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
    }
}

public class FirebaseChat : MonoBehaviour
{
    [SerializeField] private InputField messageInput;
    [SerializeField] private VerticalLayoutGroup messageVerticalLayout;
    [SerializeField] private Text messageUIPrefab;
    [SerializeField] private GameObject chatPanel;
    [SerializeField] private Animator loading;
    /// <summary>
    /// Rows are paired by index with allMessages; Update only ever adds rows, never removes them.
    /// </summary>
    private List<Text> allMessagesUI = new List<Text>();
    private List<Message> allMessages = new List<Message>();

    private DatabaseReference roomMessagesRef;
    private int messagesQuant = 0;

    private bool showChat = false, isLoading = false;

    public void Start()
    {
        FirebaseApp.DefaultInstance.SetEditorDatabaseUrl("https://game-chat.example/");
    }

    public void OnClick_ActivateChat()
    {
        // A set reference means the listener is already attached, so only the panel is shown.
        if (roomMessagesRef != null)
        {
            showChat = true;
            return;
        }
        // Blocks a second room creation while the first write is still pending.
        if (isLoading) return;

        isLoading = true;

        string userId = PlayFabAuthenticator.Instance.playFabId;
        string userDisplayName = PlayFabAuthenticator.Instance.playFabDisplayName;
        bool isRoomAlreadyRegistered = PlayerPrefs.HasKey(PlayerPrefsKeys.CHAT_ROOM_KEY);

        if (isRoomAlreadyRegistered)
        {
            string roomKey = PlayerPrefs.GetString(PlayerPrefsKeys.CHAT_ROOM_KEY);
            OpenRoomMessages(roomKey);
        } else
        {
            DatabaseReference databaseRef = FirebaseDatabase.DefaultInstance
                                                .RootReference.Child("room-metadata").Push();

            // On failure isLoading is cleared so the user can retry. On success the pushed key is
            // saved, so later sessions reopen the same room instead of creating another.
            databaseRef.SetRawJsonValueAsync(buildRoomJson(userId, userDisplayName)).ContinueWith(task => {
                if (task.IsFaulted)
                {
                    isLoading = false;
                    Debug.Log("error on set value");
                    Debug.Log(task);
                } else if (task.IsCompleted)
                {
                    string roomKey = databaseRef.Key;
                    PlayerPrefs.SetString(PlayerPrefsKeys.CHAT_ROOM_KEY, roomKey);
                    Debug.Log("Room registered");
                    OpenRoomMessages(roomKey);
                }
            });
        }
    }

    private void OpenRoomMessages(string roomKey)
    {
        roomMessagesRef = FirebaseDatabase.DefaultInstance
                                            .RootReference.Child("room-messages").Child(roomKey);
        
        // Attached once per component, because OnClick_ActivateChat returns early once
        // roomMessagesRef is set; OnDestroy detaches it.
        roomMessagesRef.ChildAdded += HandleChildAdded;
        isLoading = false;
        showChat = true;
    }

    private void OnDestroy()
    {
        if (roomMessagesRef != null) roomMessagesRef.ChildAdded -= HandleChildAdded;
    }

    public void OnClick_HideChat()
    {
        showChat = false;
    }

    private void Update()
    {
        loading.gameObject.SetActive(isLoading);
        chatPanel.gameObject.SetActive(showChat);
        // Rows are created lazily to match the message count. Because the list is re-sorted on
        // every arrival, all rows are rewritten each frame rather than only the newest.
        while (allMessagesUI.Count < allMessages.Count)
            allMessagesUI.Add(Instantiate(messageUIPrefab, messageVerticalLayout.transform));

        for(int i = 0; i < allMessagesUI.Count; i++)
        {
            allMessagesUI[i].text = allMessages[i].name + " : " + allMessages[i].message;
        }
    }

    public void OnClick_SendMessage()
    {
        string message = messageInput.text;
        if(message != null && message != string.Empty)
        {
            SendChatMessage(message);
        }
        // The field is cleared even when nothing was sent.
        messageInput.text = string.Empty;
    }

    void HandleChildAdded(object sender, ChildChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            return;
        }
        // The child's fields are read as a dictionary; a child whose timestamp fails to parse is
        // dropped without notice.
        var dict = args.Snapshot.Value as IDictionary<string, object>;
        DateTime timeStamp;
        if(DateTime.TryParse(dict["timestamp"].ToString(), out timeStamp))
        {
            Message receivedMessage = new Message()
            {
                id = args.Snapshot.Key,
                userId = dict["userId"].ToString(),
                message = dict["message"].ToString(),
                name = dict["name"].ToString(),
                timestamp = timeStamp
            };

            // Matching on the snapshot key keeps one entry per pushed child.
            if (allMessages.Find(m => receivedMessage.id == m.id) == null)
                allMessages.Add(receivedMessage);

            // Ordering follows the senders' own clocks, not arrival order.
            allMessages.Sort((x, y) => DateTime.Compare(x.timestamp, y.timestamp));
        }
        
    }

    private void SendChatMessage(string content)
    {
        Message message = new Message();
        message.userId = PlayFabAuthenticator.Instance.playFabId;
        message.name = PlayFabAuthenticator.Instance.playFabDisplayName;
        message.message = content;
        // The time is written in UTC and formatted without a zone marker.
        message.timestamp = DateTime.UtcNow;

        roomMessagesRef.Push().SetRawJsonValueAsync(message.ToJson()).ContinueWith(task => {
            if (task.IsFaulted)
            {
                Debug.Log("error on set value");
                Debug.Log(task);
            }
            else if (task.IsCompleted)
            {
                Debug.Log("Message sent");
            }
        });
    }

    /// <summary>
    /// The caller passes the player's display name as roomName.
    /// </summary>
    private string buildRoomJson(string userId, string roomName)
    {
        return "{" +
            "\"createdByUserId\": \"" + Message.Escape(userId) + "\"," +
            "\"name\": \"" + Message.Escape(roomName) + "\"," +
            "\"createdAt\": { \".sv\": \"timestamp\" }" +
        "}";
    }
}
