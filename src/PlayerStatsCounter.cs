/*
 * Frame time builds up in Update only while counting is on. StopTimeCounter moves it into the
 * saved total, and LoadData only logs that total.
 */
using UnityEngine;

/// <summary>
/// Counts the time played, adding it to SaveManager.totalGameTime when the counter stops.
/// </summary>
public class PlayerStatsCounter : MonoBehaviour
{
    private bool isCounting;
    private float countedTime;

    public void LoadData()
    {
        isCounting = false;
        countedTime = 0f;
        Util.Log("Total game time: " + SaveManager.totalGameTime);
    }

    public void StartTimeCounter()
    {
        isCounting = true;
    }

    public void StopTimeCounter()
    {
        // A second stop adds nothing, because the time was already moved and zeroed by the first
        // one.
        if (!isCounting)
        {
            return;
        }

        isCounting = false;
        SaveManager.totalGameTime += countedTime;
        countedTime = 0f;
    }

    void Update()
    {
        if (isCounting)
        {
            countedTime += Time.deltaTime;
        }
    }
}
