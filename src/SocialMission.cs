/*
 * Tracks a count toward requiredShares for the mission kind named in missionType, adding a saved
 * base (storedValue) to a live count (receivedValue). Only the power-up overload of UpdateMission
 * changes progress; the other overloads do nothing. SetStoredValue loads saved progress, and
 * MissionStatus reports it as "current/required".
 */
using UnityEngine;

public class SocialMission:MissionTemplate {
	public string description;
	public string missionType;
	private int storedValue = 0;
	private int receivedValue = 0;
	private bool isCompleted = false;
	public int requiredShares;


	void Start () {
	
	}


	void Update () {
	
	}

	public override void UpdateMission(int distance, int collectedCoins, bool powerupUsed) {

	}

	public override void UpdateMission(int distance, string obstacle, int crashes, bool isDead) {
	}

	/// <summary>
	/// receivedValue is replaced, not added to. Completion needs a matching name and a large enough
	/// total: stored 2 plus received 3 against 5 required completes the mission.
	/// </summary>
	public override void UpdateMission(string powerUpName, int powerUpsUsed) {
		if (powerUpName == missionType) {
			receivedValue = powerUpsUsed;
		}
		if (this.missionType == powerUpName && requiredShares <= storedValue + receivedValue) {
			this.isCompleted = true;
		}

	}

	public override void UpdateMission(int missionValue, bool isDead) {
        
	}

	public override void UpdateMission(string missionValue) {
	}


	public override void SetCompletition(bool toValue) {
		this.isCompleted = toValue;
	}

	public override bool IsCompleted() {
		return isCompleted;
	}

	/// <summary>
	/// For "invite" missions the saved value replaces only the live count and keeps the base. Other
	/// kinds take it as the new base and reset the live count.
	/// </summary>
	public override void SetStoredValue(int savedValue) {
		if (missionType != "invite") {
			storedValue = savedValue;
			receivedValue = 0;
		} else {
			receivedValue = savedValue;
		}
	}

	public override int MissionData() {
		return storedValue + receivedValue;
	}

	public override string MissionDescription() {
		return this.description;
	}

	public override string MissionTitle() {
		return this.Title;
	}

	/// <summary>
	/// Once completed, the status shows required/required whatever the actual total is.
	/// </summary>
	public override string MissionStatus() {
		if (!isCompleted) {

			return (storedValue + receivedValue) +"/"+ requiredShares;
		} else {
			return requiredShares+"/"+ requiredShares;
		}

	}

	public override int GetProgressCeil() {
		return requiredShares;
	}
}
