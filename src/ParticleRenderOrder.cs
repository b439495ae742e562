/*
 * Copies renderOrder into the particle renderer's sorting order on Start, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleRenderOrder : MonoBehaviour {
	public int renderOrder = 0;

	void Start ()
	{
		this.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = this.renderOrder;
	}
}
