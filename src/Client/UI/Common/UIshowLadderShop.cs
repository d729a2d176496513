/*
 * Shows one item for sale in one of three shops and runs its purchase. Each Show method reads its
 * own config, builds the icon and price, and records the shop in _isTokenItem as true, false or
 * null. A pay-button click goes to onBtnClicked, which checks the balance and opens the
 * ConversionMenu popup. The popup calls back BuyItem, which sends the matching purchase request.
 * On success ProcessReward updates UserData and shows the rewards, and then BtnConfirmClicked is
 * raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using URPlatformPublic;
using UnityEngine;
using Spark;
using URProtoData;
using URProtoDataSerializer;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class UIshowLadderShop: SparkBehaviour 
{
	public UI2DSprite itemIcon;
	public UILabel itemName;
	public GameObject txtOwned;
	public UILabel hasCount; //拥有数量
	public UILabel itemCost;
	public UI2DSprite Spark;
	public Sprite MoneyIcon;

	public GameObject payBtn;

	public GameObject[] Stars;

	public Action BtnConfirmClicked;

	private int _itemId;
	private int _quantity;
	private int _price;
	/// <summary>
	/// Chooses the path in onBtnClicked and BuyItem: true for the ladder shop, false for the bounty
	/// shop, and null for the hero store, which also relies on _rftConfigKey and
	/// _oneStoreItemConfig.
	/// </summary>
	private bool? _isTokenItem;

	private ShowItemInfoLogic _showInfoLogic;
	private int _rftConfigKey = 0;
	private RftStoreConfig.OneItemConfig _oneStoreItemConfig;

	private DiamondBuyCoinBar _conversionMenu;

	public void ShowTokenItem(int itemIndexId)
	{
		_isTokenItem = true;

		_itemId = LadderShopConfig.Instance[itemIndexId.ToString()].item;
		_quantity = LadderShopConfig.Instance[itemIndexId.ToString()].quantity;
		_price = LadderShopConfig.Instance[itemIndexId.ToString()].price;

		Spark.gameObject.SetActive(false);

		var item = ItemConfig.Instance[_itemId.ToString()];
		itemName.text = ItemConfig.Instance.SetNameColor(item.name, _itemId);
		hasCount.text = _quantity.ToString();

		// The ShowItemInfoLogic component is added only once. Later Show calls reuse it and only
		// re-initialise it with the new item.
		if (_showInfoLogic == null)
		{
			_showInfoLogic = itemIcon.gameObject.AddComponent<ShowItemInfoLogic>();
		}
		_showInfoLogic.Init(_itemId);

		// Removes any icon left by an earlier Show call, then parents the item's icon prefab under
		// itemIcon at unit scale.
		itemIcon.sprite2D = null;
		itemIcon.cachedTransform.DestroyAllChildren();
		var icon = ItemConfig.Instance.GetItemIconPrefab(_itemId.ToString());
		icon.setParent(itemIcon.cachedTransform);
		icon.transform.localScale = Vector3.one;

		itemCost.text = _price.ToString();

		UIEventListener.Get(payBtn).onClick = onBtnClicked;
		// The chained assignment also stores the currency sprite in MoneyIcon, which onBtnClicked
		// later passes to the confirmation popup.
		payBtn.transform.FindChild("txt").FindChild("icon").GetComponent<UI2DSprite>().sprite2D = MoneyIcon = PreLoadManager.Instance.GetItemIcon("PVPgold");
	}

	public void ShowBountyItem(BountyStoreConfig.OneItemConfig bountyItemConfig)
	{
		_isTokenItem = false;

		_itemId = bountyItemConfig.item;
		_quantity = bountyItemConfig.quantity;
		_price = bountyItemConfig.price;

		Spark.gameObject.SetActive(false);

		var item = ItemConfig.Instance[_itemId.ToString()];
		itemName.text = ItemConfig.Instance.SetNameColor(item.name, _itemId);
		hasCount.text = _quantity.ToString();

		if (_showInfoLogic == null)
		{
			_showInfoLogic = itemIcon.gameObject.AddComponent<ShowItemInfoLogic>();
		}
		_showInfoLogic.Init(_itemId);

		itemIcon.sprite2D = null;
		itemIcon.cachedTransform.DestroyAllChildren();
		var icon = ItemConfig.Instance.GetItemIconPrefab(_itemId.ToString());
		icon.setParent(itemIcon.cachedTransform);
		icon.transform.localScale = Vector3.one;

		itemCost.text = _price.ToString();

		UIEventListener.Get(payBtn).onClick = onBtnClicked;
		payBtn.transform.FindChild("txt").FindChild("icon").GetComponent<UI2DSprite>().sprite2D = MoneyIcon = PreLoadManager.Instance.GetItemIcon("heroToken");
	}

	public void ShowHeroItem(int index)
	{
		_isTokenItem = null;
		// The index is kept because the hero-store purchase request is sent with this config key,
		// not the item id.
		_rftConfigKey = index;
		_oneStoreItemConfig = RftStoreConfig.Instance[index];
		_itemId = _oneStoreItemConfig.goods;
		_quantity = _oneStoreItemConfig.quantity;
		_price = _oneStoreItemConfig.costValue;

		var oneItemConfig = ItemConfig.Instance.GetItemData(_itemId);
		name = _itemId.ToString();
		itemName.text = ItemConfig.Instance.SetNameColor(oneItemConfig.name, _itemId);

		hasCount.text = _quantity.ToString();
		hasCount.gameObject.SetActive(true);

		if (_showInfoLogic == null)
		{
			_showInfoLogic = itemIcon.gameObject.AddComponent<ShowItemInfoLogic>();
		}
		_showInfoLogic.Init(_itemId);

		itemIcon.sprite2D = null;
		itemIcon.cachedTransform.DestroyAllChildren();
		var icon = ItemConfig.Instance.GetItemIconPrefab(_itemId.ToString());
		icon.setParent(itemIcon.cachedTransform);
		icon.transform.localScale = Vector3.one;

		// 价值部分
		UILabel priceValue = payBtn.transform.FindChild("txt").GetComponent<UILabel>();
		priceValue.text = _price.ToString();
		priceValue.gameObject.SetActive(true);
		Transform wayGuideLabel = payBtn.transform.FindChild("goto");
		wayGuideLabel.gameObject.SetActive(false);

		UIEventListener.Get(payBtn.gameObject).onClick = this.onBtnClicked;

		// costType 0 and 1 show a gold or diamond icon. Types 3 and 4 replace the price with the
		// goto label naming another shop. Type 2 hides the pay button, but the series block below
		// sets its visibility again afterwards.
		switch (_oneStoreItemConfig.costType)
		{
			case 0:
				MoneyIcon = PreLoadManager.Instance.GetItemIcon("gold");
				priceValue.transform.FindChild("icon").GetComponent<UI2DSprite>().sprite2D = MoneyIcon;
				break;
			case 1:
				MoneyIcon = PreLoadManager.Instance.GetItemIcon("diamond");
				priceValue.transform.FindChild("icon").GetComponent<UI2DSprite>().sprite2D = MoneyIcon;
				break;
			case 2:
				payBtn.gameObject.SetActive(false);
				break;
			case 3:
				priceValue.gameObject.SetActive(false);
				wayGuideLabel.GetComponent<UILabel>().text = "徽章商店购买";
				wayGuideLabel.gameObject.SetActive(true);
				break;
			case 4:
				priceValue.gameObject.SetActive(false);
				wayGuideLabel.GetComponent<UILabel>().text = "赏金商店购买";
				wayGuideLabel.gameObject.SetActive(true);
				break;
		}

		//star
		ShowStars(0);

		bool purchased = false;

		// For series 0 and 1, the item counts as owned when UserData holds an unlocked hero or pet
		// whose config id equals the item's detail, and the quantity label is hidden. Series 2
		// reads its star count from the equipment config.
		switch (_oneStoreItemConfig.series)
		{
			case 0:
				purchased = UserData.Instance.Heroes.Any(h => h.configID == oneItemConfig.detail && h.unlocked);
				hasCount.gameObject.SetActive(false);
				break;
			case 1:
				purchased = UserData.Instance.Pets.Any(p => p.configId == oneItemConfig.detail && p.unlocked);
				hasCount.gameObject.SetActive(false);
				break;
			case 2:
				var equipConfig = EquipConfig.Instance.get(oneItemConfig.detail);
				ShowStars(equipConfig.star);
				break;
			default:
				break;
		}

		// Heroes and pets swap the pay button for the owned label once bought. Every other series
		// shows the pay button. For example, series 1 with a matching unlocked pet shows only
		// txtOwned.
		if (_oneStoreItemConfig.series == 0 || _oneStoreItemConfig.series == 1)
		{
			payBtn.gameObject.SetActive(!purchased);
			txtOwned.SetActive(purchased);
		}
		else
		{
			payBtn.gameObject.SetActive(true);
			txtOwned.SetActive(false);
		}
	}

	/// <summary>
	/// Lights the first count stars and hides the rest. With five stars, a count of 3 lights
	/// indexes 0 to 2. A count of 0 or less hides them all, and a count above Stars.Length lights
	/// them all.
	/// </summary>
	private void ShowStars(int count)
	{
		if (Stars == null) return;
		int starCount = count;
		for (int i = 0; i < Stars.Length; i ++)
		{
			if (i < starCount)
			{
				Stars[i].SetActive(true);
			}
			else
			{
				Stars[i].SetActive(false);
			}
		}
	}

	private void onBtnClicked(GameObject btn)
	{
		// Ladder items are checked against the count of item 10010 and bounty items against item
		// 10004. If the balance is too low, a float bar is shown and the method stops.
		if (_isTokenItem.HasValue)
		{
			if (_isTokenItem.Value)
			{
				if (UserData.Instance.GetItemNum(10010) < _price)
				{
					UIManager.Instance.FloatBar("胜利徽章数量不足");
					return;
				}
			}
			else
			{
				if (UserData.Instance.GetItemNum(10004) < _price)
				{
					UIManager.Instance.FloatBar("赏金币数量不足");
					return;
				}
			}
		}
		else
		{
			// Hero-store items check gold for cost type 0 and diamond for type 1. Types 2, 3 and 4
			// return without opening the popup.
			switch (_oneStoreItemConfig.costType)
			{
				case 0:
					if (UserData.Instance.gold < _price)
					{
						UIManager.Instance.PopFloatingBar("胜利币不足");
						return;
					}
					break;
				case 1:
					if (UserData.Instance.diamond < _price)
					{
						UIManager.Instance.PopFloatingBar("钻石不足");
						return;
					}
					break;
				case 2:
					return;
				case 3:
					// 徽章商店
					return;
				case 4:
					// 赏金商店
					return;
				default:
					break;
			}
		}

		string itemName = string.Empty;

		string desc = "是否兑换" + itemName + "?";
		_conversionMenu = UIManager.Instance.popMenu<DiamondBuyCoinBar>("ConversionMenu", true);
		_conversionMenu.DisInfo(MoneyIcon, _itemId, _quantity, _price, desc, 40, 40);
		// The purchase can only proceed through this popup, because its callback is BuyItem.
		_conversionMenu.callback = BuyItem;
	}

	/// <summary>
	/// If the flag is false the popup was not confirmed, and nothing happens. On confirm the popup
	/// is closed first. For ladder and bounty purchases itemId comes from the popup and is read
	/// with int.Parse, which throws if the value is not numeric.
	/// </summary>
	public void BuyItem(bool isBtnConfirmClicked, string itemId)
	{
		if (isBtnConfirmClicked)
		{
			_conversionMenu.unpopMe();
		}
		else
		{
			return;
		}

		// Ladder and bounty purchases check the balance again before sending. The hero store sends
		// its request directly, always with quantity 1.
		if (_isTokenItem.HasValue)
		{
			if (_isTokenItem.Value)
			{
				if (UserData.Instance.GetItemNum(10010) >= _price)
				{
					StartCoroutine(URRestClient.Instance.purchaseLadderStore(int.Parse(itemId), delegate(RewardResult result)
					{
						if (result.Success)
						{
							// Only ladder purchases post EVENT_USE_TOKEN and report the daily and
							// growth task status.
							this.PostEvent(TokenShopMenuLogic.EVENT_USE_TOKEN, TokenShopMenuLogic.EVENT_USE_TOKEN);
							
							// 更新任务数据
							DailyTaskManager.Instance.ReportTaskStatus();
							GrowthTaskManager2.Instance.ReportTaskStatus();

							ProcessReward(result);

							if (BtnConfirmClicked != null)
								BtnConfirmClicked();
						}
						else
						{
							UIManager.Instance.PopCommonMenu(result.Message);
						}
					}));
				}
				else
				{
					UIManager.Instance.PopCommonMenu("胜利徽章数量不足");
				}
			}
			else
			{
				if (UserData.Instance.GetItemNum(10004) >= _price)
				{
					StartCoroutine(URRestClient.Instance.purchaseBountyStore(int.Parse(itemId), delegate(RewardResult result)
					{
						if (result.Success)
						{
							ProcessReward(result);

							if (BtnConfirmClicked != null)
								BtnConfirmClicked();
						}
						else
						{
							UIManager.Instance.PopCommonMenu(result.Message);
						}
					}));
				}
				else
				{
					UIManager.Instance.PopCommonMenu("赏金币数量不足");
				}
			}
		}
		else
		{
			StartCoroutine(URRestClient.Instance.purchaseHeroStore(_rftConfigKey, 1, delegate(RewardResult result)
			{
				if (result.Success)
				{
					ProcessReward(result);

					// Marks a hero or pet as owned right away, matching what ShowHeroItem would
					// now compute for it.
					if (_oneStoreItemConfig.series == 0 || _oneStoreItemConfig.series == 1)
					{
						payBtn.gameObject.SetActive(false);
						txtOwned.SetActive(true);
					}

					if (BtnConfirmClicked != null)
						BtnConfirmClicked();
				}
				else
				{
					UIManager.Instance.PopCommonMenu(result.Message);
				}
			}));
		}
	}

	private void ProcessReward(RewardResult result)
	{
		UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
		UserData.Instance.processSpecialItems(result.Rewards, result.Equips);
		
		// This runs after UserData has processed the rewards, so items 10010 and 10004 are applied
		// but do not appear in the rewards menu.
		result.Rewards.RemoveAll(item => item.id == 10010 || item.id == 10004);

		StartCoroutine(showReward(result.Rewards, result.Equips));
	}

	/// <summary>
	/// Opens PveTrophiesMenu with the rewards and waits until EventWaiter reports that menu done.
	/// </summary>
	private IEnumerator showReward(List<BagItem> bgItem, List<EquipData> equips)
	{
		TrophiesMenuLogic trophicsMenu = UIManager.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
		trophicsMenu.toSelectLevel = false;
		trophicsMenu.setTrophies(bgItem, equips, 0);

		yield return StartCoroutine(EventWaiter.Wait(trophicsMenu));
	}
}
