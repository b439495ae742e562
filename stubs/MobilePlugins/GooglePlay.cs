// Stand-in for the Google Play games plug-in: the connection (GooglePlayConnection), the signed-in
// player, token and device accounts (GooglePlayManager), and the cross-platform leaderboards and
// achievements (UM_GameServiceManager). It signs in the one local account of StubAccounts.google
// and raises each event in answer to the call that asks for it: the connection at the end of the
// next frame, the others at once.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GPConnectionState
{
    STATE_UNCONFIGURED,
    STATE_CONNECTING,
    STATE_CONNECTED,
    STATE_DISCONNECTED
}

public enum GP_ConnectionResultCode
{
    SUCCESS,
    INVALID_ACCOUNT
}

public class GooglePlayConnectionResult
{
    public GP_ConnectionResultCode code;

    public GooglePlayConnectionResult(GP_ConnectionResultCode code)
    {
        this.code = code;
    }

    public bool IsSuccess
    {
        get { return code == GP_ConnectionResultCode.SUCCESS; }
    }
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static GPConnectionState State = GPConnectionState.STATE_UNCONFIGURED;

    public static event Action ActionPlayerConnected = delegate { };
    public static event Action ActionPlayerDisconnected = delegate { };
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };

    public void Connect()
    {
        Connect(null);
    }

    /// <summary>Signs in with the given device account (null: the first), answering at the end of the next
    /// frame as the service takes a moment; one that is not on the device fails.</summary>
    public void Connect(string accountName)
    {
        State = GPConnectionState.STATE_CONNECTING;
        Later.Run(() => Connected(accountName));
    }

    void Connected(string accountName)
    {
        StubAccounts.GoogleAccount account = StubAccounts.google;
        if (accountName != null && !account.deviceAccounts.Contains(accountName))
        {
            State = GPConnectionState.STATE_DISCONNECTED;
            Debug.Log("[google play] no account " + accountName + " on this device");
            ActionConnectionResultReceived(new GooglePlayConnectionResult(GP_ConnectionResultCode.INVALID_ACCOUNT));
            return;
        }
        GooglePlayManager.Instance.player = new GooglePlayerTemplate { playerId = account.playerId, name = account.name };
        State = GPConnectionState.STATE_CONNECTED;
        Debug.Log("[google play] connected as " + account.name);
        ActionConnectionResultReceived(new GooglePlayConnectionResult(GP_ConnectionResultCode.SUCCESS));
        ActionPlayerConnected();
    }

    public void Disconnect()
    {
        GooglePlayManager.Instance.player = null;
        GooglePlayManager.Instance.loadedAuthToken = null;
        State = GPConnectionState.STATE_DISCONNECTED;
        Debug.Log("[google play] disconnected");
        ActionPlayerDisconnected();
    }
}

public class GooglePlayerTemplate
{
    public string playerId;
    public string name;
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public static event Action<string> ActionOAuthTokenLoaded = delegate { };
    public static event Action<List<string>> ActionAvailableDeviceAccountsLoaded = delegate { };

    public GooglePlayerTemplate player;
    public string loadedAuthToken;
    public List<string> deviceGoogleAccountList = new List<string>();

    public void RetrieveDeviceGoogleAccounts()
    {
        deviceGoogleAccountList = new List<string>(StubAccounts.google.deviceAccounts);
        ActionAvailableDeviceAccountsLoaded(deviceGoogleAccountList);
    }

    /// <summary>Loads the signed-in player's token; while disconnected it answers an empty one.</summary>
    public void LoadToken()
    {
        bool connected = GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
        loadedAuthToken = connected ? StubAccounts.google.authToken : "";
        ActionOAuthTokenLoaded(loadedAuthToken);
    }

    public void ShowAchievementsUI()
    {
        Debug.Log("[google play] achievements shown");
    }
}

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
    /// <summary>Every score submitted while connected: leaderboard id and score.</summary>
    public readonly List<KeyValuePair<string, long>> submittedScores = new List<KeyValuePair<string, long>>();

    /// <summary>The achievements unlocked while connected.</summary>
    public readonly List<string> unlockedAchievements = new List<string>();

    static bool Connected(string what)
    {
        if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) return true;
        Debug.Log("[google play] not connected: " + what + " ignored");
        return false;
    }

    public void ShowLeaderBoardUI(string leaderboardId)
    {
        Debug.Log("[google play] leaderboard " + leaderboardId + " shown");
    }

    public void SubmitScore(string leaderboardId, long score)
    {
        if (!Connected("score " + score)) return;
        submittedScores.Add(new KeyValuePair<string, long>(leaderboardId, score));
        Debug.Log("[google play] score " + score + " submitted to " + leaderboardId);
    }

    public void UnlockAchievement(string achievementId)
    {
        if (!Connected("achievement " + achievementId)) return;
        if (!unlockedAchievements.Contains(achievementId)) unlockedAchievements.Add(achievementId);
        Debug.Log("[google play] achievement " + achievementId + " unlocked");
    }

    public void ResetAchievements()
    {
        unlockedAchievements.Clear();
        Debug.Log("[google play] achievements reset");
    }
}
