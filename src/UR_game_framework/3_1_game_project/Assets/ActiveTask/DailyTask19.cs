/*
 * Registers by the name "onPlayerInitBuffs" and adds the length of the player's initial buff list
 * to progress.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyTask19 : DailyTaskBase
{

	// Use this for initialization
	void Start () 
	{ 
		SparkNotification.Instance.AddListener(this, "onPlayerInitBuffs");
	}

	public void onPlayerInitBuffs(SparkEvent e) 
	{
		if(e.sender is Player)
		{
			List<int> list = (List<int>)e.arg;
			// An empty list adds 0 but still marks the value as changed.
			status.val += list.Count;
			isValueChanged = true;
		}
	}
}
