/*
 * Shows a popup listing reward items from the static allItem list, which must be set before the
 * menu starts. On start it clears the grid, clones the template once per item, fills each copy
 * with its id and quantity, then has the grid lay them out. Pressing the confirm button clears the
 * list and closes the menu.
 */
using System;
using System.Collections.Generic;
using URProtoData;
using RalbeTia.Models;
using UnityEngine;
public class SignAwardMenu : MenuBase, IWaitEvent
{
	public static List<BagItem> allItem;
	public GameObject itemGo;
	public UIGrid itemGrid;
	private bool isFinish;
	public SignAwardMenu()
	{
	}
	public override void onStart()
	{
		this.InitlItem();
	}
	public override void OnClick(GameObject btn)
	{
		if (!base.OnClickEnable)
		{
			return;
		}
		base.OnClick(btn);
		string name = btn.name;
		if (name != null && name == "btnSure")
		{
			SignAwardMenu.allItem = null;
			this.unpopMe();
		}
	}
	private void InitlItem()
	{
		this.RemoveAllChild();
		// A null allItem makes this loop throw, while an empty list just leaves the grid empty.
		for (int i = 0; i < SignAwardMenu.allItem.Count; i++)
		{
			GameObject gameObject = this.itemGo.Clone();
			gameObject.SetActive(true);
			gameObject.setParent(this.itemGrid.transform, 1f);
			gameObject.GetComponent<UIShowSignAwardGet>().ShowItem(SignAwardMenu.allItem[i].id, SignAwardMenu.allItem[i].quantity);
		}
		this.itemGrid.repositionNow = true;
	}
	private void RemoveAllChild()
	{
		List<Transform> childList = this.itemGrid.GetChildList();
		for (int i = 0; i < childList.Count; i++)
		{
			UnityEngine.Object.Destroy(childList[i].gameObject);
		}
	}
	private void GuideFinish()
	{
		this.isFinish = true;
	}
	/// <summary>
	/// Returns true only after GuideFinish has run; the event argument is not read.
	/// </summary>
	public bool IsEventFinished(object evt)
	{
		return this.isFinish;
	}
}
