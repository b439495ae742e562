/*
 * A component holding a single integer type value set in the inspector.
 */
using UnityEngine;

public class PlayerStatType : MonoBehaviour 
{
	public int type;
}
