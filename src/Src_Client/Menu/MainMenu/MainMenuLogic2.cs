/*
 * Runs the main menu screen. On start it sets the rank badge, trail icon, sign-in badge and growth
 * button, plays a fade-in that fills the user panel, and runs a startup coroutine that shows the
 * level-up, new-function and guide prompts one after another. The rank tabs are wired only once
 * PlayerRankManager's friend list exists, and selecting a tab rebuilds both the long and the short
 * rank grids. Clicks are routed by GameObject name; most of them push "MainMenu" onto the back
 * log, open another menu and close this one. The flags isStartupChecking and canCallArrow keep
 * guides and panel tweens from overlapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using System;

/// <summary>
/// 主菜单
/// </summary>
public class MainMenuLogic2 : URMenuBase
{

    public UIScrollView scrollView;
    public UIScrollView scrollViewShort;

    public DialogLogic dialog;
    /// <summary>
    /// Taken from scrollView in onStart; autoScroll uses it to bring the player's own row into
    /// view.
    /// </summary>
    UIScrollTargetPos uiScrollTarget;
    /// <summary>
    /// 组队排名
    /// </summary>
    public GameObject groupRankPrefarb;
    /// <summary>
    /// 好友排名
    /// </summary>
    public GameObject friendRankPrefarb;
    /// <summary>
    /// 世界排名
    /// </summary>
    public GameObject worldRankPrefarb;
    public GameObject m_rankShortItem;
    public GameObject m_rankLong;

    public UIGrid rankGrid;
    public UIGrid rankGridShort;

    public UI2DSprite rankIcon;
    public GameObject BtnDaliyCheck;
    public UILabel signCount;

    private int tmpLoop;
    public List<UIToggle> rankTab;

    public GameObject GrowTaskBtn;

    public UILabel userId;
    public UILabel userTeamLevel;
    public UISlider userExp;
    public UI2DSprite userImg;
    public UILabel userPercent;
    public UILabel m_UserAttackValue;
    List<FriendData> friendList = new List<FriendData>();

    public UI2DSprite TrailBtnIcon;

    public GameObject shopBar;
    public GameObject m_rankMask;
  
    /// <summary>
    /// When this is null or returns true, onStart runs startupCheck; returning false skips all
    /// startup prompts.
    /// </summary>
    public Func<bool> BeforeStartupCheck;

    public GameObject arrowBtn;

    /// <summary>
    /// True for the whole of startupCheck; PopWeakGuide returns early while it is set, so weak
    /// guides don't stack over the startup prompts.
    /// </summary>
    bool isStartupChecking;
    bool isGrowthGuideing;
    /// <summary>
    /// Index of the last rank tab built. It starts at 0, so the selection of tab 1 in setRank
    /// differs from it and triggers the first build.
    /// </summary>
    int CurrentType = 0;
    /// <summary>
    /// False while the shop bar is unfolded. Any click folds the bar and sets this to true; btnShop
    /// then unfolds it again.
    /// </summary>
    bool closeBar = false;
	/// <summary>
	/// Cleared when the long rank panel starts opening and set again only after both of its tweens
	/// finish, so neither the arrow nor the mask can start a transition mid-animation.
	/// </summary>
	bool canCallArrow = true;

    static Dictionary<string, int> addTimesRequest;
    static Action<bool> addTimesResponse;

    public override void onStart()
    {
        base.onStart();
        // The mask is shown by ShowRankLong and hidden by ShowRankShort; it starts hidden to match
        // the collapsed panel.
        m_rankMask.SetActive(false);
        SparkSingleton<ClientBattleManager>.Instance.IsPVE = true;
        this.StartSparkCoroutine(StartFadeIn);
        SetTrailBtn();

        SetFixSignButton();

        ActiveGrowthBtn();

        uiScrollTarget = scrollView.GetComponent<UIScrollTargetPos>();

        // Negative PvP points are clamped before the badge lookup, e.g. -20 becomes 0.
        int value=UserData.Instance.pvpPoint;
        if(value <= 0)
            value = 0;
		rankIcon.sprite2D = PlayerRankManager.Instance.GetRankBadg (value);

        if (BeforeStartupCheck == null || BeforeStartupCheck())
            StartCoroutine(startupCheck());
        // setRank waits for the friend list before wiring the tabs, so it must run as a coroutine
        // and not inline.
        StartCoroutine(setRank());
        SparkNotification.Instance.AddListener(this,ExpManager.EVENT_ON_LEVEL_UP);
        SparkSingleton<UIManager>.Instance.unpopMenu<KnapsackMenuLogic>();
        

    }

    public void onLevelUp()
    {
        SetUserInfo();
    }

    private IEnumerator startupCheck()
    {
        isStartupChecking = true;
        // Each step yields until the previous prompt's coroutine ends, so the prompts appear
        // strictly in sequence.
        yield return StartCoroutine(CheckNewFunction());


        //exprience level up
        yield return StartCoroutine(ExpManager.Instance.CheckAndPopLevelUpMenu(0));

        //解锁Buff
        if (UserData.Instance.level + 1 == 11)
        {
            yield return StartCoroutine(SparkSingleton<NewFunctionManager>.Instance.ActiveDoubelProp());
        }
        int count = SparkSingleton<DailyTaskManager>.Instance.GetCompleteTask().Count;
        if (count == 1 && UserData.Instance.level < 5)
        {
            SparkSingleton<GuideManagerEx>.Instance.ActiveGuide(GuideManagerEx.GuideId.ID2220);
        }
        // Matches internal level 17 or 18 only.
        if (UserData.Instance.level + 1 >= 18 && UserData.Instance.level <= 18)
        {
            if (SparkSingleton<GuideManagerEx>.Instance.ActiveGuide(GuideManagerEx.GuideId.ID2223))
            {
                RMDEMO_Client.Instance.IsFirstTime = true;
                StartCoroutine(PlayerRankManager.Instance.GetGroupRankingList());
            }
        }
        if (UserData.Instance.level == 13)
        {
            SparkSingleton<GuideManagerEx>.Instance.ActiveGuide(GuideManagerEx.GuideId.ID2258);
        }

        // Cleared before PopWeakGuide, otherwise that call would return immediately.
        isStartupChecking = false;
        PopWeakGuide();
    }

    /// <summary>
    /// Reruns the whole prompt sequence from the start.
    /// </summary>
    public void ReStartCheck()
    {
        StartCoroutine(startupCheck());
    }

    /// <summary>
    /// Defers PopWeakGuide by one frame.
    /// </summary>
    IEnumerator dealayPopWeakGuide()
    {
        yield return null;
        PopWeakGuide();
    }
    public void PopWeakGuide()
    {
        if (isStartupChecking)
        {
            return;
        }

        int hasHero = 0;

        // A growthTask below 15 (e.g. 3) activates guide ID2319 without saving its progress and
        // returns.
        int value = UserData.Instance.growthTask;
        if (value < 15)
        {
            SparkSingleton<GuideManagerEx>.Instance.ActiveDonotSaveGuide(GuideManagerEx.GuideId.ID2319);
            return;
        }
        else if (value == 1 || value == 2 || value == 4 || value == 5 || value == 6) //已解锁坐骑未穿戴
        {
            if (hasHero >= 1)
            {
                SparkSingleton<GuideManagerEx>.Instance.ActiveDonotSaveGuide(GuideManagerEx.GuideId.ID2300);
            }

        }
        else if ( value == 10)//坐骑进阶1次
        {
            if (hasHero>=1)
            {
                SparkSingleton<GuideManagerEx>.Instance.ActiveDonotSaveGuide(GuideManagerEx.GuideId.ID2313);
            }
        }
    }


    private IEnumerator CheckNewFunction()
    {
        // Each ActiveNewFun coroutine is started on the manager and yielded, so startupCheck waits
        // for it to finish.
        var manger = SparkSingleton<NewFunctionManager>.Instance;
        var userLevel = UserData.Instance.level + 1;

        if (UserData.Instance.level == 13)
        {
            yield return manger.StartCoroutine(manger.ActiveNewFun(NewFunctionManager.FunId.ID5));
        }
        else if (UserData.Instance.level == 15)
        {
            yield return manger.StartCoroutine(manger.ActiveNewFun(NewFunctionManager.FunId.ID9));
        }
    }

    private void SetUserInfo()
    {
        UserData user = UserData.Instance;
        userId.text = user.name;
        userTeamLevel.text = (user.level + 1).ToString();

        // Progress within the current level is total exp minus the value GetExp returns for the
        // previous level index, divided by the level-up requirement. For example, exp 1500, GetExp
        // 1000 and GetLevelUpExp 2000 give a slider value of 0.25.
        int expCurrnLevel = user.exp - AccountLevelConfig.Instance.GetExp(user.level - 1);
        int expNextLevel = AccountLevelConfig.Instance.GetLevelUpExp(user.level);
        m_UserAttackValue.text = SparkSingleton<UserAttrManager>.Instance.UserAttack.ToString();
        userExp.value = (float)expCurrnLevel / (float)expNextLevel;
        // Below 10% one decimal is shown (0.053 shows "5.3%"); otherwise the percent is truncated
        // to an integer (0.257 shows "25%").
        if (userExp.value < 0.1f)
        {
            userPercent.text = (userExp.value * 100).ToString("f1") + "%";
        }
        else
        {
            userPercent.text = ((int)(userExp.value * 100)) + "%";
        }

    }

    void SetTrailBtn()
    {
        // A tail of -1 leaves the icon as it is. The useDefault flag filled by GetItemSprite is
        // not read afterwards.
        if (UserData.Instance.tail != -1)
        {
            bool useDefault = false;
            TrailBtnIcon.sprite2D = ItemConfig.Instance.GetItemSprite(UserData.Instance.tail.ToString(), ref useDefault);
        }

    }

    void ActiveGrowthBtn()
    {
        GrowTaskBtn.SetActive(true);
    }

	IEnumerator setRank(){

		// Polls once per frame until PlayerRankManager has a friend list.
		while(PlayerRankManager.Instance.friendList == null)
			yield return null;
		
		foreach (UIToggle t in rankTab)
		{
			// EventDelegate binds onRankToggle by method-name string, so renaming that method
			// breaks the tabs.
			EventDelegate ed = new EventDelegate(this, "onRankToggle");
			t.onChange.Add(ed);
		}
		// Selecting tab 1 fires onChange, which builds the friend lists through onRankToggle.
		rankTab[1].value = true;
	}


    /// <summary>
    /// Only empties the long grid; no rows are added for this tab.
    /// </summary>
    private void setKingRankList()
    {
        clearRankList();
    }


    /// <summary>
    /// Each short item shows the position i + 1 and a face icon. The player's own entry uses icon
    /// "0", and every other entry uses a random index from 0 to 8, since the int max of
    /// Random.Range is exclusive.
    /// </summary>
    private void setFriendRankListShort()
    {
        clearRankListShort();

        if (PlayerRankManager.Instance.friendList == null)
            return;
        for (int i = 0; i < PlayerRankManager.Instance.friendList.Count; ++i)
        {

           
            var Trans = SparkExtensions.Clone(m_rankShortItem); 
            Trans.SetActive(true);
            var Uis = Trans.GetComponent<UIShowRankItemShort>();
            Trans.setParent(rankGridShort.transform);
            // The scale is reset to one after reparenting under the grid.
            Uis.cachedTransform.localScale = Vector3.one;
            int index=UnityEngine.Random.Range(0, 9);
            var icon = PlayerRankManager.Instance.friendList[i].id == UserData.Instance.id ? SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon("0") : SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon(index.ToString());
            Uis.SetValue(i + 1,icon);
        }
        rankGridShort.Reposition();
    }

    /// <summary>
    /// Rebuilds the long friend grid and scrolls to the player's row. If the player isn't in the
    /// list, myRank stays 0 and the view scrolls to the top.
    /// </summary>
    public void setFriendRankList()
    {
        clearRankList();

        if (PlayerRankManager.Instance.friendList == null)
            return;
        int myRank = 0;
        for (int i = 0; i < PlayerRankManager.Instance.friendList.Count; ++i)
        {

            GameObject go = SparkExtensions.Clone(friendRankPrefarb);
            go.SetActive(true);
            // If the row component is missing or setRankInfo throws, the clone is destroyed
            // instead of being left half-built under the grid.
            try
            {
                FriendRankItem friendItem = go.GetComponent<FriendRankItem>();
                friendItem.setRankInfo(PlayerRankManager.Instance.friendList[i], i);

                if (PlayerRankManager.Instance.friendList[i].id == UserData.Instance.id)
                {
                    myRank = i;
                }

                go.setParent(rankGrid.transform);
            }
            catch (Exception)
            {
                Destroy(go);
            }
        }

        StartCoroutine(autoScroll(myRank));
        // repositionNow defers the layout to the grid's own update instead of laying out at once.
        rankGrid.repositionNow = true;
        // The template prefab is hidden so that only the clones remain visible.
        friendRankPrefarb.SetActive(false);

    }


    void setGroupRankListShort()
    {
        clearRankListShort();
        // Short group list needs displayed team level 18 or more and a non-null member list;
        // otherwise the short grid stays empty.
        if (UserData.Instance.level + 1 < 18)
            return;

        if (PlayerRankManager.rankGroupList.members == null)
            return;

        for (int i = 0; i < PlayerRankManager.rankGroupList.members.Count; ++i)
        {

           
            var Trans = SparkExtensions.Clone(m_rankShortItem); 
            Trans.SetActive(true);
            var Uis = Trans.GetComponent<UIShowRankItemShort>();
            Trans.setParent(rankGridShort.transform);
            Uis.cachedTransform.localScale = Vector3.one;
            int index=UnityEngine.Random.Range(0, 9);
            var icon = PlayerRankManager.rankGroupList.members[i].id == UserData.Instance.id ? SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon("0") : SparkSingleton<PreLoadManager>.Instance.GetPlayerFaceIcon(index.ToString());
            Uis.SetValue(i + 1,icon);
        }
        rankGridShort.Reposition();
    }

    /// <summary>
    /// Rebuilds the long ladder grid. As with the friend list, the view scrolls to the player's
    /// position, or to 0 if the player isn't listed.
    /// </summary>
    void setGroupRankList()
    {
        clearRankList();

        if (UserData.Instance.level + 1 < 18)
        {
            Debug.Log("天梯未开启");
            return;
        }

        int myRank = 0;
        // The template is activated so its clones start active, then it is hidden again at the
        // end.
        groupRankPrefarb.SetActive(true);
        for (int i = 0; i < PlayerRankManager.rankGroupList.members.Count; ++i)
        {
            GameObject go = SparkExtensions.Clone(groupRankPrefarb);
            ladderRankItem rankItem = go.GetComponent<ladderRankItem>();
            // The player's own row is built from local UserData, so it shows the current hero, pet
            // and PvP values rather than the list entry's.
            if (PlayerRankManager.rankGroupList.members[i].id == UserData.Instance.id)
            {
                myRank = i;
                UserData user = UserData.Instance;
                PVPGroupPlayerInfo info = new PVPGroupPlayerInfo()
                {
                    name = user.name,
                    id = (uint)user.id,
                    pvpRank = user.pvpRank,
                    pvpPoint = user.pvpPoint,
                    heroCfg = user.CurrentHero.configID,
                    heroLv = user.CurrentHero.level,
                    level = user.level,
                    petCfg = user.CurrentPet.configId,
                    petLv = user.CurrentPet.level,

                };
                rankItem.setRankInfo(info, i);
            }
            else
            {
                rankItem.setRankInfo(PlayerRankManager.rankGroupList.members[i], i);
            }
            go.setParent(rankGrid.transform);
        }

        StartCoroutine(autoScroll(myRank));
        rankGrid.repositionNow = true;
        groupRankPrefarb.SetActive(false);
    }

    IEnumerator autoScroll(int index)
    {
        // Waits one frame so the grid has placed its rows before scrolling to an index.
        yield return null;
        uiScrollTarget.ScrollerTargetPos(index);
    }

    private void clearRankList()
    {
        // The count is read once before the loop. Destroy takes effect at the end of the frame, so
        // the children stay in place while the loop indexes them.
        int count = rankGrid.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform child = rankGrid.transform.GetChild(i);
            rankGrid.RemoveChild(child);
            GameObject.Destroy(child.gameObject);
        }
    }

    private void clearRankListShort()
    {
        int count = rankGridShort.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform child = rankGridShort.transform.GetChild(i);
            rankGridShort.RemoveChild(child);
            GameObject.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Maps the active toggle of group 1 to its position in rankTab: 0 is the group ladder, 1 is
    /// friends, 2 is the remaining tab. onChange fires on every toggle that changes, so the early
    /// return stops a repeat rebuild for the same tab.
    /// </summary>
    public void onRankToggle()
    {
        int index = rankTab.IndexOf(UIToggle.GetActiveToggle(1));
        if (CurrentType == index)
            return;


        CurrentType = index;
        switch (index)
        {
            case 0:
                setGroupRankList();
                setGroupRankListShort();
                break;
            case 1:
                setFriendRankList();
                setFriendRankListShort();
                break;
            case 2:
                setKingRankList();
                clearRankListShort();
                break;
        }
    }
    



    private IEnumerator StartFadeIn()
    {
        // Plays FadeIn one frame after start and fills the user panel one frame later. The
        // coroutine then waits until the animation ends.
        yield return null;

        Animator animator = GetComponent<Animator>();
        animator.Play("FadeIn");

        yield return null;
        SetUserInfo();
        yield return new WaitForAnimation(animator);
    }

    public override void OnClick(GameObject btn)
    {
        // Clicks are ignored while clicks are disabled or the menu is fading out.
        if (!OnClickEnable)
            return;

        if (isFadeOut)
            return;

        base.OnClick(btn);
        // Any click folds an unfolded shop bar first. A btnShop click then unfolds it again in the
        // switch below.
        if (closeBar == false)
        {

            shopBar.GetComponent<Animator>().Play("ShopUnfold_2");
            closeBar = true;
        }
       

        // Routing is by GameObject name, so button names in the scene must match these strings
        // exactly.
        switch (btn.name)
        {
            case "btnPVE":
                dialog.gameObject.SetActive(false);
                UpperBarLogic.Instance.addBackLog("MainMenu");
                SparkSingleton<UIManager>.Instance.popMenu("LevelSelectMenu", true);
                dialog.HideDialog();
                unpopMe();
                break;
            case "btnLadder":

                // The ladder opens at displayed team level 18; bounty and brawl below check
                // internal levels 13 and 15 (displayed 14 and 16).
                if (UserData.Instance.level + 1 < 18)
                {
                    SparkSingleton<UIManager>.Instance.PopCommonMenu("队伍等级提升后开放");
                    return;
                }
                SparkSingleton<UIManager>.Instance.popMenu("SeasonTaskMenu", true);
                UpperBarLogic.Instance.addBackLog("MainMenu");
                unpopMe();
                break;
            case "btnBounty":
                if (UserData.Instance.level < 13)
                {
                    SparkSingleton<UIManager>.Instance.PopCommonMenu("队伍等级提升后开放");
                    return;
                }
                SparkSingleton<UIManager>.Instance.popMenu("GoldCupSubMenu", true);
                UpperBarLogic.Instance.addBackLog("MainMenu");
                unpopMe();
                break;
            case "btnBraw":
                if (UserData.Instance.level < 15)
                {
                    SparkSingleton<UIManager>.Instance.PopCommonMenu("队伍等级提升后开放");
                    return;
                }
                UpperBarLogic.Instance.addBackLog("MainMenu");
                SparkSingleton<UIManager>.Instance.popMenu("FightingMenu", true);
                unpopMe();
                break;
            case "btnTask":
                SparkSingleton<UIManager>.Instance.popMenu("TaskMenu", true);
                break;
            case "btnCharacter":
                dialog.gameObject.SetActive(false);
                PopHeroMenu();
                break;
            case "btnMounts":
                dialog.gameObject.SetActive(false);
                PopPetMenu();
                break;
            case "personalInfo":
               PlayerInfomationLogic temp=SparkSingleton<UIManager>.Instance.popMenu<PlayerInfomationLogic>("PlayerMenu",true);
               temp.InitSelf();
                break;
            case "btnProp":
                dialog.gameObject.SetActive(false);
                PopPropMenu();
                break;
            case "btnShop":
                if (closeBar == true)
                {
                    shopBar.SetActive(true);
                    shopBar.GetComponent<Animator>().Play("ShopUnfold");
                    closeBar = false;
                }
              

                break;
            case "btnSeasonShop":
                dialog.gameObject.SetActive(false);
                UpperBarLogic.Instance.addBackLog("MainMenu");
                unpopMe();
                SparkSingleton<UIManager>.Instance.popMenu("LadderShopMenu", true);
                break;
            case "btnTail":
                dialog.gameObject.SetActive(false);
                UpperBarLogic.Instance.addBackLog("MainMenu");
                unpopMe();
                ShopMenuLogic shopTail = SparkSingleton<UIManager>.Instance.popMenu<ShopMenuLogic>("ShopMenu", true);
                shopTail.switchTo("Hero");
                shopTail.heroCfgId = UserData.Instance.CurrentHero.configID;

                break;
            case "btnTokenShop":
                dialog.gameObject.SetActive(false);
                SparkSingleton<UIManager>.Instance.popMenu("TokenShopMenu", true);
                UpperBarLogic.Instance.addBackLog("MainMenu");
                unpopMe();
                break;
            case "btnBag":
                // Opens the bag only if it isn't already open, and logs the current menu's name as
                // the back target instead of "MainMenu".
                if (SparkSingleton<UIManager>.Instance.getMenu<KnapsackMenuLogic>() == null)
                {
                    UpperBarLogic.Instance.addBackLog(SparkSingleton<UIManager>.Instance.CurrentMenu.name);
                    SparkSingleton<UIManager>.Instance.unpopMenu();
                    SparkSingleton<UIManager>.Instance.popMenu<KnapsackMenuLogic>("KnapsackMenu2", true);
                }
                break;
            case "btnMail":
                dialog.gameObject.SetActive(false);
                SparkSingleton<UIManager>.Instance.popMenu<MailMenu>("MailMenu", true);
                UpperBarLogic.Instance.addBackLog("MainMenu");
                unpopMe();
                break;
            case "btnSystem":
                SparkSingleton<UIManager>.Instance.popMenu("SystemSetMenu", true);
                break;
            case "btnEquip":
                SparkSingleton<UIManager>.Instance.popMenu<EquipmentMenuLogic>("EquipmentMenu", true).Init(-1);
                UpperBarLogic.Instance.addBackLog("MainMenu");
                unpopMe();
                break;
            case "btnCheck":
                PopDailyCheckIn();
                break;
            case "btnBox":
                SparkSingleton<UIManager>.Instance.popMenu("BoxShopMenu", true);
                UpperBarLogic.Instance.addBackLog("MainMenu");
                unpopMe();
                break;
			case "btnArrowShort":
                // Hides the arrow and opens the long panel. canCallArrow stays false until
                // ShowRankLong finishes.
                if (canCallArrow == true) {
					canCallArrow = false;
					arrowBtn.SetActive(false);
					StartCoroutine (ShowRankLong ());
				}
                break;
			case "mask":
                // A mask click collapses the panel only when no opening is in progress.
                if (canCallArrow == true) {
					StartCoroutine (ShowRankShort());
				}
				break;
            case "btnAct":
                SparkSingleton<UIManager>.Instance.popMenu("ActivityMenu", true);
                UpperBarLogic.Instance.addBackLog("MainMenu");
                unpopMe();
                break;
        }
    }

    /// <summary>
    /// Reverses ShowRankLong in the opposite order: shrink the long panel, wait its duration, then
    /// slide the short panel back and show the arrow again.
    /// </summary>
    IEnumerator ShowRankShort()
    {
      m_rankMask.SetActive(false);
      TweenScale tweens = m_rankLong.GetComponent<TweenScale>();
      tweens.PlayReverse();
      yield return new WaitForSeconds(tweens.duration);
      TweenPosition tween = scrollViewShort.transform.parent.GetComponent<TweenPosition>();
      tween.PlayReverse();
      arrowBtn.SetActive(true);
    }


    /// <summary>
    /// Slides the short panel away, waits its tween duration, then scales up the long panel and
    /// waits again before clicks may call the arrow again.
    /// </summary>
    public IEnumerator ShowRankLong()
    {
		m_rankMask.SetActive(true);
        TweenPosition tween = scrollViewShort.transform.parent.GetComponent<TweenPosition>();
        tween.PlayForward();
		yield return new WaitForSeconds(tween.duration);

        TweenScale tweens = m_rankLong.GetComponent<TweenScale>();
        tweens.PlayForward();
		yield return new WaitForSeconds(tweens.duration);
		canCallArrow = true;
    }


    public void PopPropMenu()
    {
        UpperBarLogic.Instance.addBackLog("MainMenu");
        SparkSingleton<UIManager>.Instance.popMenu("PropUnlockMenu", true);
        dialog.HideDialog();
        unpopMe();
    }

    private void PopHeroMenu()
    {
        UpperBarLogic.Instance.addBackLog("MainMenu");
        SparkSingleton<UIManager>.Instance.popMenu("HeroMenu", true);
        dialog.HideDialog();
        unpopMe();
    }

    private void PopPetMenu()
    {
     
        // A bestLevel below 0 shows a message about the first stage instead of the pet menu, and
        // PopWeakGuide is passed along with that message.
        if (UserData.Instance.bestLevel < 0)
        {     
            popCommonMenu ("坐骑将在您通过第1关后开放，赶紧闯关吧！",  PopWeakGuide);
            return;
        }
        UpperBarLogic.Instance.addBackLog("MainMenu");
        SparkSingleton<UIManager>.Instance.popMenu("PetMenu", true);
        dialog.HideDialog();
        unpopMe();
    }

    #region 每日签到

    /// <summary>
    /// The sign-in button appears only once bestLevel is 0 or more. If signCount is unassigned, the
    /// button is shown without a badge.
    /// </summary>
    void SetFixSignButton()
    {
        if (UserData.Instance.bestLevel >= 0)
        {
            BtnDaliyCheck.SetActive(true);
            if (signCount == null)
                return;
            // Days elapsed since the reward start, counted inclusively, minus the check-ins done.
            // For example, DaySpan 4 gives 5 days, and with 3 check-ins the badge shows "2"; a
            // result of 0 or less hides it.
            int signNumber = DateTimeTools.DaySpan(LoginRewardConfig.Instance.start, ClientTime.Now, true) + 1 - UserData.Instance.checkInData.checkin;
            if (signNumber > 0)
            {
                signCount.gameObject.SetActive(true);
                signCount.text = signNumber.ToString();
            }
            else
                signCount.gameObject.SetActive(false);
        }
        else
            BtnDaliyCheck.SetActive(false);
    }

    private void PopDailyCheckIn()
    {
    }
    #endregion

    public void Update()
    {
        // Escape only acts while this menu is the current menu; it asks for confirmation and quits
        // the application on yes.
        if(SparkSingleton<UIManager>.Instance.CurrentMenu == this)
         if (Input.GetKeyDown(KeyCode.Escape))
          {
              URExtensions.PopChooseMenu(SparkSingleton<UIManager>.Instance, "是否要退出游戏？", (bool yesno) =>
              {
                  if (yesno)
                  {
                      Debug.Log("退出游戏");
                      Application.Quit();
                  }
              });
          }
    }
}
