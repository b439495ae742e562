// Stand-in for the mobile plug-ins' device services: interstitial ads (UM_AdManager,
// GoogleMobileAd), local notifications (UM_NotificationController, which records what it
// schedules), the native share sheet (UM_ShareUtility, posting to the Facebook stand-in's feed) and
// the native Android dialog (AndroidDialog, answered YES as a user would, one frame later).
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public static class UM_AdManager
{
    public static event Action OnInterstitialLoaded = delegate { };
    public static event Action OnInterstitialLoadFail = delegate { };
    public static event Action OnInterstitialClosed = delegate { };

    public static bool IsInited { get; private set; }
    public static bool IsInterstitialReady { get; internal set; }

    public static void Init()
    {
        IsInited = true;
    }

    public static void LoadInterstitialAd()
    {
        if (!IsInited)
        {
            OnInterstitialLoadFail();
            return;
        }
        IsInterstitialReady = true;
        Debug.Log("[ads] interstitial loaded");
        OnInterstitialLoaded();
    }

    internal static void RaiseClosed()
    {
        OnInterstitialClosed();
    }
}

public static class GoogleMobileAd
{
    /// <summary>How many interstitials were shown.</summary>
    public static int InterstitialsShown;

    /// <summary>Shows the loaded interstitial, which the user closes at once.</summary>
    public static void ShowInterstitialAd()
    {
        if (!UM_AdManager.IsInterstitialReady)
        {
            Debug.Log("[ads] no interstitial loaded");
            return;
        }
        UM_AdManager.IsInterstitialReady = false;
        InterstitialsShown++;
        Debug.Log("[ads] interstitial shown");
        UM_AdManager.RaiseClosed();
    }
}

public class UM_LocalNotification
{
    public string text;
    public int delaySeconds;
}

public class UM_NotificationController : SA_Singleton<UM_NotificationController>
{
    /// <summary>The id of the notification the app was launched from; -1 when it was not. Set by the host.</summary>
    public static int LaunchNotificationId = -1;

    public static event Action<int> OnNotificationIdLoaded = delegate { };

    /// <summary>The notifications scheduled and not cancelled.</summary>
    public readonly List<UM_LocalNotification> scheduled = new List<UM_LocalNotification>();

    int lastId;

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        lastId++;
        scheduled.Add(new UM_LocalNotification { text = message, delaySeconds = seconds });
        Debug.Log("[notifications] #" + lastId + " in " + seconds + " s: " + title + " - " + message);
        return lastId;
    }

    public void CancelAllLocalNotifications()
    {
        scheduled.Clear();
        Debug.Log("[notifications] all cancelled");
    }

    public void LoadLaunchNotificationId()
    {
        OnNotificationIdLoaded(LaunchNotificationId);
    }
}

public static class UM_ShareUtility
{
    public static void FacebookShare(string message, Texture2D texture)
    {
        FB.Post(null, message, texture);
    }
}

public enum AndroidDialogResult
{
    YES
}

public class AndroidDialog
{
    public event Action<AndroidDialogResult> ActionComplete = delegate { };

    /// <summary>Shows the dialog; the user accepts it (YES) at the end of the next frame.</summary>
    public static AndroidDialog Create(string title, string message)
    {
        var dialog = new AndroidDialog();
        Debug.Log("[dialog] " + title + ": " + message);
        Later.Run(() =>
        {
            Debug.Log("[dialog] " + title + ": YES");
            dialog.ActionComplete(AndroidDialogResult.YES);
        });
        return dialog;
    }
}
