using UnityEngine;

public static class Util
{
    /// <summary>
    /// Logs only in a debug build (LevelManager.DEBUG).
    /// </summary>
    public static void Log(string message)
    {
        if (LevelManager.DEBUG)
        {
            Debug.Log(message);
        }
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }

    /// <summary>
    /// Joins the parts into one analytics event id, e.g. "Game:Run:Start".
    /// </summary>
    public static string ConcatStringsEventID(params string[] parts)
    {
        return string.Join(":", parts);
    }

    /// <summary>
    /// The graph path of a user's picture; its reply carries the picture's address in data.url.
    /// </summary>
    public static string GetPictureURL(string facebookID, int width, int height)
    {
        return "/" + facebookID + "/picture?redirect=false&width=" + width + "&height=" + height;
    }
}
