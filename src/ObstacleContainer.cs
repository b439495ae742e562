/*
 * Holds two integer indices and a list of prefab transforms.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleContainer : MonoBehaviour 
{
    public int BenchmarkIndex;
    public int Groupindex;
    public List<Transform> Prefabs; 
}
