using UnityEngine;

/// <summary>
/// A mission. MissionManager hands each game event to the overload of its shape; each kind of
/// mission reacts to the ones it counts.
/// </summary>
public abstract class MissionTemplate : MonoBehaviour
{
    public string Title;

    /// <summary>
    /// Whether this mission is one of the achievements.
    /// </summary>
    public bool Achievement;

    public abstract void UpdateMission(int distance, int collectedCoins, bool powerupUsed);

    public abstract void UpdateMission(int distance, string obstacle, int crashes, bool dead);

    public abstract void UpdateMission(string name, int count);

    public abstract void UpdateMission(int missionValue, bool dead);

    public abstract void UpdateMission(string missionValue);

    public abstract void SetCompletition(bool toValue);

    public abstract bool IsCompleted();

    public abstract void SetStoredValue(int savedValue);

    public abstract int MissionData();

    public abstract string MissionDescription();

    public abstract string MissionTitle();

    public abstract string MissionStatus();

    public abstract int GetProgressCeil();
}
