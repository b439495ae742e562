/*
 * A MonoBehaviour whose Start and Update bodies are both empty.
 */
using UnityEngine;

public class RecordingScript : MonoBehaviour 
{
	void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}


}
