// Stand-in for the PlayFab client SDK, the sign-in backend: accounts live in memory on this machine.
// Answers come on the next frame, as from a server. Cloud scripts are printed, not run; title data is
// what the host set.
using System;
using System.Collections.Generic;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public enum PlayFabErrorCode { AccountNotFound, InvalidParams, NameNotAvailable, NotAuthenticated }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public string GenerateErrorReport() { return ApiEndpoint + ": " + Error + ": " + ErrorMessage; }
    }

    public static class PlayFabClientAPI
    {
        class Account { public string PlayFabId, CustomId, DisplayName; }
        static readonly List<Account> accounts = new List<Account>();
        static Account signedIn;
        /// <summary>The title's data, as set on the server.</summary>
        public static readonly Dictionary<string, string> TitleData = new Dictionary<string, string>();

        static void Answer<T>(string api, T result, Action<T> onSuccess, Action<PlayFabError> onError, PlayFabErrorCode? error = null, string message = null)
        {
            if (error == null && signedIn == null) { error = PlayFabErrorCode.NotAuthenticated; message = "Must be logged in to call this method"; }
            if (error == null) Engine.Post(() => onSuccess(result));
            else Engine.Post(() => onError(new PlayFabError { ApiEndpoint = "/Client/" + api, Error = error.Value, ErrorMessage = message }));
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Account account = accounts.Find(a => a.CustomId == request.CustomId);
            bool created = account == null && request.CreateAccount == true;
            if (created) accounts.Add(account = new Account { CustomId = request.CustomId, PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() });
            if (account != null) signedIn = account;
            Answer("LoginWithCustomID", new LoginResult { PlayFabId = account?.PlayFabId, NewlyCreated = created }, resultCallback, errorCallback,
                account == null ? PlayFabErrorCode.AccountNotFound : null, "User not found");
        }

        /// <summary>A display name has 3 to 25 characters and belongs to one account.</summary>
        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            string name = request.DisplayName ?? "";
            PlayFabErrorCode? error = name.Length < 3 || name.Length > 25 ? PlayFabErrorCode.InvalidParams
                : accounts.Exists(a => a.DisplayName == name && a != signedIn) ? PlayFabErrorCode.NameNotAvailable : null;
            if (error == null && signedIn != null) signedIn.DisplayName = name;
            Answer("UpdateUserTitleDisplayName", new UpdateUserTitleDisplayNameResult { DisplayName = name }, resultCallback, errorCallback, error,
                error == PlayFabErrorCode.InvalidParams ? "DisplayName must be between 3 and 25 characters" : "Name not available");
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // The account is found only by display name, so a request without one fails here;
            // PlayFab answers such a request with the signed-in player's own account.
            Account account = accounts.Find(a => a.DisplayName != null && a.DisplayName == request.TitleDisplayName);
            UserAccountInfo info = account == null ? null : new UserAccountInfo { PlayFabId = account.PlayFabId };
            Answer("GetAccountInfo", new GetAccountInfoResult { AccountInfo = info }, resultCallback, errorCallback,
                account == null ? PlayFabErrorCode.AccountNotFound : null, "User not found");
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Debug.Log("CloudScript " + request.FunctionName + " " + JsonSerializer.Serialize(request.FunctionParameter));
            Answer("ExecuteCloudScript", new ExecuteCloudScriptResult { FunctionName = request.FunctionName }, resultCallback, errorCallback);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // The requested Keys are ignored and all title data comes back, whereas PlayFab
            // returns only the named keys when Keys is given.
            Answer("GetTitleData", new GetTitleDataResult { Data = new Dictionary<string, string>(TitleData) }, resultCallback, errorCallback);
        }

        internal static void Reset()
        {
            accounts.Clear();
            TitleData.Clear();
            signedIn = null;
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
    public class LoginResult { public string PlayFabId; public bool NewlyCreated; }
    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }
    public class GetAccountInfoRequest { public string TitleDisplayName; }
    public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }
    public class UserAccountInfo { public string PlayFabId; }
    public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; }
    public class ExecuteCloudScriptResult { public string FunctionName; public object FunctionResult; }
    public class GetTitleDataRequest { public List<string> Keys; }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }
}
