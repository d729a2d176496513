/*
 * Shows a 24-hour gift pack with a countdown. Buying first requires costRMB of at least 2400 and
 * then diamond of at least 240. Failing either check opens the shop on the diamond tab, unless a
 * shop is already open, and shows a floating message. A successful purchase clears
 * FirstActivity24.isAllow, hides the main menu's activity button, applies the rewards, shows the
 * trophies menu and closes. Update keeps counting down and hides the menu once the flag is
 * cleared.
 */
using System;
using UnityEngine;
using RalbeTia.Models;
using System.Linq;

public class First24hourMenu :MenuBase 
{
	public GameObject Background;
	public GameObject Mask;
	public UILabel timeLable;

	private TimeSpan timeSpan;

	public override void onStart()
	{
		Background.SetActive(true);
		Mask.SetActive(true);
	}

	public override void OnClick (GameObject btn)
	{
		base.OnClick(btn);
		switch(btn.name)
		{
		case "btnClose":
			unpopMe();
			break;
		case "btnBuy":
			if(RalbeTia.Models.UserData.Instance.costRMB < 2400)
			{
				if(SparkSingleton<UIManager>.Instance.getMenu<ShopMenuLogic>() == null)
				{
					var shopMenu = SparkSingleton<UIManager>.Instance.popMenu<ShopMenuLogic>("ShopMenu",true);
					shopMenu.switchTo("btnAddDiamond");					
				}
				SparkSingleton<UIManager>.Instance.PopFloatingBar("累计充值24元才能购买该礼包哦");

			}
			else if(RalbeTia.Models.UserData.Instance.diamond < 240)
			{
				if(SparkSingleton<UIManager>.Instance.getMenu<ShopMenuLogic>() == null)
				{
					var shopMenu = SparkSingleton<UIManager>.Instance.popMenu<ShopMenuLogic>("ShopMenu",true);
					shopMenu.switchTo("btnAddDiamond");					
				}
				SparkSingleton<UIManager>.Instance.PopFloatingBar("钻石不足，先兑换一些钻石吧");

			}
			else
			{
	        	// The request only runs when both checks above pass; a null result is treated as a
	        	// network failure.
	        	StartCoroutine(SparkSingleton<URRestClient>.Instance.Request24hourActive((result)=>
				{
					if(result == null)
					{
						URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance,"网络异常，请重试");
						return;
					}

					if(result.Success)
					{
						var mainMenu = SparkSingleton<UIManager>.Instance.getMenu<MainMenuLogic3>();
						if(mainMenu != null)
						{
							mainMenu.firstActivity24.SetActive(false);
							FirstActivity24.isAllow = false;
						}
						else
						{
							FirstActivity24.isAllow = false;
						}

						
						// Drops the reward with id 10001 before it is processed and displayed;
						// SingleOrDefault throws if more than one reward has that id.
						result.Rewards.Remove(result.Rewards.SingleOrDefault(x => x.id == 10001));
						RalbeTia.Models.UserData.Instance.processSpecialItems(result.Rewards,result.Equips);

						RalbeTia.Models.UserData.Instance.processUpperbarItems(result.Gold,result.Diamond,result.Energy,result.Stamia);

                        var trophicsMenu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu",true);
                        trophicsMenu.toSelectLevel = false;
                        trophicsMenu.setTrophies(result.Rewards, result.Equips, 0);						

						unpopMe();
					}
					else
					{
						URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance,result.Message);
					}
				}));

			}
			
			Debug.Log(RalbeTia.Models.UserData.Instance.costRMB);
				
			break;
		}
	}

	void Update()
	{
		if(FirstActivity24.isAllow)
		{
			// Counts down to 24 hours after timeFirst; for a span under a day, the first 8
			// characters are "hh:mm:ss", e.g. "05:03:07".
			timeSpan = FirstActivity24.timeFirst.AddDays(1) - ClientTime.Now;
			timeLable.text = timeSpan.ToString().Substring(0,8);
			// Once the deadline passes, the span and its parts go negative, e.g. Seconds -1, which
			// ends the offer.
			if(timeSpan.Hours < 0 || timeSpan.Minutes < 0 || timeSpan.Seconds < 0)
			{
				FirstActivity24.isAllow = false;
			}
		}
		else if(gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}

	}
}
