using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows the game's panels and texts: the loader, the in-game UI, the crash screen, the picked-up
/// power-up, the coins, the mission entries, the player's stats and the shop's power-up counts.
/// </summary>
public class GUIManager : MonoBehaviour
{
    public MissionManager missionManager;

    // The loader panel holds the spinning LoaderIconScript icon.
    public GameObject loaderPanel;
    public TextMeshProUGUI loaderText;

    public GameObject mainUI;
    public GameObject crashScreen;
    public GameObject powerupPanel;
    public TextMeshProUGUI powerupText;
    public float powerupShowTime = 1.5f;
    private Coroutine hidePowerup;

    public TextMeshProUGUI coinText;
    public TextMeshProUGUI runCoinsText;
    public float coinsAnimTime = 1f;

    // One entry a mission slot, in slot order.
    public MissionIdScript[] missionEntries;

    // Each stat's text is on the object of its PlayerStatType.
    public PlayerStatType[] playerStats;

    // Counts of extra speed, shield, sonic wave, magnet and revive, in that order.
    public TextMeshProUGUI[] shopCountTexts;

    public void Init()
    {
        mainUI.SetActive(false);
        crashScreen.SetActive(false);
        powerupPanel.SetActive(false);

        UpdateCoinText();
        UpdateDisplay();
        UpdatePlayerStats();
        UpdateShopDisplay();
    }

    public void EnableLoader(string text)
    {
        loaderText.text = text;
        loaderPanel.SetActive(true);
    }

    public void SetLoaderText(string text)
    {
        loaderText.text = text;
    }

    public void DisableLoader()
    {
        loaderPanel.SetActive(false);
    }

    public void ShowMainUI()
    {
        crashScreen.SetActive(false);
        mainUI.SetActive(true);
    }

    public void HideMainUI()
    {
        mainUI.SetActive(false);
    }

    public void InitMainUI(bool show)
    {
        crashScreen.SetActive(false);
        UpdateCoins(0);
        mainUI.SetActive(show);
    }

    public void ShowCrashScreen()
    {
        mainUI.SetActive(false);
        UpdateDisplay();
        crashScreen.SetActive(true);
    }

    /// <summary>
    /// The coins collected in this run.
    /// </summary>
    public void UpdateCoins(int coins)
    {
        runCoinsText.text = coins.ToString();
    }

    /// <summary>
    /// The player's balance.
    /// </summary>
    public void UpdateCoinText()
    {
        coinText.text = SaveManager.coinAmmount.ToString();
    }

    /// <summary>
    /// Counts the balance up to its new value.
    /// </summary>
    public void StartCoinsAnim(int added)
    {
        StartCoroutine(CoinsAnim(added));
    }

    private IEnumerator CoinsAnim(int added)
    {
        int from = SaveManager.coinAmmount - added;

        for (float t = 0; t < coinsAnimTime; t += Time.deltaTime)
        {
            coinText.text = (from + (int)(added * t / coinsAnimTime)).ToString();
            yield return null;
        }

        UpdateCoinText();
    }

    public void ShowPowerup(string name)
    {
        powerupText.text = name;
        powerupPanel.SetActive(true);
        if (hidePowerup != null)
        {
            StopCoroutine(hidePowerup);
        }
        hidePowerup = StartCoroutine(FunctionLibrary.CallWithDelay(() => powerupPanel.SetActive(false), powerupShowTime));
    }

    /// <summary>
    /// Fills each mission entry from its slot's mission; a completed mission that is not shared yet
    /// shows its share button.
    /// </summary>
    public void UpdateDisplay()
    {
        for (int i = 0; i < missionEntries.Length && i < SaveManager.missionID.Length; i++)
        {
            MissionTemplate mission = missionManager.GetMissionProgressLimit(i);
            MissionIdScript entry = missionEntries[i];

            entry.id = SaveManager.missionID[i];
            entry.title = mission.MissionTitle();
            entry.achievement = mission.Achievement;
            entry.MissionText.text = mission.MissionTitle();
            entry.ItemDescriptionText.text = mission.MissionDescription();
            entry.StatusText.text = mission.MissionStatus();

            entry.FBTitle = mission.MissionTitle();
            entry.FBDescription = mission.MissionDescription();
            entry.FBCaption = mission.MissionTitle();
            entry.FBPICUrl = DataValues.RUSTY_FBSHARE_PICURL;

            entry.FBShareButton.SetActive(mission.IsCompleted() && !entry.sharedOnFB);
        }
    }

    public void UpdatePlayerStats()
    {
        foreach (PlayerStatType stat in playerStats)
        {
            stat.GetComponent<TextMeshProUGUI>().text = StatValue(stat.type);
        }
    }

    private static string StatValue(int type)
    {
        switch (type)
        {
            case 0: return SaveManager.bestDistance.ToString();
            case 1: return SaveManager.totalDistance.ToString();
            case 2: return ((int)SaveManager.totalGameTime).ToString();
            case 3: return SaveManager.coinsLifetime.ToString();
            case 4: return SaveManager.coinsWithMagnet.ToString();
            case 5: return SaveManager.powerupsLifetime.ToString();
            case 6: return SaveManager.tapsLifetime.ToString();
            case 7: return SaveManager.crashes.ToString();
            case 8: return SaveManager.deathsByTurtle.ToString();
            case 9: return SaveManager.deathsByMine.ToString();
            case 10: return SaveManager.deathsByLaser.ToString();
            default: return SaveManager.reviveUsedLifetime.ToString();
        }
    }

    public void UpdateShopDisplay()
    {
        int[] counts = { SaveManager.extraSpeed, SaveManager.shield, SaveManager.sonicWave, SaveManager.magnet, SaveManager.revive };

        for (int i = 0; i < shopCountTexts.Length && i < counts.Length; i++)
        {
            shopCountTexts[i].text = counts[i].ToString();
        }
    }

    public static string GetRandomTextFromList(List<string> texts)
    {
        return texts[Random.Range(0, texts.Count)];
    }
}
