/*
 * Button handler for a small popup. The close button dismisses it. The token button works only
 * once team level reaches 13; it then opens the token shop, closes this popup and the equipment
 * menu, and records EquipmentMenu in the upper bar's back log.
 */
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;

public class GetEquipMenu : URMenuBase
{
	public GetEquipMenu ()
	{
	}
	public override void OnClick(GameObject btn)
	{
		if(!OnClickEnable)
			return;
		base.OnClick (btn);
		switch (btn.name) {
		case "btnClose":
			unpopMe();
			break;
		case "btnGoToken":
			if(UserData.Instance.level < 13)
			{
                    SparkSingleton<UIManager>.Instance.PopCommonMenu("提高队伍等级后开启");
				return;
			}
			SparkSingleton<UIManager>.Instance.popMenu<TokenShopMenuLogic>("TokenShopMenu");
			unpopMe();
			SparkSingleton<UIManager>.Instance.unpopMenu<EquipmentMenuLogic>();
			UpperBarLogic.Instance.addBackLog("EquipmentMenu");
			break;
		default:
			break;
		}
	}
}
