/*
 * Counts taps toward requiredTaps. Only the (int, bool) overload of UpdateMission changes
 * progress. Nothing here assigns storedValue, so it stays 0 and progress equals receivedValue.
 */
using UnityEngine;

public class TapMission:MissionTemplate {
	public string description;
	public int requiredTaps;
	private int storedValue = 0;
	private int receivedValue = 0;
	private bool isCompleted = false;
	public bool inOneRune = false;
	public bool afterDeath = false;

	public override void UpdateMission(int distance, int collectedCoins, bool powerupUsed) {
	}

	public override void UpdateMission(int distance, string obstacle, int crashes, bool isDead) {
	}

	public override void UpdateMission(string powerUpName, int powerUpsUsed) {
	}

	/// <summary>
	/// The newest count replaces the previous one, and isDead is ignored. This method only sets
	/// completion and never clears it; only SetCompletition can reset it.
	/// </summary>
	public override void UpdateMission(int missionValue, bool isDead) {
		receivedValue = missionValue;
		if (requiredTaps <= missionValue) {

			this.isCompleted = true;
		}
	}

	public override void UpdateMission(string missionValue) {
	}

	public override void SetCompletition(bool toValue) {
		this.isCompleted = toValue;
	}

	public override bool IsCompleted() {
		return isCompleted;
	}

	public override void SetStoredValue(int savedValue) {
		receivedValue = savedValue;
	}

	public override int MissionData() {
		// With inOneRune set, the reported data is always 0, even while taps are counted.
		if (inOneRune) {
			return 0;
		} else {
			return storedValue + receivedValue;
		}
	}

	public override string MissionDescription() {
		return this.description;
	}

	public override string MissionTitle() {
		return this.Title;
	}

	/// <summary>
	/// Until completion this shows the latest count, for example 7/10.
	/// </summary>
	public override string MissionStatus() {
		if (!isCompleted) {

			return (receivedValue) +"/"+ requiredTaps;
		} else {
			return requiredTaps+"/"+ requiredTaps;
		}
	}

	public override int GetProgressCeil() {
		return requiredTaps;
	}
}
