using UnityEngine;

// Scales the particle effects of a view shown in the UI (scale = the view's lossy scale). Particles are state only
// here (nothing is drawn), so only the scale is kept.
public class ParticleScalerRunTime : MonoBehaviour
{
    public float scale = 1f;
}
