using System.Collections;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// Runs the moving layers of a level: starts, pauses, slows down and resets them, and tells the
/// run's distance, which the obstacle layer counts.
/// </summary>
public class LevelGenerator : MonoBehaviour
{
    // Every moving layer, the obstacle layer included.
    public MovingLayer[] layers;
    public MovingObstacleLayerTEST obstacleLayer;

    public Transform coinParticlePrefab;
    public Transform explosionParticlePrefab;
    public float particleTime = 1f;

    private Coroutine slowDown;

    public void StartIntro()
    {
        StartToGenerate();
    }

    public void StartToGenerate()
    {
        obstacleLayer.Clear();
        obstacleLayer.distance = 0f;
        SetSpeedMultiplier(1f);
        SetPauseState(false);
    }

    public void SetPauseState(bool paused)
    {
        foreach (MovingLayer layer in layers)
        {
            layer.SetPauseState(paused);
        }
    }

    /// <summary>
    /// Slows every layer to a stop over the given seconds.
    /// </summary>
    public void StopGeneration(float seconds)
    {
        StopSlowDown();
        slowDown = StartCoroutine(SlowDown(seconds));
    }

    private IEnumerator SlowDown(float seconds)
    {
        for (float t = 0; t < seconds; t += Time.deltaTime)
        {
            SetSpeedMultiplier(1f - t / seconds);
            yield return null;
        }

        SetSpeedMultiplier(0f);
        SetPauseState(true);
    }

    public void ContinueGeneration()
    {
        StopSlowDown();
        SetSpeedMultiplier(1f);
        SetPauseState(false);
    }

    /// <summary>
    /// Takes the obstacles off for the next run; the run's distance stays until it starts.
    /// </summary>
    public void Reset()
    {
        StopSlowDown();
        obstacleLayer.Clear();
        SetSpeedMultiplier(1f);
    }

    /// <summary>
    /// Back to the still level of the main menu.
    /// </summary>
    public void ResetToInit()
    {
        Reset();
        SetPauseState(true);
    }

    public int CurrentDistance()
    {
        return (int)obstacleLayer.distance;
    }

    public void AddCoinParticle(Vector3 contactPoint)
    {
        AddParticle(coinParticlePrefab, contactPoint);
    }

    public void AddExplosionParticle(Vector3 contactPoint)
    {
        AddParticle(explosionParticlePrefab, contactPoint);
    }

    private void AddParticle(Transform prefab, Vector3 contactPoint)
    {
        Transform particle = PoolBoss.Spawn(prefab, contactPoint, Quaternion.identity, transform);
        StartCoroutine(FunctionLibrary.CallWithDelay(() => PoolBoss.Despawn(particle), particleTime));
    }

    private void SetSpeedMultiplier(float multiplier)
    {
        foreach (MovingLayer layer in layers)
        {
            layer.speedMultiplier = multiplier;
        }
    }

    private void StopSlowDown()
    {
        if (slowDown != null)
        {
            StopCoroutine(slowDown);
            slowDown = null;
        }
    }
}
