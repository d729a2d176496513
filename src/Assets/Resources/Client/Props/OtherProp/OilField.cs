/*
 * Slows heroes while they touch an oil patch built from several OilDrop triggers. heroCount holds
 * how many drops each hero currently touches, so the slowdown is applied on the first entry and
 * undone only when the count falls back to zero; heroes still counted at destruction get their
 * speed restored. The field removes itself after 20 seconds, and emittedHero, cleared every 0.2
 * seconds, limits particle bursts to one per hero per interval.
 */
using UnityEngine;
using System.Collections.Generic;

public class OilField : SparkBehaviour {
	
	private ParticleSystem[] emitters;
	
	public Transform particleSystemTrans;
	
	private Dictionary<Hero,int> heroCount = new Dictionary<Hero, int>();
	
	private HashSet<Hero> emittedHero = new HashSet<Hero>();
	
	[HideInInspector]
	public float speedRatio = 0.5f;
	
	internal Hero owner;

	private List<Hero> hitHeros = new List<Hero>(); 

	// Use this for initialization
	void Start () 
	{
		emitters = GetComponentsInChildren<ParticleSystem>();

		InvokeRepeating("enableEmitter", 0, 0.2f);
		
        Invoke("DestroyObject", 20);
		
		Mathf.Clamp(speedRatio,0,1f);
	}

    void OnDestroy()
    {
        foreach (var hero in heroCount.Keys)
        {
            hero.restoreMaxSpeed(1 - speedRatio);
        }
    }

	void enableEmitter()
	{		
		emittedHero.Clear();
		
	}
	
	public void onHeroEnter(Vector3 pos, Hero hero)
	{
		if(heroCount.ContainsKey(hero))
		{
			heroCount[hero] ++;
		} else {
			heroCount.Add(hero,1);

		    HitByField(hero);

			// With speedRatio 0.5, the current velocity is halved and the max speed is scaled by
			// 0.5. onHeroExit and OnDestroy pass the same factor back to restoreMaxSpeed.
			hero.cachedRigidBody2D.velocity *= (1 - speedRatio);
            hero.changeMaxSpeed(1 - speedRatio);
			
		    if((object)owner is Player)
		    {
		        SparkSingleton<MiniCameraManager>.Instance.request(hero, MiniCameraBroadRequest.OIL_FIELD_CAMERAS);
		    }
		}
		
		if(!emittedHero.Contains(hero))
		{
			particleSystemTrans.position = pos;
       		
        	foreach(var emitter in emitters)
        	{
        		emitter.Emit(1);
        	}
        	
        	emittedHero.Add(hero);
		}
	}
	
	
	void HitByField(Hero hero)
	{
	    if (!hitHeros.Contains(hero))
	    {
	        hitHeros.Add(hero);
	    }
	}
	
	
	public void onHeroExit(Hero hero)
	{
		heroCount[hero] --;
		
		if(heroCount[hero]==0)
		{
			heroCount.Remove(hero);
            hero.restoreMaxSpeed(1 - speedRatio);
		}
	}
	
}
