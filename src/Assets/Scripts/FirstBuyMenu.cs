/*
 * First-charge popup. IsPopup chooses between showing Background and showing Mask. A player with
 * costRMB 0 sees the charge button. A player who has paid sees the fragment button while pet 510
 * is not unlocked, and otherwise the menu closes at once. onChargeResult applies the same check
 * after a charge. Claiming the fragment applies the rewards, hides the main menu's first-buy
 * button, runs the reward display, invokes BtnGetFragmentClicked and closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RalbeTia.Models;

public class FirstBuyMenu : MenuBase, IPopupMenu {
	public GameObject Background;
	public GameObject Mask;
	public BoxCollider BtnFirstCharge;
	public BoxCollider BtnGetFragment;
    public Action BtnGetFragmentClicked;

	#region IPopupMenu implementation

	public bool IsPopup
	{
		set;
		get;
	}

	#endregion

	public override void onStart ()
	{
		// Registered before the checks below, which may call unpopMe straight away.
		SparkNotification.Instance.AddListener(this, URTCPClient.EVENT_ON_CHARGE_RESULT);
		if(IsPopup)
		{
			Background.SetActive(true);
			Mask.SetActive(false);
		}
		else
		{
			Background.SetActive(false);
			Mask.SetActive(true);
		}
		
		if(RalbeTia.Models.UserData.Instance.costRMB == 0)
		{
			BtnFirstCharge.gameObject.SetActive(true);

		}
		else
		{
			BtnFirstCharge.gameObject.SetActive(false);
			if(!RalbeTia.Models.UserData.Instance.Pets.Any(h => h.configId == 510 && h.unlocked))
			{
				BtnGetFragment.gameObject.SetActive(true);
			}
			else
			{
				unpopMe();
			}
		}

	}
	
	public override void OnClick(GameObject btn)
	{
		base.OnClick(btn);
		
		switch(btn.name)
		{
		case "btnClose":
			
			unpopMe();
			
			break;
			
			
		case "btnBuy":
			if(SparkSingleton<UIManager>.Instance.getMenu<ShopMenuLogic>() == null)
			{
				var shopMenu = SparkSingleton<UIManager>.Instance.popMenu<ShopMenuLogic>("ShopMenu",true);
				shopMenu.switchTo("btnAddDiamond");					
			}

			break;

		case "btnGetFragment":
			StartCoroutine(SparkSingleton<URRestClient>.Instance.getFirstChargeFragment((result)=>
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
						mainMenu.m_FirstBuyBtn.SetActive(false);
					}
					RalbeTia.Models.UserData.Instance.processSpecialItems(result.Rewards,null);
					// Started on UIManager so the reward sequence does not depend on this menu,
					// which unpopMe closes just below.
					SparkSingleton<UIManager>.Instance.StartCoroutine(showRewardGo(result.Rewards));
                    if (BtnGetFragmentClicked != null)
                    {
                        BtnGetFragmentClicked();
                    }
					
					unpopMe();
				}
				else
				{
					URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance,result.Message);
				}
			}));

			break;

		}
	}
	/// <summary>
	/// Pops the trophies menu, waits until EventWaiter reports it finished, and only then checks
	/// for a level-up popup, so the two never show together.
	/// </summary>
	IEnumerator showRewardGo(List<RalbeTia.Models.BagItem> rewards)
	{
		var trophicsMenu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu",true);
		trophicsMenu.toSelectLevel = false;
		trophicsMenu.setTrophies(rewards,null,0);
		
		yield return SparkSingleton<UIManager>.Instance.StartCoroutine(EventWaiter.Wait(trophicsMenu));
		
		yield return SparkSingleton<UIManager>.Instance.StartCoroutine(ExpManager.Instance.CheckAndPopLevelUpMenu());
		
	}

	/// <summary>
	/// After a charge the charge button always hides; the fragment button appears only while pet
	/// 510 is still locked.
	/// </summary>
	public void onChargeResult(SparkEvent e){
		BtnFirstCharge.gameObject.SetActive(false);


		if(!RalbeTia.Models.UserData.Instance.Pets.Any(h => h.configId == 510 && h.unlocked))
		{
			BtnGetFragment.gameObject.SetActive(true);
		}
		else
		{
			unpopMe();
		}

	}
		
}
