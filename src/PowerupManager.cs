using System;
using UnityEngine;

/// <summary>
/// Is told the power-ups' pause state; PowerupDeactivate is raised when an active power-up ends.
/// </summary>
public class PowerupManager : MonoBehaviour
{
    public static Action PowerupDeactivate = () => { };

    public void SetPauseState(bool paused)
    {
    }
}
