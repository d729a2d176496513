/*
 * Moving spore hazard that self-destructs after autoDestroyTime seconds, starts running once it
 * touches ground, and explodes on the first hero it touches. A hero controlled on this side takes
 * a hit: a mounted hero loses 0.2 energy, and any other hero gets the spore effect. The hit event
 * is posted for mounted heroes, and for others only when the effect was applied. A trap can fling
 * the spore up and back and post a separate event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Payload posted with EVENT_SPORE_HIT_BY_TRAP.
/// </summary>
public class EventSporeHitData
{
    public Spore      spore;
    public Octopus1   trap;
}

public class Spore : SparkBehaviour
{
	public static object EVENT_SPORE_HIT_BY_TRAP = new object();
	
	public static object EVENT_HIT_BY_SPORE = new object();
	
    public Animator anim;

    /// <summary>
    /// Set at the start of Explode so later trigger contacts are ignored.
    /// </summary>
    bool isExplode = false;

    public int autoDestroyTime = 10;

    AutoRunMotor runMotor;

    public float Force = 50;
    public void Start()
    {
        Invoke("DestroyObject", autoDestroyTime);
        runMotor = GetComponent<AutoRunMotor>();
    }


    void OnTriggerEnter2D(Collider2D other)
    {
        if (isExplode)
            return;

        Hero h = other.GetComponent<Hero>();

        if (h != null)
        {
            // Any hero contact starts the explosion, even a hero this side does not control.
            StartCoroutine(Explode());
            if (CanHit(h))
            {
                if (h.mounting)
                {
                    h.reduceEnergy(0.2f);
					this.PostEvent(EVENT_HIT_BY_SPORE, "onHitBySpore", h);
                    return;
                }

                if (h.setPropEffect("SporeEffect") != null)
                {
                    this.PostEvent(EVENT_HIT_BY_SPORE, "onHitBySpore", h);
                }
                return;
            }
        }

        // Reached when the collider has no Hero or the hero could not be hit; ground contact
        // switches the motor on.
        if (other.tag == "Ground")
        {
            if (!runMotor.enabled)
                runMotor.enabled = true;
        }
    }

    bool CanHit(Hero hero)
    {
        if (SparkNetwork.isServer)
        {
            if (hero is AI)
                return true;
        }
        else
        {
            if (hero.networkView.isOwner || ClientBattleManager.Instance.IsPVE)
                return true;
        }
        return false;
    }

    public void TrigOctopus(Octopus1 trap)
    {
        runMotor.enabled = false;
        // Launches up and to the left scaled by Force: with 50 the velocity is (-43, 25), about 30
        // degrees above horizontal.
        float x = -0.86f * Force;
        float y = 0.5f * Force;
        cachedRigidBody2D.velocity = new Vector2(x, y);

        EventSporeHitData data = new EventSporeHitData
        {
            spore = this,
            trap = trap
        };
		
		this.PostEvent(EVENT_SPORE_HIT_BY_TRAP, "onHitByTrap", data);
    }
	

    IEnumerator Explode()
    {
        isExplode = true;
        runMotor.enabled = false;
        // Kinematic mode plus zero velocity hold the spore still during the 1.2 s death animation.
        cachedRigidBody2D.isKinematic = true;
        anim.Play("die");
        cachedRigidBody2D.velocity = (Vector2)Vector3.zero;
        yield return new WaitForSeconds(1.2f);
        DestroyObject();
    }

}
