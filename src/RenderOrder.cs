/*
 * Sets this object's renderer sorting order from renderOrder on Start, including in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RenderOrder : MonoBehaviour {
	public int renderOrder = 0;

	void Start ()
	{
		this.GetComponent<Renderer>().sortingOrder = this.renderOrder;
	}
}
