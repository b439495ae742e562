using System;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// The obstacle layer. It counts the run's distance, and each spawnDistance asks for a new group
/// of obstacles (LevelFactory answers AddGroupAction) from the benchmark that the distance reached.
/// </summary>
public class MovingObstacleLayerTEST : MovingLayer
{
    public Action AddGroupAction = () => { };

    // Distances at which the benchmarks of Level.json start, in file order.
    public List<int> benchmarks = new List<int>();
    public int _benchmarkIndex;

    // Where a new group is placed.
    public float startAt = 20f;

    // Distance of this run.
    public float distance;

    public override void SpawnElement(bool inMiddle)
    {
        _benchmarkIndex = 0;
        for (int i = 0; i < benchmarks.Count; i++)
        {
            if (benchmarks[i] <= distance)
            {
                _benchmarkIndex = i;
            }
        }

        AddGroupAction();
    }

    public void AddToActive(Transform obstacleContainer)
    {
        activeElements.Add(obstacleContainer);
    }

    protected override void Move(float step)
    {
        distance += step;
        base.Move(step);
    }

    /// <summary>
    /// A group that left the screen goes back to the pool with its obstacles.
    /// </summary>
    protected override void Remove(Transform t)
    {
        activeElements.Remove(t);

        ObstacleContainer obstacleContainer = t.GetComponent<ObstacleContainer>();
        foreach (Transform obstacle in obstacleContainer.Prefabs)
        {
            PoolBoss.Despawn(obstacle);
        }
        obstacleContainer.Prefabs.Clear();

        PoolBoss.Despawn(t);
    }

    /// <summary>
    /// Takes every group off; the next one comes as soon as the layer moves.
    /// </summary>
    public void Clear()
    {
        foreach (Transform t in activeElements.ToArray())
        {
            Remove(t);
        }

        sinceSpawn = spawnDistance;
    }
}
