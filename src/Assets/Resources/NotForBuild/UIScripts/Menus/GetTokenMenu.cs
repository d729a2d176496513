/*
 * Shortcut popup that sends the player on to other menus, and each route it takes closes both this
 * popup and the token shop behind it. The ladder and bounty routes also reset the upper bar's back
 * log to a single MainMenu entry. The shop route opens the hero tab set to the current hero's
 * config id.
 */
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;

public class GetTokenMenu : URMenuBase
{
	public GetTokenMenu ()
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
		case "btnGoLadder":
			SparkSingleton<UIManager>.Instance.popMenu<SeasonTaskMenuLogic2>("SeasonTaskMenu");
			unpopMe();
			SparkSingleton<UIManager>.Instance.unpopMenu<TokenShopMenuLogic>();
            // The log is cleared before the add, so MainMenu is left as the only back log entry.
            UpperBarLogic.Instance.clearBackLog();
            UpperBarLogic.Instance.addBackLog("MainMenu");
			break;
		case "btnGoBounty":
			if(UserData.Instance.level < 13)
			{
                    SparkSingleton<UIManager>.Instance.PopCommonMenu("提高队伍等级后开放");
				return;
			}
			SparkSingleton<UIManager>.Instance.popMenu<GoldCupSubMenuLogic>("GoldCupSubMenu");
			unpopMe();
			SparkSingleton<UIManager>.Instance.unpopMenu<TokenShopMenuLogic>();
			UpperBarLogic.Instance.clearBackLog();
            UpperBarLogic.Instance.addBackLog("MainMenu");
			break;
		case "btnGoTail":
			ShopMenuLogic shopMenu = SparkSingleton<UIManager>.Instance.popMenu<ShopMenuLogic>("ShopMenu");
			shopMenu.switchTo("Hero");
			shopMenu.heroCfgId = UserData.Instance.CurrentHero.configID;
			unpopMe();
			SparkSingleton<UIManager>.Instance.unpopMenu<TokenShopMenuLogic>();
			break;
		case "btnGoTask":
			{
				// Level 4 gives 5 < 6 and is refused, while level 5 gives 6 and passes, so this
				// route opens at level 5.
				if(UserData.Instance.level + 1 < 6)
				{
					SparkSingleton<UIManager>.Instance.PopCommonMenu("每日任务将在战队等级达到6级后开启，赶紧升级吧");
					return;
				}
				unpopMe();
				SparkSingleton<UIManager>.Instance.unpopMenu<TokenShopMenuLogic>();
				break;
			}
		default:
			break;
		}
	}
}
