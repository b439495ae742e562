using System;
using System.Collections;
using UnityEngine;

public static class FunctionLibrary
{
    /// <summary>
    /// A coroutine that calls the action once the seconds have passed in game time.
    /// </summary>
    public static IEnumerator CallWithDelay(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
