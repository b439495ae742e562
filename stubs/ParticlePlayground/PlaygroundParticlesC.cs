// Stand-in for the Particle Playground plug-in's particle system: it keeps the particles' lifetime.
using UnityEngine;

namespace ParticlePlayground
{
    public class PlaygroundParticlesC : MonoBehaviour
    {
        public float lifetime;
    }
}
