/*
 * The fields are plain static state that the rest of the game reads and changes directly, and they
 * reach PlayerPrefs only through the save methods. Each value is stored under a key spelled like
 * its field, and LoadData and SaveData must use the same key for a value or it is lost between
 * sessions. The two string lists are flattened into one newline-joined string and split back on
 * load. The mission slots are kept apart from the rest, so saving stats never touches them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's saved values. Everything is kept through PlayerPrefs; LoadData and SaveData move the
/// stats, power-ups, tutorials, skins and account values, LoadMissionData and SaveMissionData the
/// mission slots. A new player gets the defaults below.
/// </summary>
public static class SaveManager
{
    // Stats
    public static int bestDistance;
    public static int totalDistance;
    /// <summary>
    /// Seconds, added by PlayerStatsCounter when its counter stops. It is the only stat held as a
    /// float, so it is stored with GetFloat and SetFloat.
    /// </summary>
    public static float totalGameTime;
    public static int coinsLifetime;
    public static int coinsWithMagnet;
    public static int powerupsLifetime;
    public static int tapsLifetime;
    public static int crashes;
    public static int deathsByTurtle;
    public static int deathsByMine;
    public static int deathsByLaser;
    /// <summary>
    /// Raised by PlayerManager.Revive, and stored only when SaveData next runs.
    /// </summary>
    public static int reviveUsedLifetime;

    // Power-ups: counts, durations and cooldowns in seconds
    public static int magnet;
    public static int magnetSeconds;
    public static int magnetCooldown;
    public static int extraSpeed;
    public static int speedCooldown;
    public static int sonicWave;
    public static int sonicWaveCooldown;
    public static int shield;
    public static int shieldCooldown;
    public static int revive;

    // Tutorials seen (1) or not (0)
    public static int controlsTutorial;
    public static int speedTutorial;
    public static int shieldTutorial;
    public static int sonicWaveTutorial;
    public static int magnetTutorial;

    // Skins unlocked (1) or not (0)
    public static int skin2Unlocked;
    public static int skin3Unlocked;
    public static int skin4Unlocked;
    public static int skin5Unlocked;
    public static int skin6Unlocked;
    public static int skin7Unlocked;

    // Account
    public static string UID = string.Empty;
    public static int coinAmmount;
    public static int rewardFromFacebookInvite;
    public static List<string> FBInvitesList = new List<string>();
    public static List<string> AppLinksIDs = new List<string>();

    // Missions: the id and the progress of each slot, and the slots' ids as one character each
    public const int MISSION_SLOTS = 3;
    /// <summary>
    /// Both arrays always have MISSION_SLOTS entries, indexed by slot. MissionManager.SaveData
    /// writes a completed mission's progress here as that mission's ceiling.
    /// </summary>
    public static int[] missionID = new int[MISSION_SLOTS];
    public static int[] missionData = new int[MISSION_SLOTS];
    /// <summary>
    /// MissionManager.SetMissionDataString appends to it. It is loaded and saved only with the
    /// mission slots, not with the other data.
    /// </summary>
    public static string missionDataString = string.Empty;

    /// <summary>
    /// Joins and splits the two string lists. An entry that holds this character would come back as
    /// two entries on the next load.
    /// </summary>
    private const char LIST_SEPARATOR = '\n';

    /// <summary>
    /// Overwrites every non-mission field with its stored value, or with the default given here for
    /// a key never saved. Changes in memory that were not yet saved are lost.
    /// </summary>
    public static void LoadData()
    {
        bestDistance = PlayerPrefs.GetInt("bestDistance", 0);
        totalDistance = PlayerPrefs.GetInt("totalDistance", 0);
        totalGameTime = PlayerPrefs.GetFloat("totalGameTime", 0f);
        coinsLifetime = PlayerPrefs.GetInt("coinsLifetime", 0);
        coinsWithMagnet = PlayerPrefs.GetInt("coinsWithMagnet", 0);
        powerupsLifetime = PlayerPrefs.GetInt("powerupsLifetime", 0);
        tapsLifetime = PlayerPrefs.GetInt("tapsLifetime", 0);
        crashes = PlayerPrefs.GetInt("crashes", 0);
        deathsByTurtle = PlayerPrefs.GetInt("deathsByTurtle", 0);
        deathsByMine = PlayerPrefs.GetInt("deathsByMine", 0);
        deathsByLaser = PlayerPrefs.GetInt("deathsByLaser", 0);
        reviveUsedLifetime = PlayerPrefs.GetInt("reviveUsedLifetime", 0);

        // A new player starts with one of each power-up that has a button, but no magnet and no revive.
        magnet = PlayerPrefs.GetInt("magnet", 0);
        // Durations and cooldowns have non-zero defaults, so a new player's magnet lasts 5 seconds
        // and each cooldown is 10 seconds.
        magnetSeconds = PlayerPrefs.GetInt("magnetSeconds", 5);
        magnetCooldown = PlayerPrefs.GetInt("magnetCooldown", 10);
        extraSpeed = PlayerPrefs.GetInt("extraSpeed", 1);
        speedCooldown = PlayerPrefs.GetInt("speedCooldown", 10);
        sonicWave = PlayerPrefs.GetInt("sonicWave", 1);
        sonicWaveCooldown = PlayerPrefs.GetInt("sonicWaveCooldown", 10);
        shield = PlayerPrefs.GetInt("shield", 1);
        shieldCooldown = PlayerPrefs.GetInt("shieldCooldown", 10);
        revive = PlayerPrefs.GetInt("revive", 0);

        controlsTutorial = PlayerPrefs.GetInt("controlsTutorial", 0);
        speedTutorial = PlayerPrefs.GetInt("speedTutorial", 0);
        shieldTutorial = PlayerPrefs.GetInt("shieldTutorial", 0);
        sonicWaveTutorial = PlayerPrefs.GetInt("sonicWaveTutorial", 0);
        magnetTutorial = PlayerPrefs.GetInt("magnetTutorial", 0);

        skin2Unlocked = PlayerPrefs.GetInt("skin2Unlocked", 0);
        skin3Unlocked = PlayerPrefs.GetInt("skin3Unlocked", 0);
        skin4Unlocked = PlayerPrefs.GetInt("skin4Unlocked", 0);
        skin5Unlocked = PlayerPrefs.GetInt("skin5Unlocked", 0);
        skin6Unlocked = PlayerPrefs.GetInt("skin6Unlocked", 0);
        skin7Unlocked = PlayerPrefs.GetInt("skin7Unlocked", 0);

        UID = PlayerPrefs.GetString("UID", string.Empty);
        coinAmmount = PlayerPrefs.GetInt("coinAmmount", 0);
        rewardFromFacebookInvite = PlayerPrefs.GetInt("rewardFromFacebookInvite", 0);
        // Read through LoadList, so a missing key and a saved empty list both give a new empty
        // list rather than a list with one empty entry.
        FBInvitesList = LoadList("FBInvitesList");
        AppLinksIDs = LoadList("AppLinksIDs");
    }

    /// <summary>
    /// Writes every non-mission field under the keys LoadData reads, then flushes with
    /// PlayerPrefs.Save. TutorialManager calls this each time it shows a tutorial.
    /// </summary>
    public static void SaveData()
    {
        PlayerPrefs.SetInt("bestDistance", bestDistance);
        PlayerPrefs.SetInt("totalDistance", totalDistance);
        PlayerPrefs.SetFloat("totalGameTime", totalGameTime);
        PlayerPrefs.SetInt("coinsLifetime", coinsLifetime);
        PlayerPrefs.SetInt("coinsWithMagnet", coinsWithMagnet);
        PlayerPrefs.SetInt("powerupsLifetime", powerupsLifetime);
        PlayerPrefs.SetInt("tapsLifetime", tapsLifetime);
        PlayerPrefs.SetInt("crashes", crashes);
        PlayerPrefs.SetInt("deathsByTurtle", deathsByTurtle);
        PlayerPrefs.SetInt("deathsByMine", deathsByMine);
        PlayerPrefs.SetInt("deathsByLaser", deathsByLaser);
        PlayerPrefs.SetInt("reviveUsedLifetime", reviveUsedLifetime);

        PlayerPrefs.SetInt("magnet", magnet);
        PlayerPrefs.SetInt("magnetSeconds", magnetSeconds);
        PlayerPrefs.SetInt("magnetCooldown", magnetCooldown);
        PlayerPrefs.SetInt("extraSpeed", extraSpeed);
        PlayerPrefs.SetInt("speedCooldown", speedCooldown);
        PlayerPrefs.SetInt("sonicWave", sonicWave);
        PlayerPrefs.SetInt("sonicWaveCooldown", sonicWaveCooldown);
        PlayerPrefs.SetInt("shield", shield);
        PlayerPrefs.SetInt("shieldCooldown", shieldCooldown);
        PlayerPrefs.SetInt("revive", revive);

        PlayerPrefs.SetInt("controlsTutorial", controlsTutorial);
        PlayerPrefs.SetInt("speedTutorial", speedTutorial);
        PlayerPrefs.SetInt("shieldTutorial", shieldTutorial);
        PlayerPrefs.SetInt("sonicWaveTutorial", sonicWaveTutorial);
        PlayerPrefs.SetInt("magnetTutorial", magnetTutorial);

        PlayerPrefs.SetInt("skin2Unlocked", skin2Unlocked);
        PlayerPrefs.SetInt("skin3Unlocked", skin3Unlocked);
        PlayerPrefs.SetInt("skin4Unlocked", skin4Unlocked);
        PlayerPrefs.SetInt("skin5Unlocked", skin5Unlocked);
        PlayerPrefs.SetInt("skin6Unlocked", skin6Unlocked);
        PlayerPrefs.SetInt("skin7Unlocked", skin7Unlocked);

        PlayerPrefs.SetString("UID", UID);
        PlayerPrefs.SetInt("coinAmmount", coinAmmount);
        PlayerPrefs.SetInt("rewardFromFacebookInvite", rewardFromFacebookInvite);
        // An empty list is stored as an empty string, which LoadList turns back into an empty
        // list. A list holding only one empty entry also comes back empty.
        PlayerPrefs.SetString("FBInvitesList", string.Join(LIST_SEPARATOR.ToString(), FBInvitesList));
        PlayerPrefs.SetString("AppLinksIDs", string.Join(LIST_SEPARATOR.ToString(), AppLinksIDs));

        PlayerPrefs.Save();
    }

    /// <summary>
    /// A new player has the missions 0, 1 and 2 in its three slots, with no progress.
    /// </summary>
    public static void LoadMissionData()
    {
        // The default "012" matches the default slot ids 0, 1 and 2 that the loop below reads.
        missionDataString = PlayerPrefs.GetString("missionDataString", "012");

        for (int i = 0; i < MISSION_SLOTS; i++)
        {
            // Keys are built per slot, so slot 2 reads "missionID2" and "missionData2". An unsaved
            // slot i defaults to mission id i with progress 0.
            missionID[i] = PlayerPrefs.GetInt("missionID" + i, i);
            missionData[i] = PlayerPrefs.GetInt("missionData" + i, 0);
        }
    }

    public static void SaveMissionData()
    {
        // This method flushes on its own, because MissionManager.SaveData calls it without calling
        // SaveData.
        PlayerPrefs.SetString("missionDataString", missionDataString);

        for (int i = 0; i < MISSION_SLOTS; i++)
        {
            PlayerPrefs.SetInt("missionID" + i, missionID[i]);
            PlayerPrefs.SetInt("missionData" + i, missionData[i]);
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Splitting an empty string would give one empty entry, so the zero-length case is handled
    /// first.
    /// </summary>
    private static List<string> LoadList(string key)
    {
        string saved = PlayerPrefs.GetString(key, string.Empty);
        return saved.Length == 0 ? new List<string>() : new List<string>(saved.Split(LIST_SEPARATOR));
    }
}
