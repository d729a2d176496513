/*
 * Dash variant with a 0.5 speed ratio and the dash3 client prefab.
 */
using UnityEngine;

// 飞镖3
public class SpeedUpEffect3: SpeedUpEffect1{
	private Hero hero;
	
	public override void init (params object[] ps)
	{
		hero=GetComponent<Hero>();
		
		addSpeedRatio=0.5f;
		clientPrefab="Client/Props/dash3";
		base.init (ps);
	}
}
