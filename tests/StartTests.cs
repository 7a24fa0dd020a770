/*
 * Starts the game, from boot or from the menu, and checks the menu's flows: sign-in and
 * connection, the players counter, naming, online and friend matches, chat, the new-version dialog
 * and exit. Tests press buttons and type through Do, read non-public fields through Get, and where
 * the result is only printed, capture it with Output and search the text.
 */
using System.Linq;
using Firebase.Database;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class StartTests
{
    [Fact]
    public void StartSignsInConnectsAndShowsTheMenuOnceTheVideoIsPrepared()
    {
        Boot();
        // Half a second in, the menu scene is loaded, sign-in and connection are done and one
        // Charge(Clone) is on the loading screen, while the menu canvas is still hidden.
        Run(0.5f);
        Assert.Equal(SceneNames.MENU, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.NotEmpty(PlayFabAuthenticator.Instance.playFabId);
        Assert.True(PhotonNetwork.connectedAndReady);
        Assert.True(PlayerNetwork.Instance);
        Assert.Single(Find<LoadingScreen>("LoadingScreen").GetComponentsInChildren<Transform>(), t => t.name == "Charge(Clone)");
        Assert.Null(Shown("MenuCanvas"));

        // Two more seconds remove the loading screen, and the online counter reads "1".
        Run(2);
        Assert.Null(Shown("LoadingScreen"));
        Assert.Equal("1", ((Text)Get(Find<MainCanvasManager>("MenuCanvas"), "onlinePlayersCounter")).text);
    }

    [Fact]
    public void ThePlayersCounterShowsOnlyWhenItsAnalyticsFlagIsSet()
    {
        bool[] seen = new bool[2];
        // The flag can differ between starts, so the loop restarts up to twenty times and stops
        // early once both values have been seen; the test fails if either never shows.
        for (int i = 0; i < 20 && !(seen[0] && seen[1]); i++)
        {
            Start();
            bool flag = (bool)Get(Find<MainCanvasManager>("MenuCanvas"), "willActivatePlayerCouner");
            Assert.Equal(flag, Shown("PlayersCounter") != null);
            seen[flag ? 1 : 0] = true;
        }
        Assert.True(seen[0] && seen[1]);
    }

    [Fact]
    public void SetNameChangesItOnPlayFabAndOnTheMenuButRefusesATooShortOne()
    {
        Start();
        // The name must reach PlayFab, the menu label and PlayerPrefs alike.
        Do("type PlayerNameInput Alice", "click SetName", "run 0.1");
        Assert.Equal("Alice", PlayFabAuthenticator.Instance.playFabDisplayName);
        Assert.Equal("Alice", Find<Text>("PlayerName").text);
        Assert.Equal("Alice", PlayerPrefs.GetString(PlayerPrefsKeys.PLAYFAB_DISPLAY_NAME));

        // A two-letter name is refused with InvalidParams printed, and the label keeps "Alice".
        Assert.Contains("InvalidParams", Output(() => Do("type PlayerNameInput Al", "click SetName", "run 0.1")));
        Assert.Equal("Alice", Find<Text>("PlayerName").text);
    }

    [Fact]
    public void OnlineMatchWaitsInAVisibleRoomThenPlaysTheCpu()
    {
        Start();
        Do("click OnlineMatch", "run 0.2");
        Assert.True(PhotonNetwork.room.visible);
        Assert.False(PhotonNetwork.offlineMode);
        Assert.True(PlayerNetwork.Instance.tryingToEnterRoom);
        Assert.NotNull(Shown("MatchCanvas"));
        // While waiting, the counter shows one player and the OnlineMatch button is disabled.
        Assert.Equal("1", ((Text)Get(Find<MainCanvasManager>("MenuCanvas"), "playersWaitingCounter")).text);
        Assert.False(Find<Button>("OnlineMatch").interactable);
        // The label is taken before the game loads so its text can be checked after the scene
        // change.
        Text opponent = Find<Text>("OpponentName");

        // Within twenty seconds the match turns into an offline room marked vsCPU, with player 2
        // run by an enabled CPUController named "Wizard Bot".
        Until(() => Game && State.players.Count == 2, 20);
        Assert.Equal(SceneNames.GAME, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(PhotonNetwork.offlineMode);
        Assert.Equal(true, PhotonNetwork.room.customProperties["vsCPU"]);
        Assert.Equal("Wizard Bot", opponent.text);
        PlayerController cpu = State.players.Single(p => p.order == 2);
        Assert.Equal("Wizard Bot", cpu.GetName());
        Assert.True(cpu.GetComponent<CPUController>().enabled);
        Assert.False(PlayerNetwork.Instance.tryingToEnterRoom);
    }

    [Fact]
    public void LeaveRoomWhileWaitingReturnsToTheMenuAndCancelsTheCpu()
    {
        Start();
        // Running sixteen seconds after leaving checks that the menu, not a CPU game, is still
        // there well after the wait began.
        Do("click OnlineMatch", "run 0.2", "click LeaveRoom", "run 16");
        Assert.False(PhotonNetwork.inRoom);
        Assert.False(PlayerNetwork.Instance.tryingToEnterRoom);
        Assert.Null(Shown("MatchCanvas"));
        Assert.Equal(SceneNames.MENU, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PlayWithFriendReportsAnUnknownNameAndNotifiesAKnownOne()
    {
        Start();
        Do("type PlayerNameInput Alice", "click SetName", "run 0.1");
        // An unknown friend name prints AccountNotFound and no room is joined.
        Assert.Contains("/Client/GetAccountInfo: AccountNotFound", Output(() => Do("type FriendNameInput Bob", "click PlayWithFriend", "run 0.1")));
        Assert.False(PhotonNetwork.inRoom);

        string printed = Output(() => Do("type FriendNameInput Alice", "click PlayWithFriend", "run 0.1"));
        string id = PlayFabAuthenticator.Instance.playFabId;
        // Naming oneself as friend gives a room named id + "vs" + id, hidden from the lobby, and a
        // NotifyFriend call carrying the same id twice.
        Assert.Equal(id + "vs" + id, PhotonNetwork.room.name);
        Assert.False(PhotonNetwork.room.visible);
        Assert.Contains("CloudScript NotifyFriend {\"friendId\":\"" + id + "\",\"yourId\":\"" + id + "\"}", printed);
    }

    [Fact]
    public void ChatSendsInTimeOrderAndReopensTheStoredRoomAfterAGame()
    {
        Start();
        Do("type PlayerNameInput Alice", "click SetName", "click OpenChat", "run 0.1");
        // Opening chat stores a room key in PlayerPrefs, which the later reopen relies on.
        string key = PlayerPrefs.GetString(PlayerPrefsKeys.CHAT_ROOM_KEY);
        Assert.NotEmpty(key);
        // Bob's message is written straight to the database with a far later timestamp, so it must
        // sort after Alice's.
        FirebaseDatabase.DefaultInstance.RootReference.Child("room-messages").Child(key).Push()
            .SetRawJsonValueAsync("{\"userId\": \"x\", \"name\": \"Bob\", \"message\": \"later\", \"timestamp\": \"2100-01-01 10:00:00\"}");
        // The second SendMessage click follows a send that empties the input, and it adds no line,
        // so only two Alice lines are expected.
        Do("type MessageInput say \"hi\"", "click SendMessage", "click SendMessage", "type MessageInput bye", "click SendMessage", "run 0.1");
        Assert.Equal("", Find<InputField>("MessageInput").text);
        string[] lines = { "Alice : say \"hi\"", "Alice : bye", "Bob : later" };
        Assert.Equal(lines, Chat());

        Do("click HideChat", "run 0.1");
        Assert.Null(Shown("ChatPanel"));
        Do("click LocalMatch");
        Until(() => Game && State.players.Count == 2);
        Do("key Escape", "run 0.1", "click Leave");
        // After leaving a local match the menu returns, and chat must reopen the same room with
        // the same lines.
        Until(() => Shown("MenuCanvas"));
        Do("click OpenChat", "run 0.1");
        Assert.Equal(lines, Chat());
    }

    static string[] Chat()
    {
        // Reads the text of every ChatLine(Clone) Text object present in the scene.
        return Object.FindObjectsOfType<Text>().Where(t => t.name == "ChatLine(Clone)").Select(t => t.text).ToArray();
    }

    [Fact]
    public void ANewerVersionShowsTheDialogWhoseDownloadOpensTheStore()
    {
        // A start argument sets the latest version; 1.0 shows no dialog, 9.0 does.
        Start("lastVersion=1.0");
        Assert.Null(Shown("NewVersionPanel"));
        Start("lastVersion=9.0");
        Assert.NotNull(Shown("NewVersionPanel"));
        Assert.Contains("OpenURL market://details?id=com.billiardswizards", Output(() => Do("click Download")));
    }

    [Fact]
    public void ExitGameEndsTheProgram()
    {
        Start();
        // Execute returning false is what this test takes as the program having quit.
        Assert.False(Host.Execute("click ExitGame"));
    }
}
