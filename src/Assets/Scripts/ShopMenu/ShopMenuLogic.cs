using System;
using System.Collections;
using UnityEngine;
using RalbeTia.Models;

// The diamond shop (menu "ShopMenu"): one page at a time of UIShowCostItem rows, chosen by its tab button.
// "btnAddDiamond": the diamonds sold for money through the SDK, the goods "Diamond<count>" of ShopConfig with their
// price in yuan; "Hero": the tail of the hero heroCfgId, the good "Dress<heroId>" bought with diamonds.
// ShopConfig is what api/ShopQuery (shopType 1) answers, goods to price; SparkSDKManager prices its charges from it.
public class ShopMenuLogic : URMenuBase {
	public static RestSharp.JsonObject ShopConfig = new RestSharp.JsonObject();

	private const string DIAMOND_GOODS = "Diamond";
	private const string DRESS_GOODS = "Dress";

	public UIGrid ItemGrid;
	public UIShowCostItem ItemPref;

	[HideInInspector] public int heroCfgId;

	private string _tab = "btnAddDiamond";
	private bool _configLoaded = false;

	public override void onStart()
	{
		base.onStart();
		ItemPref.gameObject.SetActive(false);
		StartCoroutine(SparkSingleton<URRestClient>.Instance.getItemCost(1, (result) =>
		{
			ShopConfig = RestSharp.SimpleJson.DeserializeObject<RestSharp.JsonObject>(result);
			_configLoaded = true;
			ShowTab();
		}));
	}

	public void switchTo(string tab)
	{
		_tab = tab;
		if (_configLoaded)
		{
			ShowTab();
		}
	}

	public override void OnClick(GameObject btn)
	{
		if (!OnClickEnable) return;
		base.OnClick(btn);
		switch (btn.name)
		{
		case "btnClose":
			unpopMe();
			break;
		case "btnAddDiamond":
		case "Hero":
			switchTo(btn.name);
			break;
		}
	}

	void ShowTab()
	{
		ItemGrid.transform.DestroyAllChildren();
		if (_tab == "Hero")
		{
			string key = DRESS_GOODS + heroCfgId;
			if (ShopConfig.ContainsKey(key))
			{
				AddItem(key, UIShowCostItem.CostType.diamond, Convert.ToInt32(ShopConfig[key]), UIShowCostItem.GetItemType.decorate, 1, 0);
			}
		}
		else
		{
			int index = 0;
			foreach (var good in ShopConfig)
			{
				int count;
				if (good.Key.StartsWith(DIAMOND_GOODS) && int.TryParse(good.Key.Substring(DIAMOND_GOODS.Length), out count))
				{
					AddItem(good.Key, UIShowCostItem.CostType.money, Convert.ToInt32(good.Value), UIShowCostItem.GetItemType.diamond, count, index++);
				}
			}
		}
		ItemGrid.repositionNow = true;
	}

	void AddItem(string key, UIShowCostItem.CostType costType, int cost, UIShowCostItem.GetItemType itemType, int count, int iconIndex)
	{
		GameObject go = ItemPref.gameObject.Clone();
		go.name = key;
		go.setParent(ItemGrid.transform);
		go.SetActive(true);
		UIShowCostItem item = go.GetComponent<UIShowCostItem>();
		item.costType = costType;
		item.costNum = cost;
		item.getItemType = itemType;
		item.getItemNumKey = key;
		item.getItemNum = count;
		item.iconIndex = iconIndex;
		item.ShowCostItem();
		UIEventListener.Get(go).onClick = (btn) => item.PayBtnClick();
	}
}
