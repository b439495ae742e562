/*
 * Component whose Start and Update methods are both empty.
 */
using UnityEngine;

public class HingeMineReset : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
