using System;
using UnityEngine;
using RalbeTia.GameConfig;

// Confirms buying a time-limited prop (menu "BuyPropConfirmMenu", from PropUnlockMenuLogic): one option per price of
// the prop in PropUnlockConfig (costType[i] the item paid, costValue[i] how many). Choosing option i closes the menu
// and hands i on as the unlock type (api/prop/tempUnlock); btnClose cancels.
public class BuyPropConfirmMenuLogic : URMenuBase
{
	public UILabel TxtName;
	public UIGrid OptionGrid;
	// one option: children "icon" (UI2DSprite) and "cost" (UILabel)
	public GameObject OptionPref;

	private int _propId;
	private Action<int> _onBuy;

	public void Init(int propId, Action<int> onBuy)
	{
		_propId = propId;
		_onBuy = onBuy;
	}

	public override void onStart()
	{
		base.onStart();
		OptionPref.SetActive(false);
		OnePropSpecData spec = PropConfigData.Instance.GetOnePropSpecData(_propId);
		TxtName.text = spec != null ? spec.name : string.Empty;

		PropUnlockConfig.OnePropUnlockConfig config = PropUnlockConfig.Instance.get(_propId.ToString());
		if (config == null || config.costType == null)
		{
			return;
		}
		for (int i = 0; i < config.costType.Count && i < config.costValue.Count; i++)
		{
			int type = i;
			GameObject option = OptionPref.Clone();
			option.name = "option" + i;
			option.setParent(OptionGrid.transform);
			option.SetActive(true);
			option.FindChild("icon").GetComponent<UI2DSprite>().sprite2D = ItemConfig.Instance.GetCostSprite(config.costType[i].ToString());
			option.FindChild("cost").GetComponent<UILabel>().text = config.costValue[i].ToString();
			UIEventListener.Get(option).onClick = (btn) => Buy(type);
		}
		OptionGrid.repositionNow = true;
	}

	public override void OnClick(GameObject btn)
	{
		if (!OnClickEnable) return;
		base.OnClick(btn);
		if (btn.name == "btnClose")
		{
			unpopMe();
		}
	}

	void Buy(int type)
	{
		if (!OnClickEnable) return;
		unpopMe();
		if (_onBuy != null)
		{
			_onBuy(type);
		}
	}
}
