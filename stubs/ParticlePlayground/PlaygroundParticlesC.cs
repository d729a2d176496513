// Stand-in for Particle Playground's particle system component (ParticlePlayground.PlaygroundParticlesC).
// The scripts only find it in hero and pet views and switch it off; its state is the Behaviour's enabled flag.
using UnityEngine;

namespace ParticlePlayground
{
    public class PlaygroundParticlesC : MonoBehaviour { }
}
