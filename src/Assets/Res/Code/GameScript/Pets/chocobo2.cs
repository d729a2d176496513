/*
 * Adventure bird that adds a 5-second energy skill. Using the skill applies a speed-up effect and
 * asks the owner to enable pet attack for SkillTime. EnablePetAttack turns the attack trigger and
 * the skill visual on for that long. Any Player or AI touching the trigger is stunned for 1.5 s
 * with zero attack values, and a hit effect is cloned. SkillTime and HitHero are virtual so higher
 * tiers can change the duration and the damage.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// 冒险鸡
/// </summary>
public class Bird2 : Bird1
{
    public GameObject m_hitEffect;

    public BoxCollider2D m_AttackTrig;

    float skillCoolDownTime = 5;
	
	/// <summary>
	/// Length in seconds of both the speed effect and the attack window.
	/// </summary>
	protected virtual float SkillTime
	{
		get { return 1.5f; }
	}

    public override void init(Hero owner,float speedRatio)
    {
    	base.init(owner,speedRatio);
        owner.PetEnergy = 100;
        InvokeRepeating("AddPetSkillEnergy", 0, 0.1f);
    }


    void AddPetSkillEnergy()
    {
        float maxEngergy = 100;
        // Adds 100 * 0.1 / 5 = 2 energy per 0.1 s tick, so the bar is full in about 5 s.
        float cur = maxEngergy * 0.1f / skillCoolDownTime;
        owner.PetEnergy += cur;
    }

    public override void UsePetSkill()
    {
        owner.setPropEffect("SpeedUpCommEffect", SkillTime, 0.75f);
        owner.EnablePetAttack(SkillTime);
        owner.PetEnergy = 0;
    }

    public override void EnablePetAttack()
    {
        StartCoroutine(EnableAttcakTrig(SkillTime));
    }

    IEnumerator EnableAttcakTrig(float time)
    {
        m_AttackTrig.enabled = true;
        SkillHolder.gameObject.SetActive(true);
        yield return new WaitForSeconds(time);
        m_AttackTrig.enabled = false;
        SkillHolder.gameObject.SetActive(false);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero h = other.GetComponent<Hero>();

        if (h == null)
            return;

        // Only players and AI are stunned; other Hero types pass through.
        if (h is Player || h is AI)
        {
            HitHero(h);
        }
    }
	
	public virtual void HitHero(Hero hero)
	{
		AttackSt atk = new AttackSt();
		atk.attackRation = 0;
		atk.attackValue = 0;
		atk.owner = owner;
		
		hero.setPropEffect("StunEffect", atk, 1.5f);
		PlayHitEffect();
	}
	
    protected void PlayHitEffect()
    {
        // Clones the template at its current position, so the template stays in place to be cloned
        // again.
        GameObject go = m_hitEffect.Clone();
        go.SetActive(true);
        go.transform.position = m_hitEffect.transform.position;
    }
}
