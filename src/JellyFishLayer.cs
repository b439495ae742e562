/*
 * A MovingLayer that, on each spawn call, takes one jellyfish from a pool made of its container's
 * children, places it at a random height and starts its swim by message. EnableSpawning switches
 * spawning on or off, and pausing the layer stops or restarts the swim tweens of each active
 * jellyfish.
 */
using System.Collections.Generic;
using UnityEngine;


public class JellyFishLayer : MovingLayer
{
    public float minPosY, maxPosY;
    protected bool canSpawn;
    
    // Use this for initialization
    public override void Start ()
    {
        canSpawn = true;
        speedMultiplier = 1f;
        paused = true;
        activeElements = new List<Transform>();
        inactive = new List<Transform>();
        foreach (Transform t in container)
        {
            t.gameObject.SetActive(false);
            inactive.Add(t);
        }

        if(generateInMiddle)
        {
            SpawnElement(true);
        }

        base.Start();
    }

    public void EnableSpawning(bool newState)
    {
        canSpawn = newState;
    }

    public override void SpawnElement(bool inMiddle)
    {
        if(!canSpawn)
        {
            return;
        }
        SpawnJellyFish();
    }

    void SpawnJellyFish()
    {
        // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
        // Count-1.
        Transform t = inactive[Random.Range(0, inactive.Count)];
        t.transform.localPosition = new Vector2(0f, Random.Range(minPosY, maxPosY));
        Debug.Log("JellyFish position: " + t.transform.localPosition);
        t.gameObject.SetActive(true);
        inactive.Remove(t);
        activeElements.Add(t);
        t.SendMessage("StartSwim");
    }

    public override void SetPauseState(bool newState)
    {
        base.SetPauseState(newState);

        if(activeElements.Count == 0)
        {
            return;
        }

        foreach (Transform t in activeElements)
        {
            t.gameObject.SendMessage(newState ? "StopTweens" : "StartSwim");
        }
    }
}
