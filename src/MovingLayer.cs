using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A layer of elements scrolling to the left. While not paused it moves its active elements,
/// spawns a new one each spawnDistance, and returns those that leave the screen to inactive.
/// </summary>
public abstract class MovingLayer : MonoBehaviour
{
    public Transform container;
    public bool generateInMiddle;

    public float speed = 10f;
    public float speedMultiplier = 1f;
    public bool paused = true;

    // Distance between two spawns, and the x at which an element has left the screen.
    public float spawnDistance = 12f;
    public float exitX = -30f;

    public List<Transform> activeElements = new List<Transform>();
    public List<Transform> inactive = new List<Transform>();

    protected float sinceSpawn;

    public virtual void Start()
    {
        sinceSpawn = 0f;
    }

    public abstract void SpawnElement(bool inMiddle);

    public virtual void SetPauseState(bool newState)
    {
        paused = newState;
    }

    protected virtual void Update()
    {
        if (paused)
        {
            return;
        }

        float step = speed * speedMultiplier * Time.deltaTime;
        Move(step);

        sinceSpawn += step;
        if (sinceSpawn >= spawnDistance)
        {
            sinceSpawn = 0f;
            SpawnElement(false);
        }
    }

    protected virtual void Move(float step)
    {
        foreach (Transform t in activeElements.ToArray())
        {
            t.localPosition += Vector3.left * step;

            if (t.localPosition.x < exitX)
            {
                Remove(t);
            }
        }
    }

    protected virtual void Remove(Transform t)
    {
        t.gameObject.SetActive(false);
        activeElements.Remove(t);
        inactive.Add(t);
    }
}
