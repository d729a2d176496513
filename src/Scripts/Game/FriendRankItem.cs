/*
 * Fills one row of a friend ranking list and handles its buttons. setRankInfo stores the friend
 * and draws rank, avatar, hero, pet, badge, attack and levels. For other players it also enables
 * the heart button, greying it and counting down while last_send is still ahead. Sending a heart
 * pushes that time to the next day, restarts the countdown and posts EVENT_SENT_HP.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using RalbeTia;
using RalbeTia.Models;

public class FriendRankItem : SparkBehaviour
{
	public UI2DSprite rankIndexImg;
	public UI2DSprite userImg;
	public UI2DSprite heroImg;
	public UI2DSprite petImg;
	public UI2DSprite backBg;
	public UI2DSprite rankBadge;
	public UI2DSprite OnOff;

	public UILabel rankInxdexLebl;
	public UILabel userName;
	public UILabel userPoint;
	public UILabel heroLevel;
	public UILabel petLevel;
	public UILabel m_TxtAttack;

	public GameObject sendHeartBtn;
	public GameObject turnOnOffBtn;

	public Sprite[] rankIndexSprite;
	public Sprite[] backBgSprite;
	public Sprite[] OnOffSprite;

	/// <summary>
	/// True when this row shows the local user. It decides the background, the attack source and
	/// whether the heart button appears.
	/// </summary>
	bool isMyself = false;

	public System.Action callBackUpdaetList;

	/// <summary>
	/// Kept for the click handlers, so setRankInfo must run before any of them.
	/// </summary>
	RalbeTia.Models.FriendData Frienddata;
	RalbeTia.Models.FriendRelation friendRlation;

	public static string EVENT_SENT_HP = "onSentHp";

	public void setRankInfo(RalbeTia.Models.FriendData friendData ,int rankIndex)
	{
		// 把item的数据赋值...

		Frienddata = friendData;

		if(Frienddata.id == RalbeTia.Models.UserData.Instance.id)
		{
			isMyself = true;
		}

		// Ranks 0 to 2 use medal sprites. From 3 on the label shows the one-based rank, e.g. index
		// 3 shows 4.
		if(rankIndex < 3 )
		{
			rankIndexImg.gameObject.SetActive(true);
			rankIndexImg.sprite2D = rankIndexSprite[rankIndex];
		}
		else
		{
			rankInxdexLebl.gameObject.SetActive(true);
			rankInxdexLebl.text = (rankIndex+1).ToString();
		}

		// 获得用户头像的索引号
		int indexNumber = UnityEngine.Random.Range(0,9);

		// 根据索引号显示相对应的图片
		userImg.sprite2D = friendData.id == RalbeTia.Models.UserData.Instance.id?
			SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon("0") :
				SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon(indexNumber.ToString());

		string heroView = HeroConfigData.Instance.GetHeroViewName(friendData.hero.configID,1);

		if (friendData.pet == null)
		{
			petImg.sprite2D = null;
		} else {

			// The pet icon depends on the pet's config and its star count.
			string pet = PetConfigData.Instance.GetOnePetSpecData(friendData.pet.configId).GetPetView(friendData.pet.star);
			petImg.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetPetIcon(pet);
		}
			
		heroImg.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetHeroSmallIcon(heroView);
		rankBadge.sprite2D = PlayerRankManager.Instance.GetRankBadg(friendData.pvpPoint);


		if(!isMyself)
		{
			sendHeartBtn.SetActive(true);

			FriendRelation friendR = RalbeTia.Models.UserDataExt.GetFriendRelation(Frienddata.id);
			friendRlation = friendR;
			// last_send is the Unix time when sending is allowed again. While it is in the future
			// the button stays grey and counts down.
			if (ClientTime.Now.toUnixtimestamp() < friendR.last_send)
			{
				sendHeartBtn.BeGray(false);
				StartCoroutine(sendHeartCoolingTime(friendR.last_send));
			}
			else
			{
				sendHeartBtn.BeColours ();
			}

			// Background sprite 1 marks other players and sprite 0 the local user.
			backBg.sprite2D = this.backBgSprite[1];
			HeroData heroData = friendData.hero;
			PetData petData = friendData.pet;
			// Other players' attack is computed from their hero, pet, equipment and battle props
			// and truncated to int. The local user's cached value is used instead.
			this.m_TxtAttack.text =
				((int)SparkSingleton<UserAttrManager>.Instance.CalcUserAttack(heroData, petData, friendData.equips, friendData.battleProps.ToArray())).ToString();
		}
		else
		{
			backBg.sprite2D = this.backBgSprite[0];
			this.m_TxtAttack.text =  SparkSingleton<UserAttrManager>.Instance.UserAttack.ToString();
		}

		userName.text = friendData.name;
		userPoint.text = friendData.pvpPoint.ToString();
		heroLevel.text = "Lv." + friendData.hero.level.ToString();

		if (friendData.pet == null)
		{
			petLevel.cachedGameObject.SetActive(false);
		}
		else
		{
			petLevel.text = "Lv." + friendData.pet.level.ToString();
		}
	}

	public void ClickToTurnBtn()
	{
		// Toggles the shared CanRecieveHerart flag between 0 and 1 and shows the matching sprite.
		if(RalbeTia.GameConfig.UserConfig.Instance.CanRecieveHerart == 0)
		{
			RalbeTia.GameConfig.UserConfig.Instance.CanRecieveHerart = 1;
			OnOff.sprite2D = OnOffSprite[1];
		}
		else
		{
			RalbeTia.GameConfig.UserConfig.Instance.CanRecieveHerart = 0;
			OnOff.sprite2D = OnOffSprite[0];
		}
	}

	public void ClickToSendHeart()
	{
		StartCoroutine(URTCPClient.Instance.sendHeart(Frienddata.id, (suc, result) =>
        {
			// The reply's Success flag decides the outcome. On failure its message is shown in a
			// common popup.
			if (result.Success)
			{
				sendHeartBtn.BeGray(false);
				FriendRelation friendR = RalbeTia.Models.UserDataExt.GetFriendRelation(Frienddata.id);
				// The next send is allowed at the start of the next day, e.g. sending at 15:20
				// gives a countdown of 08:40:00.
				friendR.last_send = ClientTime.Now.AddDays(1).Date.toUnixtimestamp();

				StartCoroutine(sendHeartCoolingTime(friendR.last_send));

				SparkNotificationExtension.PostEvent(this, FriendRankItem.EVENT_SENT_HP,FriendRankItem.EVENT_SENT_HP, 1);
				
			}
			else
			{
				SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
			}
		}));
	}

	public void ClickToPlayerInfo()
	{
		// The own row opens PlayerMenu with self data. Other rows open PlayerMenu2 with the
		// relation cached in setRankInfo.
		if (Frienddata.id == RalbeTia.Models.UserData.Instance.id)
		{
			PlayerInfomationLogic playerInfo = SparkSingleton<UIManager>.Instance.popMenu<PlayerInfomationLogic>("PlayerMenu", true);
			playerInfo.InitSelf();
		}
		else
		{
			PlayerInfomationLogic playerInfo = SparkSingleton<UIManager>.Instance.popMenu<PlayerInfomationLogic>("PlayerMenu2", true);
			playerInfo.InitFriend(friendRlation);
		}
	}

	/// <summary>
	/// Refreshes the countdown label until lastSent passes, then hides it and restores the button
	/// colours.
	/// </summary>
	IEnumerator sendHeartCoolingTime(int lastSent)
	{
		coolingTimeLabel.gameObject.SetActive(true);

		while (lastSent - ClientTime.Now.toUnixtimestamp() > 0)
		{
			coolingTimeLabel.text = convertToTimeString(lastSent - ClientTime.Now.toUnixtimestamp());
			yield return new WaitForSeconds((ClientTime.Now.Millisecond % 1000)/1000f);
		}

		yield return null;
		coolingTimeLabel.gameObject.SetActive(false);
		sendHeartBtn.BeColours ();
	}

	/// <summary>
	/// Formats seconds as HH:MM:SS, e.g. 3725 gives 01:02:05. Hours are not capped at 24.
	/// </summary>
	string convertToTimeString(int left)
	{
		StringBuilder time = new StringBuilder();
		time.Append((left / 3600).ToString().PadLeft(2, '0'));
		time.Append(":");
		time.Append((left % 3600 / 60).ToString().PadLeft(2, '0'));
		time.Append(":");
		time.Append((left % 3600 % 60).ToString().PadLeft(2, '0'));
		return time.ToString();
	}
	public UILabel coolingTimeLabel;
}
