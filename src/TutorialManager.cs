/*
 * Each request sets its SaveManager flag to 1 and saves all player data before the panel appears,
 * so the tutorial counts as seen even if it is never closed. Only one shown panel is tracked at a
 * time.
 */
using System;
using UnityEngine;

/// <summary>
/// Shows a tutorial and marks it seen; a tap on it (CloseTutorial) closes it and raises CallbackAction.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public GameObject controlsTutorial;
    public GameObject speedTutorial;
    public GameObject shieldTutorial;
    public GameObject sonicWaveTutorial;
    public GameObject magnetTutorial;

    public Action CallbackAction = () => { };

    private GameObject shownTutorial;

    public void TutorialControls()
    {
        SaveManager.controlsTutorial = 1;
        Show(controlsTutorial);
    }

    public void TutorialPowerUps(string name)
    {
        // A name that matches no case shows nothing and sets no flag.
        switch (name)
        {
            case "ExtraSpeed":
                SaveManager.speedTutorial = 1;
                Show(speedTutorial);
                break;

            case "Shield":
                SaveManager.shieldTutorial = 1;
                Show(shieldTutorial);
                break;

            case "SonicBlast":
                SaveManager.sonicWaveTutorial = 1;
                Show(sonicWaveTutorial);
                break;

            case "Magnet":
                SaveManager.magnetTutorial = 1;
                Show(magnetTutorial);
                break;
        }
    }

    public void CloseTutorial()
    {
        // With no panel shown, a tap does nothing and CallbackAction is not raised, so a double
        // tap fires it only once.
        if (shownTutorial == null)
        {
            return;
        }

        shownTutorial.SetActive(false);
        shownTutorial = null;

        CallbackAction();
    }

    private void Show(GameObject tutorial)
    {
        SaveManager.SaveData();
        shownTutorial = tutorial;
        tutorial.SetActive(true);
    }
}
