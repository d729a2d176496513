/*
 * After the player trigger starts, grants the owner energy every half second. On non-server
 * instances it also attaches an effect object to the owner at attachment.
 */
using UnityEngine;
using System.Collections;

public class Buff70 : BattleBuffBase {

	private Hero owner;
	private float addPer;
	
	public override void addToHero(Hero hero)
	{
		owner = hero;
		SparkNotification.Instance.AddListener(this,"onPlayerTriggerStart");
		if(!SparkNetwork.isServer)
		{
			GameObject effect=(SparkExtensions.Clone(Resources.Load<GameObject>("Client/Character/Effect/addEnergyContiue")));
			effect.setParent(hero.cachedTransform, 1f);
		}
	}

	public void onPlayerTriggerStart()
	{
		StartCoroutine(AddEnergy());
	}
	
	public override void initValues(float val){
		// Summed as a fraction. For example, val 10 gives 0.1, so 0.05 is passed to addEnergy
		// every 0.5 s.
		addPer += val*0.01f;
	}

	private IEnumerator AddEnergy()
	{
		while(true){
			yield return new WaitForSeconds(0.5f);
			owner.addEnergy(addPer*0.5f,0);
		}
	}
}
