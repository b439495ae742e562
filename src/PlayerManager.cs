using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The player's submarine: moves it into place at the start of a run and keeps whether it is dead
/// or paused. The physics sets isDead when the submarine crashes.
/// </summary>
public class PlayerManager : MonoBehaviour
{
    public Transform submarine;

    // Off screen before a run, and the place the submarine plays from.
    public Vector3 startPosition = new Vector3(-15, 0, 0);
    public Vector3 playPosition = new Vector3(-6, 0, 0);
    public float moveInTime = 1.5f;

    public bool isDead;
    private bool isPaused;

    // Raised once the submarine is in place.
    public Action CallbackAction = () => { };
    public Action InitUiEvent = () => { };

    public bool CanUsePowerup()
    {
        return !isDead && !isPaused && submarine.gameObject.activeSelf;
    }

    public IEnumerator WaitToMoveSub()
    {
        EnableSubmarine();
        submarine.localPosition = startPosition;
        submarine.DOLocalMove(playPosition, moveInTime).SetEase(Ease.OutQuad);

        yield return new WaitForSeconds(moveInTime);

        CallbackAction();
        InitUiEvent();
    }

    public void EnableSubmarine()
    {
        isDead = false;
        submarine.gameObject.SetActive(true);
    }

    public void SetPauseState(bool paused)
    {
        isPaused = paused;
    }

    public void Revive()
    {
        isDead = false;
        SaveManager.reviveUsedLifetime++;
    }

    /// <summary>
    /// Back in place for the next run.
    /// </summary>
    public void Reset()
    {
        isDead = false;
        isPaused = false;
        submarine.localPosition = playPosition;
    }

    /// <summary>
    /// Back off screen, as before the first run.
    /// </summary>
    public void ResetToInit()
    {
        isDead = false;
        isPaused = false;
        submarine.localPosition = startPosition;
        submarine.gameObject.SetActive(false);
    }
}
