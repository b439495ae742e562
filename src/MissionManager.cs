using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the mission of each slot (SaveManager.missionID names it) and hands it the game's events.
/// Progress is kept in SaveManager.missionData.
/// </summary>
public class MissionManager : MonoBehaviour
{
    /// <summary>
    /// Every mission, indexed by its id.
    /// </summary>
    public MissionTemplate[] missions;

    public LevelGenerator levelGenerator;
    public PlayerManager playerManager;

    // How often each obstacle or power-up was hit in this run
    private Dictionary<string, int> collisions = new Dictionary<string, int>();
    private int bundlesBought;

    public MissionTemplate GetMissionProgressLimit(int slot)
    {
        return missions[SaveManager.missionID[slot]];
    }

    public void SetMissionDataString(string id)
    {
        SaveManager.missionDataString += id;
    }

    /// <summary>
    /// Gives each slot's mission its stored progress; a stored value at the ceiling is a completed
    /// mission. The run's counts start over.
    /// </summary>
    public void LoadData()
    {
        collisions.Clear();
        bundlesBought = 0;

        for (int i = 0; i < SaveManager.missionID.Length; i++)
        {
            MissionTemplate mission = GetMissionProgressLimit(i);
            mission.SetStoredValue(SaveManager.missionData[i]);
            mission.SetCompletition(SaveManager.missionData[i] >= mission.GetProgressCeil());
        }
    }

    /// <summary>
    /// Stores each slot's progress (a completed mission as its ceiling), then loads it back, so the
    /// next run goes on from the stored values.
    /// </summary>
    public void SaveData()
    {
        for (int i = 0; i < SaveManager.missionID.Length; i++)
        {
            MissionTemplate mission = GetMissionProgressLimit(i);
            SaveManager.missionData[i] = mission.IsCompleted() ? mission.GetProgressCeil() : mission.MissionData();
        }

        SaveManager.SaveMissionData();
        LoadData();
    }

    public void CoinEvent(int coins, bool dead)
    {
        foreach (MissionTemplate mission in SlotMissions())
        {
            mission.UpdateMission(coins, dead);
        }
    }

    public void CollisionEvent(string name)
    {
        int count;
        collisions.TryGetValue(name, out count);
        collisions[name] = ++count;

        int distance = levelGenerator.CurrentDistance();
        foreach (MissionTemplate mission in SlotMissions())
        {
            mission.UpdateMission(distance, name, count, playerManager.isDead);
            mission.UpdateMission(name, count);
        }
    }

    public void SocialEvent(int count, string type)
    {
        foreach (MissionTemplate mission in SlotMissions())
        {
            mission.UpdateMission(type, count);
        }
    }

    public void BundleEvent(int count)
    {
        bundlesBought += count;

        foreach (MissionTemplate mission in SlotMissions())
        {
            mission.UpdateMission("bundle", bundlesBought);
        }
    }

    private IEnumerable<MissionTemplate> SlotMissions()
    {
        for (int i = 0; i < SaveManager.missionID.Length; i++)
        {
            yield return GetMissionProgressLimit(i);
        }
    }
}
