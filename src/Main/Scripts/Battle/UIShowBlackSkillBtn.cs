/*
 * Drives a skill button's mask and energy fill amounts and two effect objects whose particle
 * systems are advanced by hand. OnEnable gathers the particle systems of both effects. Update
 * simulates each of them to the real time elapsed since the last trigger, so they play on unscaled
 * time. ShowEffectActive and ShowSkillChange restart their effect object and reset that shared
 * start time.
 */
using UnityEngine;
using System.Linq;

public class UIShowBlackSkillBtn : SparkBehaviour
{
    public UI2DSprite m_mask;
    public UI2DSprite m_EnergyFill;
    public GameObject m_skillActEffect;
    public GameObject m_skillChangeEffect;

    float paticleStartTime;
    float paticleDeltaTime;
    System.Collections.Generic.List<ParticleSystem> particleSystem = new System.Collections.Generic.List<ParticleSystem>();
    void Start()
    {
        Mask = 0f;
        Energy = 0f;
    }

    void OnEnable()
    {
        particleSystem.Clear();
        paticleStartTime = Time.realtimeSinceStartup;
        particleSystem.AddRange(m_skillActEffect.GetComponentsInChildren<ParticleSystem>());
        particleSystem.AddRange(m_skillChangeEffect.GetComponentsInChildren<ParticleSystem>());
    }

    // Update is called once per frame
    void Update()
    {
        paticleDeltaTime = Time.realtimeSinceStartup - paticleStartTime;
        for (int i = 0; i < particleSystem.Count(); ++i)
        {
            // Simulate gets the full elapsed time each frame and restarts from zero by default, so
            // playback follows the stored start time.
            particleSystem[i].Simulate(paticleDeltaTime, true);
        }
    }

    public float Mask
    {
        set
        {
            // NGUI sprite fillAmount is expected between 0 and 1.
            m_mask.fillAmount = value;
        }
    }

    public float Energy
    {
        set
        {
            m_EnergyFill.fillAmount = value;
        }
    }

    public void ShowEffectActive()
    {
        m_skillActEffect.SetActive(false);
        m_skillActEffect.SetActive(true);
        // The start time is shared, so triggering one effect also restarts the simulation of the
        // other.
        paticleStartTime = Time.realtimeSinceStartup;
    }

    public void ShowSkillChange()
    {
        m_skillChangeEffect.SetActive(false);
        m_skillChangeEffect.SetActive(true);
        paticleStartTime = Time.realtimeSinceStartup;
    }
}
