/*
 * Tracks uses of one named power-up, counted within one run or summed across runs. The
 * string-and-count UpdateMission records the count for the matching power-up and may set
 * isCompleted; the other overloads do nothing. SetStoredValue loads the earlier total and clears
 * the current run's count. MissionData and MissionStatus report the sum.
 */
using UnityEngine;

public class PowerUpMission : MissionTemplate 
{
	public enum MissionType
    {
        InOneRun,
        InMultipleRun,
        NoCoin,
        NoPowerup
    }
    public string description;
    public int requiredUse;

    private int storedValue;
    private int receivedValue;

    private bool isCompleted;

    public MissionType missionType;
    public string powerUpType;

    public override void UpdateMission(int distance, int collectedCoins, bool powerupUsed)
    {
    }

    public override void UpdateMission(int distance, string obstacle, int crashes, bool dead)
    {
    }

    public override void UpdateMission(string powerUpName, int powerUpsUsed)
    {
        if (powerUpName == this.powerUpType)
        {
            // Each report replaces the current run's value instead of adding to it.
            this.receivedValue = powerUpsUsed;
        }
        
        // Only InOneRun and InMultipleRun can complete. InMultipleRun with storedValue 2,
        // powerUpsUsed 1 and requiredUse 3 completes, since 3 <= 3.
        if (this.missionType == MissionType.InOneRun && powerUpType == powerUpName && requiredUse <= powerUpsUsed) {
            this.isCompleted = true;
        } else if (this.missionType == MissionType.InMultipleRun && powerUpType == powerUpName && requiredUse <= storedValue + powerUpsUsed) {
            this.isCompleted = true;
        }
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
        // Shows the running total until complete, then only the current run's count.
        if (!this.isCompleted) {
            return (this.receivedValue + this.storedValue) + "/" + this.requiredUse;
        }

        return this.receivedValue + "/" + this.requiredUse;
    }
    
    public override int GetProgressCeil()
    {
        return requiredUse;
    }
}
