/*
 * Shows the player's owned heroes and pets as pages of ten fragment counts, and lets the player
 * spend the selected one's fragments on a box. InitCfgIDS builds the id-to-count map from config
 * data and the player's inventory, sorted by count descending. InitAll lays the current page onto
 * the slots, and both the paging clicks and a successful purchase re-run it. The selection comes
 * from the active toggle of NGUI group 6. SoulBuy asks the server for the box, applies the result,
 * then closes the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.u8.sdk;
using RalbeTia;
using RalbeTia.Models;
using RalbeTia.ServiceRequest.Response;
using RalbeTia.ServiceRequest.Request;
using RalbeTia.GameConfig;

public class SelectStoneMenuLogic : MenuBase,IWaitEvent
{
	/// <summary>
	/// Exactly ten slot transforms are required; with any other count InitAll returns without doing
	/// anything.
	/// </summary>
	public List<Transform> StoneSouls;
	public Transform RightArrow;
	public Transform LeftArrow;
	public UILabel tips;
	int page = 0;
	/// <summary>
	/// Maps a config id (as a string) to its fragment count. It is rebuilt on every InitAll and
	/// re-filled in descending count order, which is the order the pages walk through.
	/// </summary>
	Dictionary<string, int> Cfg2SoulCount = new Dictionary<string, int>();
	/// <summary>
	/// Maps each filled slot's toggle on the current page to its config id, for OnToggled to look
	/// up.
	/// </summary>
	Dictionary<UIToggle, int> Toggle2Cfg = new Dictionary<UIToggle, int>();
	int CurCfgID=0;

	bool isFinish = false;

	public override void onStart()
	{
		base.onStart();
		InitAll();
	}

	public override void OnClick(GameObject btn)
	{
		base.OnClick(btn);
		switch (btn.name) {
		case "RightArrow":
				// Advances only when an entry exists beyond this page; with 21 entries on page 1,
				// 21 <= 21, so page 2 shows the single entry at index 20.
				if((page * 10 + 11) <= Cfg2SoulCount.Keys.Count)
				{
					page ++;
					CurCfgID=0;
					InitAll();
				}
				break;
				
			case "LeftArrow":
					if(page > 0)
					{
						page --;
						CurCfgID=0;
						InitAll();
					}
					break;
					case "btnCancel":
						this.unpopMe();
						break;
					case "btnBuy":
								SelectStoneItem item = GetSlcItem();
								if(item != null)StartCoroutine(SoulBuy(item.mItemID));
								break;
		default:
			break;
		
		}
	}
	public void InitCfgIDS()
	{
		Cfg2SoulCount = new Dictionary<string, int>();

		List<string> keypets = PetConfigData.Instance.Keys.ToList();
		List<string> keyheroes = HeroConfigData.Instance.Keys.ToList();


		foreach (var petcfgid in keypets)
		{
			int cfgid = int.Parse(petcfgid);
			// An owned pet counts only if a view exists for it; SingleOrDefault throws if the
			// player holds more than one pet with the same config id.
			if(IsPetExist(cfgid) && UserData.Instance.Pets.SingleOrDefault(p => p.configId == cfgid) !=null)
			{
				Cfg2SoulCount.Add (cfgid.ToString(), GetSoulCount(cfgid));
			}
		}
		foreach (var petcfgid in keyheroes)
		{
			int cfgid = int.Parse(petcfgid);
			
			if(UserData.Instance.Heroes.SingleOrDefault(p => p.configID == cfgid) !=null)
			{
				// Pet and hero ids share one map, so an id present in both configs makes Add throw
				// on the duplicate key.
				Cfg2SoulCount.Add (cfgid.ToString(), GetSoulCount(cfgid));
			}
		}

		Cfg2SoulCount = DictonarySort (Cfg2SoulCount);
	}

	public void InitAll()
	{
		if(StoneSouls.Count != 10)
			return ;
		int unOpenNum = 0;

		InitCfgIDS();
		Toggle2Cfg = new Dictionary<UIToggle, int>();
		List<string> keys = Cfg2SoulCount.Keys.ToList();
		int j = 0;
		// Runs from page*10 up to the smaller of page*10+10 and the key count; with 23 keys on
		// page 2, i covers 20 to 22 and slots 3 to 9 are hidden by the loop below.
		for (int i = page * 10; i < ((page * 10 + 10) <= keys.Count ? (page * 10 + 10) : keys.Count); i++) {
			StoneSouls[j].GetComponent <SelectStoneItem>().InitItem(int.Parse(keys[i]), Cfg2SoulCount[keys[i]]);
			Toggle2Cfg.Add (StoneSouls[j].GetComponent<UIToggle>(), int.Parse(keys[i]));
			StoneSouls[j].gameObject.SetActive(true);
			// Slots with fewer fragments than FragCost cannot be bought. A count of zero hides the
			// slot and counts it, while a positive count stays visible but grayed, with its toggle
			// picture hidden and its toggle disabled.
			if(Cfg2SoulCount[keys[i]] < LotteryBoxConfig.Instance.FragCost)
			{
				if(Cfg2SoulCount[keys[i]] <= 0)
				{
					StoneSouls[j].gameObject.SetActive(false);
					unOpenNum++;
				}
				else
				{
					StoneSouls[j].GetComponent<SelectStoneItem>().TogglePic.gameObject.SetActive(false);
					StoneSouls[j].gameObject.BeGray();
					StoneSouls[j].GetComponent<UIToggle>().enabled = false;
				}
			}
			else
			{
				StoneSouls[j].GetComponent<SelectStoneItem>().TogglePic.gameObject.SetActive(true);
				StoneSouls[j].gameObject.SetActive(true);
				StoneSouls[j].GetComponent<UIToggle>().enabled = true;
			}


			j++;
		}
		for (; j < 10; j++) {
			StoneSouls[j].gameObject.SetActive(false);
		}
		LeftArrow.gameObject.SetActive(page > 0);

		bool show = true;
		// The page count is rounded up, so 23 entries give 2 + 1 = 3 pages. The right arrow is
		// hidden on the last page or when there are fewer than ten entries.
		int pagenum = Cfg2SoulCount.Keys.Count / 10 + (Cfg2SoulCount.Keys.Count % 10 > 0 ? 1 : 0);
		if(Cfg2SoulCount.Keys.Count < 10 || page + 1 >= pagenum)
		{
			show = false;
		}
		RightArrow.gameObject.SetActive(show);

		// Compares the zero-count slots on this page with the total entry count, so the tip
		// appears when there are no entries, or when all entries fit on this page and none has
		// fragments.
		if(unOpenNum >= keys.Count)
		{
			tips.text = "尚未获得任何碎片";
		}

	}

	int GetSoulCount(int cfgid)
	{
		int itemID=0;
		// The hero config is checked before the pet config. An id found in neither leaves itemID
		// at 0, and a missing inventory item gives a count of 0.
		if (HeroConfigData.Instance.ContainsKey (cfgid.ToString ())) {
			OneHeroSpecData data = HeroConfigData.Instance.GetOneHeroSpecData (cfgid);
			itemID = data.fragment;
		} else if (PetConfigData.Instance.ContainsKey (cfgid.ToString ())) {
			OnePetSpecData data = PetConfigData.Instance.GetOnePetSpecData (cfgid);
			itemID = data.fragment;
		}
		int soulcount = 0;
		var item= RalbeTia.Models.UserData.Instance.Items.SingleOrDefault(t => t.itemId == itemID);
		soulcount = (item == null)? 0 : item.count;
		return soulcount;
	}

	bool IsPetExist(int cfgid)
	{
		
		bool isExist = true;
		
		//根据配置ID作为条件，获取宠物信息

		PetData petdata = RalbeTia.Models.UserData.Instance.GetPetDataByCfgId(cfgid);

		// Uses the player's star when the pet is unlocked, otherwise the config star; the pet
		// exists for this menu only if a view name is found for that star.
		int star = 1;
		if(petdata == null || petdata.unlocked == false)
		{
			OnePetSpecData specdata = PetConfigData.Instance.GetOnePetSpecData( cfgid);
			star = specdata.star;
		}
		else
		{
			star = petdata.star;
		}
		
		string viewname = PetConfigData.Instance.GetPetViewName(cfgid, star);
		
		if (viewname == null){
			isExist = false;
		}
		return isExist;
	}

	IEnumerator SoulBuy(int itemId)
	{
		// Nothing happens here on a failed server result. On success the upper-bar currencies and
		// the local cost are applied, the rewards are shown, and the menu is closed before the
		// buy-box event is posted.
		if(LotteryBoxConfig.Instance.CanGetBox (LotteryBOX.MYSTERYBOX, false, itemId))
		{
			yield return StartCoroutine (URRestClient.Instance.GetFragBox(itemId, (checkResult) =>
			                                                               {
				if (checkResult.Success)
				{
					RalbeTia.Models.UserData.Instance.processUpperbarItems(checkResult.Gold, checkResult.Diamond, checkResult.Energy, checkResult.Stamia);
					LotteryBoxConfig.Instance.ApplyCost(LotteryBOX.MYSTERYBOX, false, itemId);

					ShowAndApply(checkResult);
					unpopMe();
					
					
					this.PostEvent(LotteryBoxLogic.EVENT_BUY_BOX, LotteryBoxLogic.EVENT_BUY_BOX, false);
				}
			}));
		}
		else
		{
			SparkSingleton<UIManager>.Instance.PopCommonMenu("斗魂不足", null);
		}
	}

	void ShowAndApply(RewardResult checkResult)
	{
		// Returns with nothing applied when both lists are null. When only equips are present, an
		// extra notice pops first, and InitAll refreshes the counts after the trophies menu opens.
		if (checkResult.Rewards == null && checkResult.Equips == null) 
		{
			return;
		}
		
		if (checkResult.Rewards == null && checkResult.Equips != null)
		{
			SparkSingleton<UIManager>.Instance.PopCommonMenu("获得装备加成", null);
		}
		
		RalbeTia.Models.UserData.Instance.processSpecialItems(checkResult.Rewards, checkResult.Equips);
		
		var trophies = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu");
		trophies.toSelectLevel = false;
		trophies.setTrophies(checkResult.Rewards, checkResult.Equips, 0);



		InitAll();
	}

	SelectStoneItem GetSlcItem()
	{
		// Reads the active toggle in group 6; null means nothing is selected, so btnBuy starts no
		// purchase.
		UIToggle trueUIToggle = UIToggle.GetActiveToggle(6);
		if(trueUIToggle != null)return trueUIToggle.transform.GetComponent<SelectStoneItem>();
		return null;
	}

	Dictionary<string, int> DictonarySort(Dictionary<string, int> dic)
	{
		Dictionary<string, int> newDic = new Dictionary<string, int>();
		
		var dicSort = from objDic in dic orderby objDic.Value descending select objDic;
		foreach (KeyValuePair<string, int> kvp in dicSort)
		{
			newDic.Add(kvp.Key, kvp.Value);
		}
		return newDic;
	}

	public void OnToggled()
	{
		UIToggle trueUIToggle = UIToggle.GetActiveToggle(6);
		if(trueUIToggle == null)return ;
		// Throws if the active group-6 toggle is not one of the slots registered by the last
		// InitAll.
		int CfgId = Toggle2Cfg [trueUIToggle];
		if(CurCfgID == CfgId)return ;
		CurCfgID = CfgId;
	}

	void GuideFinish()
	{
		// This is the only place isFinish becomes true, which IsEventFinished then reports.
		isFinish = true;
	}

	public bool IsEventFinished (object evt)
	{
		return isFinish;
	}

	
}
