/*
 * Tracks crashes into one named obstacle, counted within one run or summed across runs. Each crash
 * report goes through the four-argument UpdateMission, which records the run's crash count and may
 * set isCompleted; the other UpdateMission overloads do nothing. SetStoredValue loads the total
 * from earlier runs and clears the current run's count. MissionData and MissionStatus read
 * storedValue plus receivedValue back.
 */
using UnityEngine;

public class ObstacleMission : MissionTemplate 
{
    public enum MissionType
    {
        InOneRun,
        InMultipleRun,
        NoCoin,
        NoPowerup
    }

    public string description;
    public MissionType missionType;
    public int requiredCrashes;
    
    private int storedValue;
    /// <summary>
    /// Crash count for the current run, changed only when the reported obstacle matches crashedBy.
    /// </summary>
    private int receivedValue;
    private bool isCompleted;

    public string crashedBy;
    public int requiredDistance;
    public bool afterDeath;

    public override void UpdateMission(int distance, int collectedCoins, bool powerupUsed)
    {
    }

    public override void UpdateMission(int distance, string obstacle, int crashes, bool dead)
    {
        // The count is kept for a matching obstacle even when the mission does not complete.
        if (obstacle == this.crashedBy) {
            this.receivedValue = crashes;
        }
        
        // Only InOneRun and InMultipleRun can complete here. The second and fourth branches omit
        // the afterDeath test, so a match on obstacle, distance and crashes completes whatever
        // dead is. For example, InMultipleRun with storedValue 3, crashes 2 and requiredCrashes 5
        // gives 5 <= 5, which completes it.
        if (this.missionType == MissionType.InOneRun && this.crashedBy == obstacle && this.requiredDistance <= distance && this.requiredCrashes <= crashes && this.afterDeath == dead) {
            this.isCompleted = true;
        } else if (this.missionType == MissionType.InOneRun && this.crashedBy == obstacle && this.requiredDistance <= distance && this.requiredCrashes <= crashes) {
            this.isCompleted = true;
        } else if (this.missionType == MissionType.InMultipleRun && this.crashedBy == obstacle && this.requiredDistance <= distance && this.requiredCrashes <= this.storedValue + crashes && this.afterDeath == dead) {
            this.isCompleted = true;
        } else if (this.missionType == MissionType.InMultipleRun && this.crashedBy == obstacle && this.requiredDistance <= distance && this.requiredCrashes <= this.storedValue + crashes) {
            this.isCompleted = true;
        }
    }

    public override void UpdateMission(string obstacleName, int crashes)
    {
    }

    public override void UpdateMission(int missionValue, bool dead)
    {
    }

    public override void UpdateMission(string missionValue)
    {
    }

    public override void SetCompletition(bool toValue)
    {
        this.isCompleted = toValue;
    }

    public override bool IsCompleted()
    {
        return this.isCompleted;
    }

    public override void SetStoredValue(int savedValue)
    {
        this.storedValue = savedValue;
        this.receivedValue = 0;
    }

    public override int MissionData()
    {
        // Single-run missions report 0, so no count is carried between runs.
        if (this.missionType == MissionType.InMultipleRun)
        {
            return storedValue + receivedValue;
        }

        return 0;
    }

    public override string MissionDescription()
    {
        return this.description;
    }

    public override string MissionTitle()
    {
        return this.Title;
    }

    public override string MissionStatus()
    {
        // While incomplete it shows the running total: stored 3 and received 1 with 5 required
        // gives "4/5". Once complete it shows only this run's count.
        if (!this.isCompleted)
        {
            return (this.storedValue + this.receivedValue) + "/" + this.requiredCrashes;
        }

        return this.receivedValue + "/" + this.requiredCrashes;
    }

    public override int GetProgressCeil()
    {
        return requiredCrashes;
    }
}
