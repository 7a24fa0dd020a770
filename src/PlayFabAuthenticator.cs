using PlayFab;
using PlayFab.ClientModels;
using System;
using UnityEngine;

/// <summary>
/// Signs this device in to PlayFab, keeps the player's PlayFab id and display name, flags this build as
/// deprecated when the title data names a newer version, then connects Photon.
/// </summary>
public class PlayFabAuthenticator : MonoBehaviour
{
    public static PlayFabAuthenticator Instance;
    public string playFabId;
    public string playFabDisplayName;
    public bool versionDeprecated;

    private void Awake()
    {
        Instance = this;
        playFabId = PlayerPrefs.GetString(PlayerPrefsKeys.PLAYFAB_ID);
        playFabDisplayName = PlayerPrefs.GetString(PlayerPrefsKeys.PLAYFAB_DISPLAY_NAME);
    }

    private void Start()
    {
        AuthenticateWithPlayFab();
    }

    public void AuthenticateWithPlayFab()
    {
        LoginWithCustomIDRequest request = new LoginWithCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true };
        PlayFabClientAPI.LoginWithCustomID(request, OnLoggedIn, OnPlayFabError);
    }

    private void OnLoggedIn(LoginResult result)
    {
        playFabId = result.PlayFabId;
        PlayerPrefs.SetString(PlayerPrefsKeys.PLAYFAB_ID, playFabId);
        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), OnTitleData, OnPlayFabError);
    }

    private void OnTitleData(GetTitleDataResult result)
    {
        string lastVersion;
        versionDeprecated = result.Data.TryGetValue("lastVersion", out lastVersion) && new Version(lastVersion) > new Version(Application.version);
        PhotonNetwork.ConnectUsingSettings(Application.version);
    }

    public void UpdateDisplayName(string displayName)
    {
        UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest { DisplayName = displayName };
        PlayFabClientAPI.UpdateUserTitleDisplayName(request, result =>
        {
            playFabDisplayName = result.DisplayName;
            PlayerPrefs.SetString(PlayerPrefsKeys.PLAYFAB_DISPLAY_NAME, playFabDisplayName);
        }, OnPlayFabError);
    }

    private void OnPlayFabError(PlayFabError error)
    {
        Debug.LogError(error.GenerateErrorReport());
    }
}
