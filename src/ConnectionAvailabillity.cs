using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tells whether the game's server can be reached: requests a url and raises ConnectionResult
/// with the answer and the section that asked.
/// </summary>
public class ConnectionAvailabillity : MonoBehaviour
{
    public static ConnectionAvailabillity instance;

    public static Action<bool, string> ConnectionResult = (bool reachable, string fromSection) => { };

    void Awake()
    {
        instance = this;
    }

    public void TestConnectionToServer(string url, string fromSection)
    {
        StartCoroutine(TestConnection(url, fromSection));
    }

    private IEnumerator TestConnection(string url, string fromSection)
    {
        WWW www = new WWW(url);
        yield return www;

        bool reachable = string.IsNullOrEmpty(www.error);
        Util.Log("Connection test for " + fromSection + ": " + (reachable ? "reachable" : www.error));

        ConnectionResult(reachable, fromSection);
    }
}
