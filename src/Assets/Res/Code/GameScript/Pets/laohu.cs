/*
 * Base lion mount that tracks heroes touching its trigger. When the first hero enters, it shows
 * the surprise object for 3 s on clients and tries a speed burst. While anyone stays inside, the
 * burst repeats each time its 3-second cooldown ends. When the last tracked hero leaves, the speed
 * animation stops and the owner's max speed is restored by ration; PetDestroy restores it as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

/// <summary>
/// 狮子坐骑
/// </summary>
public class Lion1 : Mount
{
    /// <summary>
    /// Heroes currently inside the trigger. The list is null until init runs, so trigger events
    /// before that are ignored.
    /// </summary>
    List<Hero> trigHeros;
    public Transform surprise;
    
    float addBeforeSpeed;
	
	public float ration = 1.3f;
	
    bool enableSkill = true;

    public override void init(Hero owner,float speedRatio)
    {
    	base.init(owner, speedRatio);
        trigHeros = new List<Hero>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero h = other.GetComponent<Hero>();

        if (h == null)
            return;
		
        ActiveSpeed(h);
        
    }

    public void ActiveSpeed(Hero hero)
    {
        if (trigHeros == null)
        {
            return;
        }

        // Checked before the add, so the count is 0 only for the first hero of a new group.
        if (trigHeros.Count == 0)
        {
            // Stopping and restarting by name resets the 3-second display timer.
            StopCoroutine("AppearSurprise");
            StartCoroutine("AppearSurprise");
            AddSpeed();
        }
        if (!trigHeros.Contains(hero))
        {
            trigHeros.Add(hero);
        }
    }

    public virtual void AddSpeed()
    {
        if (!enableSkill)
        {
            return;
        }

        if (anim != null)
        {
            anim.SetBool("speedUp", true);
        }

        // Adds 5 units/s of rightward velocity once per burst.
        owner.cachedRigidBody2D.velocity += Vector2.right * 5;

        // EnableSkill runs after 3 s and fires another burst if anyone is still inside, so a hero
        // standing in the trigger gets a burst every 3 s.
        Invoke("EnableSkill", 3);

        enableSkill = false;
    }

    void EnableSkill()
    {
        enableSkill = true;
        if (trigHeros.Count > 0)
        {
            AddSpeed();
        }
    }

    public IEnumerator AppearSurprise()
    {
        if (SparkNetwork.isServer)
        {
            yield break;
        }
        surprise.gameObject.SetActive(true);
        yield return new WaitForSeconds(3);
        surprise.gameObject.SetActive(false);
    }

    /// <summary>
    /// Also routes through ActiveSpeed so a hero missed on enter is still tracked; the Contains
    /// check keeps the list free of duplicates.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        Hero h = other.GetComponent<Hero>();

        if (h == null)
            return;

        ActiveSpeed(h);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        Hero h = other.GetComponent<Hero>();

        if (h == null)
            return;

        if (trigHeros == null)
            return;

        if (trigHeros.Contains(h))
        {
            trigHeros.Remove(h);
            if (trigHeros.Count == 0)
            {
                if (anim != null)
                {
                    anim.SetBool("speedUp", false);
                }
                owner.restoreMaxSpeed(ration);
            }
        }
    }

    protected override void PetDestroy()
    {
        base.PetDestroy();
        owner.restoreMaxSpeed(ration);
    }
}
