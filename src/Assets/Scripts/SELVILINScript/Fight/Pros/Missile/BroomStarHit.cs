/*
 * Broom star projectile. Its BoxCollider2D is switched on after 1 s and the object is destroyed
 * after 5 s. Each hero entering the trigger is hit at most once, and the owner never is. The
 * server handles only AI, a PVE client handles every hero, and a PVP client handles only heroes it
 * owns. The base hit destroys the projectile and applies a 2-second morph effect whose level comes
 * from the owner's battle prop level.
 */
using UnityEngine;
using System.Collections.Generic;

public class BroomStarHit : SparkBehaviour
{
	[HideInInspector]
    public Hero owner;

	List<Hero> pushedHeros = new List<Hero>();
	
	void Start()
	{
		// The collider is enabled here after 1 s.
		Invoke("enableCollider",1.0f);
		
		Invoke("DestroyGo",5.0f);
	}
	
	void enableCollider()
	{
		GetComponent<BoxCollider2D>().enabled = true;
	}
	
	void OnTriggerEnter2D(Collider2D other)
    {
        Hero a = other.GetComponent<Hero>();

        if (a == null)
            return;

        if (SparkNetwork.isServer)
        {
            if (a is AI && a != owner && !pushedHeros.Contains(a))
            	{
            		pushedHeros.Add(a);
            		HitHero(a);
            	}
        }
        else
        {
            if (ClientBattleManager.Instance.IsPVE)
            {
                if (a != owner && !pushedHeros.Contains(a))
                {
                		pushedHeros.Add(a);
                		HitHero(a);
                }
            }
            else if (a.networkView.isOwner && a != owner && !pushedHeros.Contains(a))
            {
                pushedHeros.Add(a);
                HitHero(a);
            }
        }
    }
	
	protected virtual void DestroyGo()
	{
		Destroy(this.cachedGameObject);
	}
	
	protected virtual void HitHero(Hero hero)
	{
		// Unity destroys the object at the end of the frame, so the effect below is still applied.
		Destroy(this.cachedGameObject);
		
		int morphLevel = owner.heroAttr.GetBattlePropLevel(1020);
		// Level 0 maps to MorphEffect1 and level 2 to MorphEffect3.
		string morphEffect = "MorphEffect" + (morphLevel + 1).ToString();
        
		// 坦克变形技能
		hero.setPropEffect(morphEffect, 0, 2.0f, 0.5f);
	}
}
