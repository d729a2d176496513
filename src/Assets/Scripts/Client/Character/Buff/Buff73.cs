/*
 * After the player trigger starts, every addTime seconds it replaces this object's
 * propMissileSpawn component with a fresh one set to spawn one missile5.
 */
using UnityEngine;

public class Buff73 : BattleBuffBase {
	
	float addTime;

	public override void addToHero(Hero hero)
	{
		SparkNotification.Instance.AddListener(this,"onPlayerTriggerStart");
	}

	public void onPlayerTriggerStart()
	{
		// addTime comes straight from initValues, so val 8 means the first spawn comes after 8 s
		// and then one every 8 s.
		InvokeRepeating("SpawnMissile",addTime,addTime);
	}
	
	public override void initValues(float val)
	{
		addTime = val;
	}
		
	void SpawnMissile()
	{
		propMissileSpawn spawn=cachedGameObject.GetComponent<propMissileSpawn>();
		if(spawn!=null){
			spawn.DestroyMe();
		}
		spawn = cachedGameObject.AddComponent<propMissileSpawn>();
		spawn.SpawnNum = 1;
		spawn.PrefabName = "Client/Props/missile5";
		spawn.ServerPrefabName = "Server/Props/missile5";
	}
}
