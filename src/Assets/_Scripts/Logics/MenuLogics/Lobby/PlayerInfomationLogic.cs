/*
 * Fills a lobby profile panel either from the local user's data (InitSelf) or from another
 * player's data (InitFriend). It shows name, level, experience, PvP rank badge and stars, match
 * count and win rate, currency totals, equipment, the current hero/pet model, and grids of every
 * hero and pet marked owned or not owned. Both init paths feed shared helpers: setHeroSeat builds
 * the model under currentHeroPoint, CheckHeroIsUnlock/CheckPetIsUnlock fill the grids, and
 * equipment goes through GetCurrentHeroEquipInfo or SetEquips. InitFriend stores the friend
 * relation or group-player record in fields that the add, delete and send-heart handlers read
 * later. A coroutine counts down the send-heart cooldown to a stored Unix timestamp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using UnityEngine;

public class PlayerInfomationLogic : URMenuBase {
	public UILabel playerName;
	public UILabel playerLevel;
	public UILabel playerAttackValue;
	public UI2DSprite playerPortrait;
	public UISlider playerExpSlider;
    public UILabel expValue;
	
	/// <summary>
	/// Slots indexed by equipment part: GetCurrentHeroEquipInfo maps index i to the hero's equip i,
	/// and SetEquips uses the part number from EquipConfig as the index.
	/// </summary>
	public EquipMenuItemLogic[] equipList;

	/// <summary>
	/// Star icons switched on from index 0 upward by DisStarCount, so the array must be at least as
	/// long as the largest star count passed in.
	/// </summary>
	public GameObject[] star;
	
	public UI2DSprite rankPortrait;
	public UILabel rankPoint;
	public UILabel rankMatchCount;
	public UILabel rankMatchPercent;
	public UILabel goldCount;
	public UILabel diomandCount;

	public UILabel heroCount;
	public UILabel petCount;
	
	public GameObject heroHeadPrefarb;
	public UIGrid heroGrid;
	public UIGrid petGrid;
							
	public GameObject addFriendBtn;
	public GameObject delectFriendBtn;
	public GameObject sendHeartBtn;
	public GameObject BtnRename;
    public UILabel sendHeartTimeLabel;
	
	public Transform currentHeroPoint;

    /// <summary>
    /// Invoked with "AddFriend", "SendHp" or "Delete" after the matching server call succeeds; it
    /// may be null.
    /// </summary>
    public Action<string> BtnClickedAction;

    /// <summary>
    /// Set only when InitFriend gets a relation with data; the delete, send-heart and add-friend
    /// handlers read its data.id.
    /// </summary>
    private FriendRelation _friendRelaton;
    /// <summary>
    /// Set in InitFriend's group-player branch; BtnAddFriendClicked uses its id in preference to
    /// the friend relation when it is non-null.
    /// </summary>
    private PVPGroupPlayerInfo _pvpGroupPlayerInfo;

    [HideInInspector]
    public bool UpperBarStartHide = true;

	public override void onStart()		{
		base.onStart ();

        if (UpperBarStartHide)
        {
            UpperBarLogic.Instance.hideMe(true);
        }

        // The rename button is optional, so the click handler is bound only when one is assigned.
        if (BtnRename)
            UIEventListener.Get(BtnRename).onClick = OnBtnRenameClicked;
	}


	//我们本地自身的的信息
	public void InitSelf()
	{
		var ud = UserData.Instance;
		
		HeroData hd = ud.CurrentHero;

		playerAttackValue.text = 
            UserAttrManager.Instance.UserAttack.ToString ();

		//经验条显示
		int currentExp = ud.exp - AccountLevelConfig.Instance.GetExp(ud.level-1);
		
		// Progress within the level is total exp minus GetExp(level-1), divided by
		// GetLevelUpExp(level); e.g. with 1250 exp, a returned 1000 and 500 needed, the slider
		// reads 0.5.
		int levelUpExp = AccountLevelConfig.Instance.GetLevelUpExp(ud.level);
		
		playerExpSlider.value = (float)currentExp/(float)levelUpExp;

        // Below 10% the label keeps one decimal (0.034 gives "3.4%"); otherwise it truncates
        // (0.567 gives "56%").
        if (playerExpSlider.value < 0.1f)
        {
            // While ensuring the exp can be seen clearly
            expValue.text = (playerExpSlider.value * 100).ToString("f1") + "%";
        }
        else
        {
            expValue.text = (int)(playerExpSlider.value * 100) + "%";
        }
        playerPortrait.sprite2D = UserConfig.Instance.GetUserImg();

        playerName.text = ud.name.ToString();
		// The label shows the stored level plus one.
		playerLevel.text = (ud.level + 1).ToString();

        string heroViewName;
        if(ud.CurrentPet == null)
        {
            heroViewName = ud.GetCurrentHeroView();
        }
        else
        {
            // With current pet config 540 or 580 the hero view is null, so setHeroSeat shows the
            // pet alone with no mounted hero.
            heroViewName = ud.CurrentPet.configId == 540 || ud.CurrentPet.configId == 580 ?
                                 null : ud.GetCurrentHeroView();
        }
        PetData petd = ud.CurrentPet;
        string petViewName = petd == null ? null :
                            PetConfigData.Instance.GetPetViewName(petd.configId,
                                                                  petd.star);
        setHeroSeat(heroViewName, petViewName);

		//当前英雄的装备显示
		GetCurrentHeroEquipInfo(hd);

		PlayerRankManager pr = PlayerRankManager.Instance;

		//段位勋章显示
		rankPortrait.sprite2D = pr.GetRankBadg(ud.pvpPoint);

		DisStarCount (pr.getStarCount(ud.pvpPoint));

		rankPoint.text = ud.pvpPoint.ToString();

		float f;

		// pvpMatchCount returns the match count and writes the percentage into f through the out
		// parameter.
		rankMatchCount.text = pr.pvpMatchCount(out f).ToString ();
        rankMatchPercent.text = f + "%";

		goldCount.text = ud.pvpGoldTotal.ToString();
		diomandCount.text = ud.pvpDiamondTotal.ToString();

		//拥有的宠物和英雄信息显示
		CheckPetIsUnlock(ud.Pets);//检查宠物是否解锁
		CheckHeroIsUnlock(ud.Heroes);//检查英雄是否解锁
	}

	//如果是好友
	public void InitFriend(FriendRelation friendRelation, PVPGroupPlayerInfo pvpGroupPlayerInfo = null)	{
        string playerName;
        int playerLv;
        int charm;
        int playerPvpPoint;
        int pvpRank;
        uint gold;
        uint diamond;
        int face;

        if (friendRelation != null && friendRelation.data != null)
        {
            _friendRelaton = friendRelation;
            UnityEngine.Debug.Log("FriendId:" + friendRelation.data.id);
            FriendData fd = friendRelation.data;
            string heroViewName;
            string petViewName;

            playerName = fd.name;
            playerLv = fd.level;
            charm = fd.charm;
            playerPvpPoint = fd.pvpPoint;
            pvpRank = fd.pvpRank;
            gold = fd.pvpGoldTotal;
            diamond = fd.pvpDiamondTotal;
            int cfgId = fd.hero.configID;
            int petId = fd.pet == null ? -1 : fd.pet.configId;
            int petStar = fd.pet == null ? 0 : fd.pet.star;
            // The player id, cast to int, picks the portrait later through
            // URExtensions.GetPlayerFace.
            face = (int)fd.id;

            var matchCount =
                fd.pvpRecords.GetPVPLadderCount(true);
            if (matchCount == 0)
            {
                rankMatchCount.text = "0";
                rankMatchPercent.text = "0";
            }
            else
            {
                rankMatchCount.text = matchCount.ToString();
                // Win rate is the sum of rankWin over the records divided by the ladder count,
                // truncated; e.g. 7 wins over 20 gives "35%".
                rankMatchPercent.text =
                    ((int)((float)fd.pvpRecords.Sum(r => r.rankWin) / matchCount * 100)).ToString() + "%";
            }

            if (fd.pet == null)
            {
                heroViewName = HeroConfigData.Instance.GetHeroViewName(cfgId, 1);
                petViewName = null;
                setHeroSeat(heroViewName, petViewName);
            }
            else
            {
                petViewName =
                    PetConfigData.Instance.GetOnePetSpecData(petId).GetPetView(petStar);

                heroViewName = petId == 540 || petId == 580 ?
                                 null : HeroConfigData.Instance.GetHeroViewName(cfgId, 1);
                setHeroSeat(heroViewName, petViewName);
            }

            SetEquips(fd.equips, cfgId);

            //拥有的英雄显示
            var ownedHeroList = new List<HeroData>();
            // Other heroes are rebuilt as HeroData carrying only configID and level, which is all
            // CheckHeroIsUnlock matches on and displays.
            foreach (var item in fd.otherHeroes)
            {
                var hd = new HeroData()
                {
                    configID = item.configID,
                    level = item.level
                };
                ownedHeroList.Add(hd);
            }
            CheckHeroIsUnlock(ownedHeroList);

            //拥有的宠物显示
            var ownedPetList = new List<PetData>();
            foreach (var item in fd.otherPets)
            {
                var pd = new PetData()
                {
                    configId = item.configID,
                    level = item.level
                };
                ownedPetList.Add(pd);
            }
            CheckPetIsUnlock(ownedPetList);

            // Overwrites the match count and percentage labels set above, using the sum of each
            // record's rank as the total and two decimals.
            friendWinPercent(_friendRelaton.data.pvpRecords);
        }
        else
        {
            UnityEngine.Debug.Log("PlayerId:" + pvpGroupPlayerInfo.id);
            _pvpGroupPlayerInfo = pvpGroupPlayerInfo;
            string petVeiwName;
            string heroViewName;

            playerName = pvpGroupPlayerInfo.name;
            playerLv = pvpGroupPlayerInfo.level;
            charm = pvpGroupPlayerInfo.charm;
            playerPvpPoint = pvpGroupPlayerInfo.pvpPoint;
            pvpRank = pvpGroupPlayerInfo.pvpRank;
            gold = (uint)pvpGroupPlayerInfo.pvpGoldTotal;
            diamond = (uint)pvpGroupPlayerInfo.pvpDiamondTotal;
            int cfgId = pvpGroupPlayerInfo.heroCfg;
            int petId = pvpGroupPlayerInfo.petCfg;
            int petStar = pvpGroupPlayerInfo.petStar;
            face = (int)pvpGroupPlayerInfo.id;

            int leaderCount =
                pvpGroupPlayerInfo.pvpRecords.GetPVPLadderCount(true);
            if (leaderCount == 0)
            {
                rankMatchCount.text = "0";
                rankMatchPercent.text = "0";
            }
            else
            {
                rankMatchCount.text = leaderCount.ToString();
                rankMatchPercent.text =
                    ((int)((float)pvpGroupPlayerInfo.pvpRecords.Sum(r => r.rankWin) / leaderCount * 100)).ToString() + "%";
            }

            // In this branch a petCfg of -1 means no pet, so only the hero model is built.
            if (petId == -1)
            {
                heroViewName = HeroConfigData.Instance.GetHeroViewName(cfgId, 1);
                petVeiwName = null;
                setHeroSeat(heroViewName, petVeiwName);
            }
            else
            {
                petVeiwName =
                    PetConfigData.Instance.GetOnePetSpecData(petId).GetPetView(petStar);

                heroViewName = petId == 540 || petId == 580 ?
                                 null : HeroConfigData.Instance.GetHeroViewName(cfgId, 1);
                setHeroSeat(heroViewName, petVeiwName);
            }

            SetEquips(pvpGroupPlayerInfo.equips, cfgId);

            //拥有的英雄显示
            var ownedHeroList = new List<HeroData>();
            // unlockedHeros is a flat list of pairs [configID, level, configID, level, ...], e.g.
            // [101, 5, 102, 3] gives two heroes; i+1 is read for each i, so the length must be
            // even.
            for (int i = 0; i < pvpGroupPlayerInfo.unlockedHeros.Count; i += 2)
            {
                ownedHeroList.Add(new HeroData
                {
                    configID = pvpGroupPlayerInfo.unlockedHeros[i],
                    level = pvpGroupPlayerInfo.unlockedHeros[i + 1]
                });
            }
            CheckHeroIsUnlock(ownedHeroList);

            //拥有的宠物显示
            var ownedPetList = new List<PetData>();
            // Same pair layout as unlockedHeros: config id followed by level.
            for (int i = 0; i < pvpGroupPlayerInfo.unlockedPets.Count; i += 2)
            {
                ownedPetList.Add(new PetData
                {
                    configId = pvpGroupPlayerInfo.unlockedPets[i],
                    level = pvpGroupPlayerInfo.unlockedPets[i + 1]
                });
            }
            CheckPetIsUnlock(ownedPetList);
        }

        this.playerName.text = playerName;
        playerLevel.text = (playerLv + 1).ToString();
        playerPortrait.sprite2D = URExtensions.GetPlayerFace(face);
        // The attack value is hidden for other players.
        playerAttackValue.gameObject.SetActive(false);
		goldCount.text = gold.ToString();
		diomandCount.text = diamond.ToString();
		// Relation 1 shows delete and send-heart and hides add; any other relation value, or a
		// group player with no relation, shows only the add button.
		if (friendRelation != null) {
			if(friendRelation.relation == 1) { //friend
				delectFriendBtn.SetActive(true);
				sendHeartBtn.transform.parent.gameObject.SetActive(true);
				addFriendBtn.SetActive(false);
				
				CheckSendHeart(_friendRelaton);
			} else {  //add firend
				delectFriendBtn.SetActive(false);
				sendHeartBtn.transform.parent.gameObject.SetActive(false);
				addFriendBtn.SetActive(true);
				addFriendBtn.BeGray(false);
			}
		} else {
			delectFriendBtn.SetActive(false);
			sendHeartBtn.transform.parent.gameObject.SetActive(false);
			addFriendBtn.SetActive(true);
		}

		int nowGroup = RankGroupConfig.Instance.GetGroup (playerPvpPoint);
        int starPoint = RankGroupConfig.Instance.GetStarPoint(playerPvpPoint);
        int nextUpPoint;

        // In the protected case the panel shows starPoint minus 100 and the badge of the next
        // group (capped so nowGroup+1 is at most 6) and draws no stars; otherwise it shows
        // starPoint, the current group's badge capped at 6, and the star count.
        if (CheckFriendIsProtect(pvpRank,nowGroup, playerPvpPoint,out nextUpPoint))
        {
            rankPoint.text = (starPoint - 100).ToString();
            if (nowGroup > 5)
                nowGroup = 5;
            rankPortrait.sprite2D = SparkSingleton<PreLoadManager>.Instance.
			GetRankBadge((nowGroup+1).ToString());
        }
        else
        {
            rankPoint.text = starPoint.ToString();
            if (nowGroup > 6)
                nowGroup = 6;    
            rankPortrait.sprite2D = SparkSingleton<PreLoadManager>.Instance.
			GetRankBadge(nowGroup.ToString());

            DisStarCount(RankGroupConfig.Instance.GetStarCount(playerPvpPoint));
        }
	}

    //检查好友是否处于保护时段
    private bool CheckFriendIsProtect(int _pvpRank, int _nowGroup, int _pvpPoint, out int nextUpPoint)
    {
        // Rounds up to the next multiple of 500 strictly above the point: 1230 gives 1500 and 1500
        // gives 2000.
        int _nextUpPoint = ((_pvpPoint / 500) + 1) * 500;

        nextUpPoint = _nextUpPoint;

        int _downPoint = RankGroupConfig.Instance.GetStarDown(_pvpPoint);

        // Protected only when the group is below pvpRank and the point lies strictly between the
        // star-down point and that next 500 boundary.
        if (_nowGroup < _pvpRank && _pvpPoint > _downPoint && _pvpPoint < _nextUpPoint)
        {
            return true;
        }
        return false;
    }

	//标记连胜场次
	private void friendWinPercent(List<PvPRecord> pvpRecord) {
		// Labels are reset first, so a null or empty record list, or a zero rank total, shows "0"
		// and "0%".
		rankMatchCount.text = "0";
		rankMatchPercent.text = "0%";

		if(pvpRecord != null && pvpRecord.Count > 0) {
			int win = 0;
			int total = 0;
			for(int i=0;i<pvpRecord.Count;i++) {
				win = win + pvpRecord[i].rankWin;
				total = total + pvpRecord[i].rank;
			}
			
			if (total > 0) {
				rankMatchCount.text = total.ToString();
				
				// Wins and rank are summed over every record; e.g. rankWin 3+2 over rank 5+5 gives
				// total 10 and "50.00%".
				rankMatchPercent.text = ((float)win / (float)total * 100f).ToString("F2")+ "%";
			}
		}
	}
	
	/// <summary>
	/// Builds the full hero grid from the HeroConfigData keys, minus "199": owned heroes first and
	/// then the rest, each group in key order; the header reads owned count over total, e.g.
	/// "5/20".
	/// </summary>
	private void CheckHeroIsUnlock(List<HeroData> ownedHeroList)	{
        List<string> allHeros = HeroConfigData.Instance.Keys.ToList();
        allHeros.Remove(199.ToString());

        List<HeroData> unlockedList = new List<HeroData>();
        List<HeroData> lockedList = new List<HeroData>();

        for (int i = 0; i < allHeros.Count; i++)
        {
            // Keys must parse as integers; when the owned list holds duplicates, only the first
            // match is used.
            HeroData hd = ownedHeroList.FirstOrDefault(h => h.configID == int.Parse(allHeros[i]));

            if (hd != null)
            {
                // Sets the flag on the caller's object itself; for InitSelf these are the
                // UserData.Heroes entries.
                hd.unlocked = true;
                unlockedList.Add(hd);
            }
            else
            {
                hd = new HeroData
                {
                    configID = int.Parse(allHeros[i]),
                    unlocked = false
                };
                lockedList.Add(hd);
            }
        }
        unlockedList.AddRange(lockedList);

		heroCount.text = ownedHeroList.Count + "/" + allHeros.Count;

        for (int i = 0; i < unlockedList.Count; i++)
        {
            // Each entry clones the shared head prefab, which must have "level", "unGet" and "img"
            // children.
            GameObject gm = heroHeadPrefarb.Clone();

            //等级显示
            if (unlockedList[i].unlocked)
            {
                gm.transform.FindChild("level").GetComponent<UILabel>().text =
                    "Lv." + unlockedList[i].level.ToString();
            }
            else
            {
                gm.transform.FindChild("level").gameObject.SetActive(false);
                gm.transform.FindChild("unGet").gameObject.SetActive(true);
            }

            //头像显示
            GameObject headImg = gm.FindChild("img");
			string heroViewName =  HeroConfigData.Instance.GetHeroViewName(unlockedList[i].configID, 1);
			headImg.GetComponent<UI2DSprite>().sprite2D = SparkSingleton<PreLoadManager>.Instance.GetHeroSmallIcon(heroViewName);
			
			
            //挂载距离;
            gm.setParent(heroGrid.transform, 1f);
        }
        //排序
        heroGrid.repositionNow = true;
    }
	
	/// <summary>
	/// Same layout as CheckHeroIsUnlock, but for pets from PetConfigData; the icon name depends on
	/// the pet's star as well as its config id.
	/// </summary>
	private void CheckPetIsUnlock(List<PetData> ownedPetList)	{
        //拥有宠物列表（可根据配置数据判断）
        List<string> allPets = PetConfigData.Instance.Keys.ToList();
        allPets.Remove(580.ToString()); //宠物中的女巫不需要

        List<PetData> unlockedList = new List<PetData>();
        List<PetData> lockedList = new List<PetData>();

        for (int i = 0; i < allPets.Count; i++)
        {
            PetData pd = ownedPetList.FirstOrDefault(h => h.configId == int.Parse(allPets[i]));
            //已解锁的宠物
            if (pd != null)
            {
                pd.unlocked = true;
                unlockedList.Add(pd);
            }
            else
            {
                pd = new PetData
                {
                    configId = int.Parse(allPets[i]),
                    unlocked = false
                };
                lockedList.Add(pd);
            }
        }
        unlockedList.AddRange(lockedList);

		petCount.text = ownedPetList.Count + "/" + allPets.Count;

        for (int i = 0; i < unlockedList.Count; i++)
        {
            GameObject gm = heroHeadPrefarb.Clone();

            //等级显示
            if (unlockedList[i].unlocked)
            {
                gm.transform.FindChild("level").GetComponent<UILabel>().text =
                    "Lv." + unlockedList[i].level.ToString();
            }
            else
            {
                gm.transform.FindChild("level").gameObject.SetActive(false);
                gm.transform.FindChild("unGet").gameObject.SetActive(true);
            }

            //头像
            GameObject headImg = gm.FindChild("img");
			string petViewName = PetConfigData.Instance.GetPetViewName(unlockedList[i].configId, unlockedList[i].star);
			
			headImg.GetComponent<UI2DSprite>().sprite2D = SparkSingleton<PreLoadManager>.Instance.GetPetIcon(petViewName);
			
            //挂载距离
            gm.setParent(petGrid.transform, 1f);
        }
        //排序
        petGrid.repositionNow = true;
    }
	

	//显示星星
	private void DisStarCount(int starCount)
	{
		// Only activates entries 0 to starCount-1; entries beyond that keep whatever state they
		// had.
		for(int i =0;i<starCount;i++)
		{
			star[i].SetActive(true);
		}
    }
	
	private void GetCurrentHeroEquipInfo(HeroData hd)
	{
        // Equip ids by slot, where -1 means an empty slot; the loop runs over equipList.Length, so
        // equipList must have no more than these four entries.
        List<int> equips = new List<int> { hd.equip0, hd.equip1, hd.equip2, hd.equip3 };
		
		for (int i = 0; i < equipList.Length; i++)
		{
			//将装备的part与实例数组里面的装备索引对应
			if (equips[i] != -1) {
                EquipData ed = UserData.Instance.GetEquipData(equips[i]);
				equipList [i].Init (ed);
				equipList [i].GetComponent<BoxCollider> ().enabled = true;
				equipList [i].IsShowBtns = false;
				equipList [i].ImgPlus.gameObject.SetActive (false);
			} else {
				equipList[i].Init(null);
				// Empty slots are cleared and their collider is disabled so they cannot be tapped.
				equipList[i].GetComponent<BoxCollider>().enabled = false;
				equipList[i].IsShowBtns = false;
			}
		}
	}
	
	//设置当前英雄和宠物坐信
	private void setHeroSeat(string heroViewName, string petViewName)
	{
		//英雄
		if (petViewName == null && heroViewName != null) {
			// Hero only: loads the character prefab by view name from Resources and parents it at
			// scale 1.
			GameObject clone = (Resources.Load("Client/Character/View/" +  heroViewName) as GameObject).Clone();
			
			clone.setParent(currentHeroPoint, 1f);
			
			clone.transform.ShowGameObject("Character");
		} else {
			//宠物
			GameObject clone = (Resources.Load("Client/Pet/" +  petViewName) as GameObject).Clone();
			
			clone.setParent(currentHeroPoint, 1f);
			
			// Pet case: the pet plays "standby", and when a hero view is given the hero is
			// parented under the pet's "HeroSeat" descendant and plays "Mount".
			clone.GetComponentInChildren<Animator>().Play("standby");
			
			if (heroViewName != null) {
				GameObject hesetObject = clone.FindDescendant("HeroSeat");
				
				var heroPrefab = Resources.Load("Client/Character/View/" +  heroViewName) as GameObject;
				
				GameObject heroClone = heroPrefab.Clone();
				
				heroClone.setParent(hesetObject.transform, 1f);
				
				heroClone.GetComponentInChildren<Animator>().Play("Mount");
			}
			
			clone.transform.ShowGameObject("Character");
		}
	}

    #region Button event

    //添加好友
    public void BtnAddFriendClicked()
    {
        // The request targets the group player's id when one is set, otherwise the friend's id; on
        // success a confirmation popup appears and the button is grayed.
        StartCoroutine(URTCPClient.Instance.addFriend(_pvpGroupPlayerInfo != null ? _pvpGroupPlayerInfo.id : _friendRelaton.data.id, (bool suc, CommonResult result) =>
        {
            if (suc)
            {
                CommonMenuLogic cml =
                    SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu", true);
                cml.setText("好友申请已发送");
                addFriendBtn.BeGray(false);
                if (BtnClickedAction != null)
                {
                    BtnClickedAction("AddFriend");
                }
            }
            else
            {
                CommonMenuLogic cml =
                    SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu", true);
                cml.setText("网络异常，请重试");
            }
        }));
    }

    //删除好友
    public void BtnDeleteClicked()
    {
        // Opens a confirm dialog; SureToDelete receives the user's choice.
        CommonChooseMenu ccm =
            SparkSingleton<UIManager>.Instance.popMenu<CommonChooseMenu>("CommonChooseMenu", true);

        ccm.setContent("你确定要删除" + _friendRelaton.data.name + "吗?");

        ccm.callback = SureToDelete;
    }

    //赠送体力
    public void BtnSendHpClicked()
    {
        //发送体力
        StartCoroutine(URTCPClient.Instance.sendHeart(_friendRelaton.data.id, (bool suc, CommonResult result) =>
        {
            // The reply is judged by result.Success; on success the local relation's last_send
            // becomes the start of the next client-time day (a send at 15:00 unlocks at the
            // following midnight) and the countdown starts.
            if (result.Success)
            {
                sendHeartBtn.BeGray(false);
                FriendRelation fr = UserDataExt.GetFriendRelation(_friendRelaton.data.id);
                fr.last_send = ClientTime.Now.AddDays(1).Date.toUnixtimestamp();
                StartCoroutine(NextSendHeartTime(fr.last_send));
                if (BtnClickedAction != null)
                {
                    BtnClickedAction("SendHp");
                }
                // Tells listeners of FriendRankItem.EVENT_SENT_HP that a heart was sent.
                this.PostEvent(FriendRankItem.EVENT_SENT_HP, FriendRankItem.EVENT_SENT_HP, 1);
            }
            else
            {
                SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
            }
        }));
    }

    private void OnBtnRenameClicked(GameObject btn)
    {
        RenameConfirmMenuLogic rcml =
                        SparkSingleton<UIManager>.Instance.popMenu<RenameConfirmMenuLogic>("RenameConfirmMenu", true);

        // After a rename, the name label is reloaded from UserData.
        rcml.OnNameChanged = this.NameChanged;
    }

    void NameChanged()
    {
        playerName.text = UserData.Instance.name;
    }

    //关闭
    public void BtnCloseClicked()
    {
        //还原UpperBar
        UpperBarLogic.Instance.hideMe(false);
        unpopMe();
    }

    //确认删除
    void SureToDelete(bool sure)
    {
        if (sure)
        {
            StartCoroutine(URTCPClient.Instance.removeFriend(_friendRelaton.data.id,
                (bool suc, CommonResult result) =>
                {
                    if (result.Success)
                    {
                        // The relation is marked 2 and dropped from the local friend list; the
                        // panel closes only when OK is pressed on the confirmation popup.
                        _friendRelaton.relation = 2;
                        UserData.Instance.friendList.list.Remove(_friendRelaton);
                       CommonMenuLogic cml =
                            SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu", true);
                        cml.setText("好友已删除!");
                        cml.onOKClicked = () =>
                        {
                            if (BtnClickedAction != null)
                            {
                                BtnClickedAction("Delete");
                            }

                            //还原UpperBar
                            UpperBarLogic.Instance.hideMe(false);
                            this.unpopMe();
                        };
                       
                    }
                    else
                    {
                         SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message);
                    }
                }));
        }
    }

    //检查是否可以赠送
    private void CheckSendHeart(FriendRelation fl)
    {
        // last_send holds the earliest Unix time of the next send: at or past it the button is
        // enabled, otherwise it is grayed and the countdown runs.
        if (ClientTime.Now.toUnixtimestamp() >= fl.last_send)
        {
            sendHeartBtn.BeColours();
        }
        else
        {
            sendHeartBtn.BeGray(false);
            StartCoroutine(
                NextSendHeartTime(fl.last_send)
          );
        }
    }

    /// <summary>
    /// Shows the countdown label's parent while the current time is before nextTime, refreshing the
    /// label each pass, then re-enables the button and hides the label; the coroutine ends at once
    /// if no label is assigned.
    /// </summary>
    IEnumerator NextSendHeartTime(int nextTime)
    {
		if (sendHeartTimeLabel == null) {
			yield break;
		}

		sendHeartTimeLabel.transform.parent.gameObject.SetActive(true);

        while (ClientTime.Now.toUnixtimestamp() < nextTime)
        {
            sendHeartTimeLabel.text = ConvertToTimeString(nextTime - ClientTime.Now.toUnixtimestamp());
            // Each wait lasts the current millisecond over 1000 seconds, e.g. 0.25 s at x.250.
            yield return new WaitForSeconds(ClientTime.Now.Millisecond % 1000 / 1000f);
        }
        sendHeartBtn.BeColours();
		sendHeartTimeLabel.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Formats seconds as HH:MM:SS, e.g. 3725 gives "01:02:05"; hours are not wrapped, so 90000
    /// gives "25:00:00".
    /// </summary>
    private string ConvertToTimeString(int left)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append((left / 3600).ToString().PadLeft(2, '0'));
        sb.Append(":");
        sb.Append((left % 3600 / 60).ToString().PadLeft(2, '0'));
        sb.Append(":");
        sb.Append((left % 3600 % 60).ToString().PadLeft(2, '0'));
        return sb.ToString();
    }

    // Show hero's equip in detial page.
    void SetEquips(List<EquipData> equips, int heroCfgId)
	{
		// With no equipment it logs and returns, leaving every slot as it was.
		if(equips == null || equips.Count == 0)
		{
            Spark.SparkLog.Log("好友当前英雄没有穿装备");
			return;
		}
		foreach (EquipData t in equips)
		{
            // The part from EquipConfig is used directly as the equipList index; slots that get no
            // equipment keep their earlier state.
            int part = EquipConfig.Instance.get(t.equip).part;

            equipList[part].ImgPlus.gameObject.SetActive(false);
            equipList[part].Init(t);
            equipList[part].GetComponent<BoxCollider>().enabled = true;
            equipList[part].IsShowBtns = false;
        }
	}

    #endregion

    /// <summary>
    /// Dispatches on the clicked GameObject's name; "close" does nothing here, while "UserImg"
    /// opens the portrait picker and the arrows scroll the owned-item grids.
    /// </summary>
    public override void OnClick (GameObject btn)
	{
		base.OnClick (btn);
		
		switch(btn.name)
		{
		case "close":
			break;
		case "UserImg":
            SparkSingleton<UIManager>.Instance.popMenu<SelectUserImgBar>("SelectUserImg", true);
			break;
			//非装备的向左;
		case "imgLeft":
			OnScrollViewLeftClicked(btn);
			break;
			//非装备的向右;
		case "imgRight":
			OnScrollViewRightClicked(btn);
			break;
		}
		
	}

	//非装备的view的向左点击;
	void OnScrollViewLeftClicked(GameObject btn)
	{
		// The arrow button is expected two levels below an object that contains both the scroll
		// view and its grid.
		GameObject go = btn.transform.parent.gameObject;
		GameObject goTemp = go.transform.parent.gameObject;
		
		UIScrollView uiScrollView = goTemp.GetComponentInChildren<UIScrollView>();
		
		UIGrid grid = uiScrollView.transform.GetComponentInChildren<UIGrid>();
		
		float readSizeX = uiScrollView.panel.GetViewSize().x;
		
		List<Transform> childTransList = grid.GetChildList();
		
		// Counts the cells that can scroll out of view: children minus visible cells, rounded by
		// Convert.ToInt16; e.g. 12 children, width 500 and cell 100 give 7.
		int count = grid.GetChildList().Count - System.Convert.ToInt16(readSizeX/grid.cellWidth);
		
		float currOffsetX = uiScrollView.panel.clipOffset.x;
		
		float val = 15;
		
		Vector3 moveToPos;
		
		moveToPos = new Vector3();
		
		// Steps one cell left unless that would pass count*cellWidth - 15; e.g. offset 650 with
		// cell 100 and count 7 moves only 35 instead of 100.
		if((currOffsetX+grid.cellWidth) < (count*grid.cellWidth - val))
		{
			moveToPos = uiScrollView.transform.localPosition+new Vector3(-1*grid.cellWidth,0,0);
		}
		else
		{
			moveToPos = uiScrollView.transform.localPosition+new Vector3(-1*(count*grid.cellWidth - val-currOffsetX),0,0);
		}
		
		// SpringPanel animates the scroll view to the target position with strength 10.
		SpringPanel.Begin(uiScrollView.gameObject, moveToPos, 10);
	}
	
	//非装备的view的向右点击;
	void OnScrollViewRightClicked(GameObject btn)
	{
		GameObject go = btn.transform.parent.gameObject;
		GameObject goTemp = go.transform.parent.gameObject;
		
		UIScrollView uiScrollView = goTemp.GetComponentInChildren<UIScrollView>();
		
		UIGrid grid = uiScrollView.transform.GetComponentInChildren<UIGrid>();
		
		float val = -11;
		
		float currOffsetX = uiScrollView.panel.clipOffset.x;
		
		Vector3 moveToPos;
		
		moveToPos = new Vector3();
		
		// Steps one cell right but stops the clip offset at -11; e.g. offset 50 with cell 100
		// moves 61 rather than 100.
		if((currOffsetX - grid.cellWidth) < val)
		{	
			
			moveToPos = uiScrollView.transform.localPosition + new Vector3(1*(currOffsetX -val),0,0);
		}
		else
		{
			moveToPos = uiScrollView.transform.localPosition + new Vector3(1*grid.cellWidth,0,0);
		}
		
		SpringPanel.Begin(uiScrollView.gameObject, moveToPos, 10);
	}
	
	public override void OnMenuFocusChange (bool _isCurrentFocus)
	{
		base.OnMenuFocusChange (_isCurrentFocus);
		
		if (_isCurrentFocus)
		{
            // On regaining focus the portrait is reloaded from UserConfig, so a choice made in
            // SelectUserImg appears.
            playerPortrait.sprite2D = UserConfig.Instance.GetUserImg();
        }
	}
}
