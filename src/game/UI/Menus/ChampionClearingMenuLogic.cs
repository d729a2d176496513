/*
 * Results screen for a champion stage. setValue fills the three task rows and the reward box
 * sprites from MistInfo tasks and the MistReward. onStart then runs showCo, which reveals the
 * ticks, the rank and the reward boxes in half-second steps before enabling OK. Confirming pops
 * the trophies menu, waits on it, rebuilds the upper bar back log and reopens the task menu
 * through ChampionTaskMenuLogic.Popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia;
using RalbeTia.Models;
using RalbeTia.GameConfig;

public class ChampionClearingMenuLogic : MenuBase
{
	public GameObject[] ranks;
	
	public GameObject[] taskTicks;
	public GameObject[] taskOKs;
	public GameObject[] taskFails;
	public GameObject[] taskGreens;
	public GameObject[] taskReds;
	
	public UILabel orderLabel;
	public UILabel[] taskTitles, taskDescs;
	
	public GameObject taskHolder;
	
	public GameObject[] boxHolders;
	
	public GameObject[] box1Sprites;
	public GameObject[] box2Sprites;
	
	/// <summary>
	/// Target value for each task, appended once per task pair in setValue.
	/// </summary>
	private List<int> values = new List<int>();
	
	public GameObject OKButton;
	public GameObject mask;
	
	private MistReward reward;
	private int level;
	private int boxType;
	
	OneStageConfig osc;
	
	public UIGrid boxGrid;
	
	private bool haveEquip;
	
	/// <summary>
	/// tasks holds pairs; both entries go to GetTaskValue, and the odd entry is also the quest id.
	/// For tasks [a,101,b,102,c,103] the quests looked up are "101", "102" and "103", so at least
	/// six entries are needed.
	/// </summary>
	public void setValue(int order, int level, MistReward reward)
	{
		var tasks = UserData.Instance.MistInfo.tasks;
		
		List<int> data = new List<int>(); 
		
		this.level = level;
		for( int i = 0; i < tasks.Count; i+=2)
		{
			data = ChampStage.Instance.GetTaskValue(SparkSingleton<ClientBattleManager>.Instance.MistStage, tasks[i],tasks[i+1]);
			values.Add(data[1]);
		}
		orderLabel.text = (order+1).ToString();
		
		this.reward = reward;
		
		var results = reward.tasks;
		
		OneQuest quest = Quest4stage.Instance[tasks[1].ToString()];		// 任务1
		setTaskValues(0,quest.display, quest.description, values[0], results[0]);
		quest = Quest4stage.Instance[tasks[3].ToString()];				// 任务2
		setTaskValues(1,quest.display, quest.description, values[1], results[1]);
		quest = Quest4stage.Instance[tasks[5].ToString()];				// 任务3
		setTaskValues(2,quest.display, quest.description, values[2], results[2]);
		
		// reward.rank indexes these box arrays and, in showCo, the ranks array.
		box1Sprites[reward.rank].SetActive(true);
		box2Sprites[reward.rank].SetActive(true);
	}
	
	/// <summary>
	/// Marks are only activated here; neither branch hides the other set.
	/// </summary>
	private void setTaskValues(int index, string title, string desc, int replace, bool complete)
	{
		taskTitles[index].text = title+":";
		// desc is a format string whose {0} receives the task's target value.
		taskDescs[index].text = string.Format(desc, replace.ToString());
		if(complete)
		{
			taskOKs[index].SetActive(true);
			taskGreens[index].SetActive(true);
		}
		else
		{
			taskFails[index].SetActive(true);
			taskReds[index].SetActive(true);
		}			
	}	
	
	public override void onStart()
	{
		base.onStart ();
		StartCoroutine(showCo());
	}
	
	IEnumerator showCo()
	{
		yield return new WaitForSeconds(0.5f);

		taskHolder.SetActive(true);
		for(int i = 0; i < 3; i++)
		{
			yield return new WaitForSeconds(0.5f);
			taskTicks[i].SetActive(true);
			
		}
		
		yield return new WaitForSeconds(0.5f);
		
		ranks[reward.rank].SetActive(true);

		// The first box is always added. The second is added only when a reward item has type 9,
		// which also sets haveEquip for the trophies menu, and the loop stops at the first such
		// item.
		yield return new WaitForSeconds(0.5f);	
		// grid layout
		boxHolders[0].SetActive(true);
		boxHolders[0].setParent(boxGrid.transform);
		for(int i = 0; i < reward.Rewards.Count; i++)
		{
			var RewardTye = ItemConfig.Instance.GetItemType(reward.Rewards[i].id.ToString());
			if(RewardTye == 9)
			{
				yield return new WaitForSeconds(0.5f);
				boxHolders[1].SetActive(true);
				boxHolders[1].setParent(boxGrid.transform);
				boxGrid.repositionNow = true;
				haveEquip = true;
				break;
			}
		}
				
		// The third box appears only when a friend was invited and the current Unix time is past
		// that friend's last_mist.
		if( ChampionTaskMenuLogic.Friend != null)
		{
			
			var friendInfo = ChampionTaskMenuLogic.Friend.data;
			var lastTime = UserDataExt.GetFriendRelation(friendInfo.id).last_mist;
			if(ClientTime.Now.toUnixtimestamp() > lastTime)
			{
				yield return new WaitForSeconds(0.5f);
				
				boxHolders[2].SetActive(true);
				boxHolders[2].setParent(boxGrid.transform);
			}
		}
		// finish
		boxGrid.repositionNow = true;
		// show button
		OKButton.SetActive(true);
		
	}
	
	IEnumerator NextMenu()
	{
		var menu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
		
		// The trophies setup runs as its own coroutine while this one waits on EventWaiter.Wait
		// for the menu.
		StartCoroutine(menu.setTrophies(reward.Rewards,null,0, this.haveEquip,  reward.rank));
		
		yield return StartCoroutine(EventWaiter.Wait(menu));
		
		var upperbar = SparkSingleton<UIManager>.Instance.popMenu<UpperBarLogic>("UpperBar", true);
		
		upperbar.addBackLog("ReloadUIScene");
		upperbar.addBackLog("LevelSelectMenu");
		
		// With an empty prefab name, Open adds no extra back log entry.
		ChampionTaskMenuLogic.Popup<ChampionClearingMenuLogic>(this,string.Empty,true);
		
		SparkSingleton<AudioManager>.Instance.PlayMusic(AudioManager.MusicType.MainUI);
	}

	
	public override void OnClick (GameObject btn)
	{
		if (!OnClickEnable) return;
		base.OnClick (btn);

		switch(btn.name)
		{
		case "btnConfirm":
			StartCoroutine(NextMenu());
			break;
		}
	}
}
