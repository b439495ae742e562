// Stand-in for the Bugsnag crash reporter: each notified exception is recorded and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Bugsnag
{
    public static readonly List<Exception> Notified = new List<Exception>();

    public static void Notify(Exception exception)
    {
        Notified.Add(exception);
        Debug.Log("[bugsnag] " + exception.Message);
    }
}
