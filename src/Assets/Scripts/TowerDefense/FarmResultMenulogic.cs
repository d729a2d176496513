/*
 * Lists farm results one row per addReward call. Each row shows count + 1, the summed exp and
 * gold, and icons for other items and for equipment. The finished row is then added to rewardGrid.
 * Any button click asks RMDEMO_Manager to check its pending menus, then closes this one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using RalbeTia.Models;

public class FarmResultMenulogic : URMenuBase 
{
	public GameObject rewardPrefarb;
	public GameObject farmPrefab;
	public UIGrid rewardGrid;

	public override void OnClick(GameObject btn)
	{
		base.OnClick(btn);
		SparkSingleton<RMDEMO_Manager>.Instance.CheckPopMenu();
		unpopMe();
	}

	void buildContainer(int count,List<BagItem> rewards,List<EquipData> equips)
	{
		var go = farmPrefab.Clone();
		var cmp = go.GetComponent<FarmResultMenu_Container>();

		cmp.txtCount.text = (count+1).ToString();
		// Sums every exp or gold entry, e.g. exp entries of 50 and 30 show "80"; with no entries
		// the text is "0".
		cmp.txtExp.text = rewards.Where(i=>i.id == RalbeTia.ItemIds.ExpId).Sum(i=>i.quantity).ToString();
		cmp.txtGold.text = rewards.Where(i=>i.id == RalbeTia.ItemIds.GoldId).Sum(i=>i.quantity).ToString();
		foreach(var r in rewards)
		{
			// Exp and gold appear only as totals, not as icons.
			if(r.id == RalbeTia.ItemIds.ExpId || r.id == RalbeTia.ItemIds.GoldId)
				continue;

			GameObject rrr = rewardPrefarb.Clone();
			var holder = rrr.transform.GetChild(0).GetComponent<UI2DSprite>();
			// Any sprite or children the cloned template carries are cleared before the item icon
			// is attached at 0.6 scale.
			holder.sprite2D = null;
			holder.cachedTransform.DestroyAllChildren();
			var icon = RalbeTia.GameConfig.ItemConfig.Instance.GetItemIconPrefab(r.id.ToString());
			icon.setParent(holder.cachedTransform,1);
			icon.transform.localScale = new Vector3(0.6f,0.6f,0.6f);
			// A quantity of 1 or less leaves the template's label text unchanged.
			if(r.quantity > 1)
			{
				rrr.GetComponentInChildren<UILabel>().text = r.quantity.ToString();
			}
			cmp.grid.AddChild(rrr.transform);
			rrr.GetComponent<TweenScale>().PlayForward();
		}

		foreach(var e in equips)
		{
			GameObject eee = rewardPrefarb.Clone();
			var equipConfig = RalbeTia.GameConfig.EquipConfig.Instance.get(e.equip);
			var item = RalbeTia.GameConfig.ItemConfig.Instance.GetItemData(equipConfig.itemId);
			// Equipment uses a border sprite chosen by quality and an icon found through the item
			// config, with the scale tween ending at 0.8.
			eee.transform.GetComponent<UI2DSprite>().sprite2D = SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon(equipConfig.quality.ToString());
			eee.transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D = SparkSingleton<PreLoadManager>.Instance.GetEquipIcon(item.ani);
			eee.GetComponent<TweenScale>().to = new Vector3(0.8f,0.8f,0.8f);
			eee.GetComponent<TweenScale>().PlayForward();
			cmp.grid.AddChild(eee.transform);
		}

		// Repositioned and scrolled back only after all icons are added, so the row lays out
		// everything at once.
		cmp.grid.repositionNow = true;
		cmp.scroll.ResetPosition();

		rewardGrid.AddChild(cmp.transform);
		rewardGrid.repositionNow = true;
	}

	public void addReward(int count,List<BagItem> rewards,List<EquipData> equips)
	{
		buildContainer(count,rewards,equips);
	}
}
