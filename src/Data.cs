using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Talks to the game's server: posts forms and hands each reply on through the static delegates,
/// which callers add to and remove from.
/// </summary>
public static class Data
{
    /// <summary>
    /// The game's server, on this machine. Every address below is made from it.
    /// </summary>
    public static string SERVER_URL = "http://127.0.0.1:8080/";

    public static string PING_URL { get { return SERVER_URL + "ping"; } }
    public static string TEST_URL { get { return SERVER_URL + "api"; } }
    public static string PURCHASE_URL_ANDROID { get { return SERVER_URL + "purchase/android"; } }
    public static string PURCHASE_URL_IOS { get { return SERVER_URL + "purchase/ios"; } }

    // Form fields and request types
    public const string REQUEST_TYPE = "REQUEST_TYPE";
    public const string FROM_GAME_SECTION = "FROM_GAME_SECTION";
    public const string LOGIN_OLD_USER = "LOGIN_OLD_USER";
    public const string SYNC_DATA = "SYNC_DATA";

    public static Action RespondAction = () => { };
    public static Action<WWW> ParseData = (WWW www) => { };
    public static Action<WWW> ParsePurchaseResponseAction = (WWW www) => { };
    public static Action<bool> PurchaseResponseAction = (bool validated) => { };

    public static IEnumerator SendRequest(string url, Dictionary<string, string> fields)
    {
        WWW www = Post(url, fields);
        yield return www;

        Util.Log("Data - SendRequest reply: " + (www.error ?? www.text));
        ParseData(www);
    }

    public static IEnumerator SendPurchase(string url, Dictionary<string, string> fields)
    {
        WWW www = Post(url, fields);
        yield return www;

        Util.Log("Data - SendPurchase reply: " + (www.error ?? www.text));
        ParsePurchaseResponseAction(www);
    }

    private static WWW Post(string url, Dictionary<string, string> fields)
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> field in fields)
        {
            form.AddField(field.Key, field.Value);
        }

        return new WWW(url, form);
    }
}
