/*
 * Shows one row in a PVP ranking menu. Init fills in the name, portrait, a crown or rank number, a
 * score column chosen by type, and hero and pet icons, then shows or hides the add-friend and
 * send-heart buttons by the player's FriendRelation. Start wires those buttons to TCP coroutines
 * and the row itself to OnItemClicked, which opens a self or other-player info menu and fetches
 * detailed PVP data over REST when equips are missing. Successful button actions go through
 * OnBtnClicked, which updates local state and forwards the action name to the callback passed to
 * Init. The click handlers read fields that Init sets, so Init must run before any click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class RankMenuItemLogic : MonoBehaviour
{
    	public UI2DSprite ImgCrown;
    	public UI2DSprite ImgHead;
    	public UI2DSprite ImgCoin;
    	public UI2DSprite ImgRole;
    	public UI2DSprite ImgPet;
    	public UILabel TxtRank;
    	public UILabel TxtName;
    	public UILabel LabelCoin;
    	public UILabel TxtCoin;
    	public UILabel TxtRoleLv;
    	public UILabel TxtPetLv;
    	public BoxCollider BtnSendHp;
    	public BoxCollider BtnAddFriend;
    	public Sprite[] CrownSprites;

    	/// <summary>
    	/// Stays null for the player's own row and for players with no relation record; Init,
    	/// OnBtnClicked and ShowOtherPlayerInfo read and update it.
    	/// </summary>
    	FriendRelation _friendRelation;
    	PVPGroupPlayerInfo _pvpGroupPlayerInfo;
	System.Action<string> _btnClickedAction;

	/// <summary>
	/// Upper pvpRank bound for each group, where the list index is the group number; it lines up
	/// with the seven _groupNames entries.
	/// </summary>
	List<int> _rankGroupCeil = new List<int>(){4,9,14,19,24,29,35};
	static string[] _groupNames = new[] { "新手", "青铜", "白银", "黄金", "白金", "钻石", "王者" };

    // Use this for initialization
    void Start()
    {
		// Buttons are optional. Unity's bool check on the collider skips wiring when it is
		// unassigned.
		if (BtnAddFriend)
			UIEventListener.Get (BtnAddFriend.gameObject).onClick = delegate (GameObject btn){StartCoroutine(
                URTCPClient.Instance.addFriend(_pvpGroupPlayerInfo.id ,(success,result) => {
		            if (success){
						BtnAddFriend.gameObject.BeGray();

						// An empty server message is replaced with a default confirmation text.
						if(string.IsNullOrEmpty(result.Message))
							UIManager.Instance.PopCommonMenu("好友申请已发送");
						else
							UIManager.Instance.PopCommonMenu(result.Message);
						OnBtnClicked("AddFriend");
		            }
		            else
		            {
						 UIManager.Instance.PopCommonMenu(result.Message);
		            }
                }));
            };

	    if (BtnSendHp)
		    UIEventListener.Get(BtnSendHp.gameObject).onClick = delegate(GameObject btn)
		    {
			    StartCoroutine(
				    URTCPClient.Instance.sendHeart(_friendRelation.data.id, (suc, result) =>
				    {
					    if (result.Success)
					    {
						    OnBtnClicked("SendHp");
					    }
					    else
					    {
						 	UIManager.Instance.PopCommonMenu(result.Message);
					    }
				    }));
		    };
	

        // Uses += so other click handlers on the row stay attached, unlike the button handlers,
        // which replace onClick.
        UIEventListener.Get(gameObject).onClick += OnItemClicked;
    }

	public void Init(RalbeTia.Models.PVPGroupPlayerInfo info, int type, int currentRank, int selfRank = -1, Action<string> callback = null)
    {
        _friendRelation = null;
        _pvpGroupPlayerInfo = info;
		_btnClickedAction = callback;

        TxtName.text = info.name;

        ImgHead.sprite2D = ((int)info.id).GetPlayerFace();

        if (ImgCrown)
        {
             // currentRank is 0-based: ranks 0 to 2 show a crown from CrownSprites, and the rest
             // hide it.
             if (currentRank < 3)
             {
                 ImgCrown.sprite2D = CrownSprites[currentRank];
                 ImgCrown.gameObject.SetActive(true);
             }
             else
             {
                 ImgCrown.gameObject.SetActive(false);
             }
        }

        if (TxtRank)
        {
			// The rank number is shown only when no crown is visible, including when no crown
			// widget exists.
			TxtRank.gameObject.SetActive(!ImgCrown  || !ImgCrown.gameObject.activeSelf);
	        if (selfRank == -1)
	        {
	        	// Without selfRank the text is currentRank + 1, so currentRank 4 shows "5". With
	        	// selfRank, 10000 or more shows "9999+".
	        	TxtRank.text = (currentRank + 1).ToString();
	        }
	        else
	        {
	        	TxtRank.text = selfRank > 9999 ? "9999+" : (selfRank + 1).ToString();
	        }
        }

        // 0 shows the rank group badge, pvpPoint and group name; 1 and 2 show two coin totals
        // under the same label; 3 shows diamonds. Any other type leaves the column as it was.
        switch (type)
        {
            case 0:
				 int group = CalculateGroup (info);
                 ImgCoin.sprite2D = PreLoadManager.Instance.GetRankBadge(group.ToString());
                 TxtCoin.text = info.pvpPoint.ToString();
				 LabelCoin.text = GetGroupName (group);
                 break;
            case 1:
                 ImgCoin.sprite2D = ItemConfig.Instance.GetItemIcon(10000);  // Win Coin
                 TxtCoin.text = info.pvpBlackManCoinTotal.ToString();
				 LabelCoin.text = "胜利币";
                 break;
            case 2:
                 ImgCoin.sprite2D = ItemConfig.Instance.GetItemIcon(10000);
                 TxtCoin.text = info.pvpGoldTotal.ToString();
				 LabelCoin.text = "胜利币";
                 break;
            case 3:
                 ImgCoin.sprite2D = ItemConfig.Instance.GetItemIcon(10001);
                 TxtCoin.text = info.pvpDiamondTotal.ToString();
				 LabelCoin.text = "钻石";
                 break;
        }
        int heroConfig = info.heroCfg;
        string heroKey = heroConfig.ToString();
        if (HeroConfigData.Instance.ContainsKey(heroKey))
        {
            string ani = HeroConfigData.Instance[heroKey].ani;
            ImgRole.sprite2D = PreLoadManager.Instance.GetHeroNormalIcon(ani);
            // Levels are shown one higher than stored, so heroLv 0 displays "Lv.1".
            TxtRoleLv.text = "Lv." + (info.heroLv + 1);
        }
        else
        {
            ImgRole.gameObject.SetActive(false);
        }

        // The pet icon is hidden when the pet config has no spec data for petCfg.
        if (PetConfigData.Instance.GetOnePetSpecData(info.petCfg) == null)
        {
            ImgPet.gameObject.SetActive(false);
        }
        else
        {
            string path = PetConfigData.Instance.GetPetViewName(info.petCfg, 1);
            ImgPet.sprite2D = PreLoadManager.Instance.GetPetIcon(path);
            TxtPetLv.text = "Lv." + (info.petLv + 1);
        }

        // The player's own row never shows the friend buttons.
        if (info.id == UserData.Instance.id)
        {
	        if (BtnAddFriend)
	        {
		        BtnAddFriend.gameObject.SetActive(false);
	        }
	        if (BtnSendHp)
	        {
		        BtnSendHp.gameObject.SetActive(false);
	        }
        }
        else
        {
            _friendRelation = _pvpGroupPlayerInfo.id.GetFriendRelation();

            // Friends (relation 1) get send-heart instead of add-friend. The button is grayed
            // while last_send, the next allowed send time, is still in the future.
            if (_friendRelation != null && _friendRelation.relation == 1)
            {
            	if (_friendRelation.relation == 1)
	            {
		            if(BtnAddFriend)
			            BtnAddFriend.gameObject.SetActive(false);

		            if (BtnSendHp)
		            {
			            BtnSendHp.gameObject.SetActive(true);
			            if (_friendRelation.last_send > ClientTime.Now.toUnixtimestamp())
                        {
                            BtnSendHp.gameObject.BeGray();
                        }
		            }
	            }

	            if ((_friendRelation.relation == 0) || (_friendRelation.relation == 5))
	            {
		            if(BtnAddFriend){
			            BtnAddFriend.gameObject.SetActive(true);
			            BtnAddFriend.gameObject.BeGray();
		            }
		             

		            if (BtnSendHp)
			            BtnSendHp.gameObject.SetActive(false);
	            }
            	if (_friendRelation.relation == 2 || _friendRelation.relation == 3)
	            {
		          	if(BtnAddFriend){
			            BtnAddFriend.gameObject.SetActive(true);
			            BtnAddFriend.gameObject.BeGray();
					}
		            if (BtnSendHp)
			            BtnSendHp.gameObject.SetActive(false);
	            }
            }
            else
            {
	            // With no record, add-friend is active. With a record of another relation, such as
	            // the local relation 5 made in OnBtnClicked, it is shown but grayed.
	            if (BtnAddFriend)
	            {
	            	BtnAddFriend.gameObject.SetActive(true);
					if(_friendRelation != null && _friendRelation.relation != 1)
	            		BtnAddFriend.gameObject.BeGray();
	            }
	               
	            if (BtnSendHp)
		            BtnSendHp.gameObject.SetActive(false);
            }
        }
    }

    IEnumerator NextSendHeartTime(int nextTime)
    {
        // Polls until ClientTime reaches nextTime, waiting under a second each time based on the
        // current millisecond, and then restores the button's colours.
        while (ClientTime.Now.toUnixtimestamp() < nextTime)
        {
            yield return new WaitForSeconds((float)(ClientTime.Now.Millisecond % 1000) / 1000f);
        }
        BtnSendHp.gameObject.BeColours();
    }
    
    public void OnItemClicked(GameObject btn)
    {
        // Friend data is preferred. The player's own row opens PlayerMenu, a missing equips list
        // triggers a detailed fetch, and otherwise PlayerMenu2 opens straight away.
        if (_friendRelation != null && _friendRelation.data != null)
        {
            if (_friendRelation.data.id == UserData.Instance.id)
            {
                PlayerInfomationLogic menu2 = SparkSingleton<UIManager>.Instance.popMenu<PlayerInfomationLogic>("PlayerMenu", true);
                menu2.InitSelf();
            }
            else if (_friendRelation.data.equips == null)
            {
                ShowOtherPlayerInfo();
            }
            else
            {
                PlayerInfomationLogic menu = SparkSingleton<UIManager>.Instance.popMenu<PlayerInfomationLogic>("PlayerMenu2", true);

                menu.BtnClickedAction = OnBtnClicked;
                menu.InitFriend(_friendRelation, _pvpGroupPlayerInfo);
            }
        }
        else if (_pvpGroupPlayerInfo.id == UserData.Instance.id)
        {
            PlayerInfomationLogic menu2 = SparkSingleton<UIManager>.Instance.popMenu<PlayerInfomationLogic>("PlayerMenu", true);
            menu2.InitSelf();
        }
        else if (_pvpGroupPlayerInfo.equips == null)
        {
            ShowOtherPlayerInfo();
        }
        else
        {
            PlayerInfomationLogic menu = SparkSingleton<UIManager>.Instance.popMenu<PlayerInfomationLogic>("PlayerMenu2", true);
            
            menu.BtnClickedAction = OnBtnClicked;
            menu.InitFriend(_friendRelation, _pvpGroupPlayerInfo);
        }
    }

    void ShowOtherPlayerInfo()
    {
        // The menu below opens whether or not the fetch returned data, and SetDetailPlayerInfo
        // receives the result as is.
        StartCoroutine(SparkSingleton<URRestClient>.Instance.getDetailedPVPPlayerInfo((int) _pvpGroupPlayerInfo.id, result =>
        {
            if (result != null)
            {
                // update info
                if (_friendRelation != null && _friendRelation.relation == 1)
                {
                    // friend

                    _friendRelation.data.pvpRecords = result.pvpRecords;
                    _friendRelation.data.equips = result.equips;

                    _friendRelation.data.otherHeroes = new List<FriendHeroPetInfo>();
                    _friendRelation.data.otherPets = new List<FriendHeroPetInfo>();
                    // unlockedHeros is a flat list of config and level pairs. For example,
                    // [101,3,205,1] gives (101,3) and (205,1); an odd trailing value is dropped by
                    // Count/2.
                    for (int i = 0, count = result.unlockedHeros.Count/2; i < count; ++i)
                    {
                        _friendRelation.data.otherHeroes.Add(new FriendHeroPetInfo()
                        {
                            configID = result.unlockedHeros[i * 2],
                            level = result.unlockedHeros[i * 2 + 1],
                        });
                    }
                    for (int i = 0, count = result.unlockedPets.Count/2; i < count; ++i)
                    {

                        _friendRelation.data.otherPets.Add(new FriendHeroPetInfo()
                        {
                            configID = result.unlockedPets[i * 2],
                            level = result.unlockedPets[i * 2 + 1],
                        });
                    }
                }
                else
                {
                    // For non-friends the fetched info replaces the stored row data.
                    _pvpGroupPlayerInfo = result;
                }
            }

            PlayerRankManager.Instance.SetDetailPlayerInfo(result);

            PlayerInfomationLogic menu = SparkSingleton<UIManager>.Instance.popMenu<PlayerInfomationLogic>("PlayerMenu2", true);

            menu.BtnClickedAction = OnBtnClicked;
            menu.InitFriend(_friendRelation, _pvpGroupPlayerInfo);
        }));
    }

    void OnBtnClicked(string actionName)
    {

        if (actionName == "SendHp")
        {
            BtnSendHp.gameObject.BeGray();
            var r = _friendRelation;
            // The next send is allowed at the start of tomorrow: .Date drops the time, so a send
            // on day D at 15:00 sets D+1 00:00.
            r.last_send = ClientTime.Now.AddDays(1).Date.toUnixtimestamp();

            // Re-enables the button once that time is reached, as long as the row stays active.
            StartCoroutine(NextSendHeartTime(r.last_send));
			this.PostEvent(FriendRankItem.EVENT_SENT_HP,FriendRankItem.EVENT_SENT_HP,1);
        }

		if (actionName == "AddFriend")
        {
			BtnAddFriend.gameObject.BeGray();
         
			// Reloads the relation. If none exists, a local one with relation 5 stamped now is
			// made, so later checks see a record.
			_friendRelation = _pvpGroupPlayerInfo.id.GetFriendRelation();
            
            if (_friendRelation == null)
            {
                _friendRelation = new FriendRelation()
                {
                    friend = _pvpGroupPlayerInfo.id,
                    relation = 5,
                    time = ClientTime.Now.toUnixtimestamp()
                };

            }
        }

        // The callback receives every action name that reaches here, not only the two handled
        // above.
        if (_btnClickedAction != null)
        {
            _btnClickedAction(actionName);
        }


    }



    int CalculateGroup(PVPGroupPlayerInfo info)
    {
        int score = info.pvpRank;

        // Returns the first group whose ceiling is at least pvpRank. pvpRank 10 fails 4 and 9 and
        // then fits 14, giving group 2; values above 35 fall back to group 0.
        for (int i = 0; i < _rankGroupCeil.Count;i++ )
        {
            if (score <= _rankGroupCeil[i])
                return i;
        }

        return 0;
    }

	string GetGroupName(int group)
	{
		// Clamping keeps any group number inside the seven names.
		group = Mathf.Clamp (group, 0, _groupNames.Length - 1);
		return _groupNames [group];
	}
}
