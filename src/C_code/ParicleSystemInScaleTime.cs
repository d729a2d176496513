/*
 * Makes the particle systems under an object advance by a fixed step each frame through
 * ParticleSystem.Simulate, without using Time.deltaTime. On Start, the root component adds an
 * executor to the GameObject of every ParticleSystem found under it, including its own, unless one
 * is already there.
 */
using UnityEngine;
using System.Collections.Generic;
using Spark;

public class ParticleSystemInScaleTime : SparkBehaviour {

    void Start ()
    {
        List<ParticleSystem> m_ParticleSystem = new List<ParticleSystem>(this.GetComponentsInChildren<ParticleSystem>());
        for (int i = 0; i < m_ParticleSystem.Count; i++)
        {
            // The check prevents a second executor, which would advance the same system twice per
            // frame.
            if(m_ParticleSystem[i].gameObject.GetComponent<ParticleSystemInScaleTimeExecute>() == null)
            {
                m_ParticleSystem[i].gameObject.AddComponent<ParticleSystemInScaleTimeExecute>();
            }
        }
    }
}

//缩放时间执行器
public class ParticleSystemInScaleTimeExecute:MonoBehaviour{

    private ParticleSystem particleSys;

    [Range(0, 1)]
    public float simulateValue = 0.016f;//这里模拟的时间必须等于物体的真实deltaTime

	void Awake ()
    {
        this.particleSys = this.GetComponent<ParticleSystem>();
    }

    void Update()
    {
        // Advances only this system by the step without restarting it. The children flag is false
        // because each child system has its own executor.
        this.particleSys.Simulate(this.simulateValue, false, false);
    }
}
