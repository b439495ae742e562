/*
 * Shortens both particle systems' lifetimes in steps. StartUpdate must be called to run the
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using ParticlePlayground;

public class TorpedoIndicatorParticleScript : MonoBehaviour {


	public PlaygroundParticlesC childParticle;
	public PlaygroundParticlesC thisParticle;

	public void StartUpdate() {
		StartCoroutine (UpdateLifetime());
	}

	public IEnumerator UpdateLifetime() {

		thisParticle.lifetime = 1.0f;
		childParticle.lifetime = 1.0f;
		// Lifetimes stay at 1.0 for two seconds, then 0.5 for one second, and end at 0.25.
		yield return new WaitForSeconds (2.0f);
		thisParticle.lifetime = 0.5f;
		childParticle.lifetime = 0.5f;
		yield return new WaitForSeconds (1.0f);
		thisParticle.lifetime = 0.25f;
		childParticle.lifetime = 0.25f;
		yield return null;
	}
}
