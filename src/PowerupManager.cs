using System;
using UnityEngine;

/// <summary>
/// Keeps the power-ups' pause state; PowerupDeactivate is raised when an active power-up ends.
/// </summary>
public class PowerupManager : MonoBehaviour
{
    public static Action PowerupDeactivate = () => { };

    public bool isPaused = true;

    public void SetPauseState(bool paused)
    {
        isPaused = paused;
    }
}
