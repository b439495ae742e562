using System;
using UnityEngine;

/// <summary>
/// Signs in to the device's local game service.
/// </summary>
public class LocalGameCenterManager : MonoBehaviour
{
    public Action LoginFinished = () => { };

    public void Init()
    {
        Social.localUser.Authenticate(success =>
        {
            Util.Log("Local game service sign-in: " + (success ? Social.localUser.userName : "failed"));
            LoginFinished();
        });
    }
}
