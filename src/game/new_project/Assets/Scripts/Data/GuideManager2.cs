/*
 * Runs forced guides defined in GuideEntryConfig and GuideRouteConfig, keeps the user's unfinished
 * and finished guide ids in UserData, and reports changes through URRestClient. TriggerGuide or
 * CheckUnfinishedGuide puts a guide into CurrentGuide, whose setter starts continueGuide. That
 * coroutine waits for the end of the frame, then compares the current menu with the guide's target
 * route. On a match it shows the full guide dialog; otherwise it walks the route chain back to the
 * current menu and masks the button leading onward, or the back button. onPlayerFinishGame records
 * ranks that gate the chained upgrade guides 2200, 2210 and 2220.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using System.Linq;

/// <summary>
/// 根据服务器的配置展示点击
/// </summary>
public class GuideManager2 : SparkSingleton<GuideManager2>
{
    /** 正在进行中的引导 */
    private GuideEntry currentGuide = null;
    /** 当前正在显示的强制引导的路径 */
    private HashSet<GuideRoute> currentRoutes = null;
    /** 新用户强制引导是否开启 */
    private bool guideEnabled = false;
    /** 用户已经执行完成,但尚未向服务器发送完成状态的引导 */
    public List<int> UnreportedGuides = new List<int>();
    /** 是否已经判断当前引导已经挪走,允许进行下一引导 */
    private bool guideContinued = false;
    /** 上局比赛排名 */
    private int lastRank;
    /** 上局比赛是否被击飞过 */
    [HideInInspector]
    public bool roleKilledInMatch = false;
    /** 是否已经添加比赛结束的监听 */
    private bool listenerAdded = false;

    /// <summary>
    /// 设置当前生效的引导
    /// </summary>
    public GuideEntry CurrentGuide
    {
        get
        {
            return this.currentGuide;
        }
        set
        {
            // Null always clears the guide. A non-null guide replaces the current one only when
            // none is set, or when it is a different guide with strictly higher priority. With a
            // current priority of 5, a new guide of priority 5 is ignored and one of priority 6
            // takes over.
            if (value == null)
            {
                this.currentGuide = value;
            }
            else
            {
                if(this.currentGuide == null || this.currentGuide != value && this.currentGuide.priority < value.priority)
                {
                    this.currentGuide = value;
                }
            }
            // continueGuide starts on every set, even when the value was rejected, so the current
            // screen is re-evaluated either way.
            StartCoroutine(this.continueGuide());
        }
    }

    /// <summary>
    /// 初始化新手引导
    /// </summary>
    public void Init()
    {
        // Clearing CurrentGuide starts continueGuide before guides are enabled, so the guide menu
        // is hidden only if guides were already enabled. Setting GuideEnabled afterwards registers
        // the finish-game listener at most once.
        UnreportedGuides.Clear();
        this.CurrentGuide = null;
        GuideEnabled = true;
    }

    /** 用户的未完成引导列表 */
    private List<int> UnfinishedGuides
    {
        get
        {
            return UserData.Instance.unfinishedGuides;
        }
    }

    /** 用户已经完成的引导列表 */
    private List<int> FinishedGuides
    {
        get
        {
            return UserData.Instance.finishedGuides;
        }
    }

    /// <summary>
    /// 控制强制引导的开启和关闭
    /// </summary>
    public bool GuideEnabled
    {
        get
        {
            return this.guideEnabled;
        }
        set
        {
            // listenerAdded is set before the check, so registration is tried only once. If guides
            // 2200, 2210 and 2220 are all finished at that moment, or UserData is missing so
            // isGuideFinished reports true, no listener is ever added.
            guideEnabled = value;
            if (!listenerAdded)
            {
                listenerAdded = true;
                if (!isGuideFinished(2200) || !isGuideFinished(2210)
                    || !isGuideFinished(2220))
                {
                    SparkNotification.Instance.AddListener(this, EvtType.OnPlayerFinishGame);
                }
            }
        }
    }


    private GuideDialogMenu2 guideMenu = null;
    private GuideDialogMenu2 GuideMenu
    {
        get
        {
            // The guide menu is popped lazily on first use, and that includes a first call to
            // hideGuideMask.
            if (this.guideMenu == null)
            {
                this.guideMenu = SparkSingleton<UIManager>.Instance.popMenu("GuideDialogMenu2", topContainer: false).GetComponent<GuideDialogMenu2>();
            }
            return this.guideMenu;
        }
    }

    /// <summary>
    /// 指定一个引导并支持过期周期,可直接在合适的界面调用此方法.
    /// </summary>
    /// <param name="guideId">Guide id.</param>
    public void TriggerGuide(int guideId)
    {
        // Disabled guides and already finished ids are ignored without touching CurrentGuide.
        if (!GuideEnabled)
        {
            return;
        }
        if(FinishedGuides.Contains(guideId))
        {
            return;
        }
        GuideEntry newGuide = this.getGuideEntry(guideId);
        if (newGuide != null)
        {
            // A new id is recorded once, both locally and on the server. It stays unfinished even
            // if the setter rejects it for priority.
            if (!UnfinishedGuides.Contains(guideId))
            {
                UnfinishedGuides.Add(guideId);
                SparkSingleton<URRestClient>.Instance.AddUnfinishedGuide(guideId);
            }
            this.CurrentGuide = newGuide;
        }
        else
        {
            // An id with no config entry clears whatever guide was running.
            this.CurrentGuide = null;
        }
    }

    /// <summary>
    /// 为某一系统指定一个引导并等这个引导完成后继续执行接下来的事
    /// 使用了协程
    /// StartCoroutine(GuideManager2.Instance.TriggerGuideAndWait(2020, () =>
    ///     {
    ///          Debug.Log("2020 guide is done.");
    ///     }));
    /// </summary>
    /// <param name="guideId">Guide id.</param>
    public IEnumerator TriggerGuideAndWait(int guideId, System.Action continueWork = null)
    {
        this.TriggerGuide(guideId);
        // Polls once per frame until the guide stops being current or leaves the unfinished list.
        // If the guide never became current, as with a lower-priority request or disabled guides,
        // the loop ends at once and continueWork runs without waiting a frame.
        while (this.currentGuide != null && this.currentGuide.id == guideId && UnfinishedGuides.Contains(guideId))
        {
            yield return null;
        }
        if (continueWork != null)
        {
            continueWork();
        }
    }

    /// <summary>
    /// 本地标记引导已完成.延迟上传到服务器
    /// </summary>
    /// <param name="guideId">Guide id.</param>
    public void markGuideComplete(int guideId)
    {
        // Clearing a matching current guide starts continueGuide, which hides the mask right away.
        if (this.CurrentGuide != null && this.CurrentGuide.id == guideId)
        {
            this.CurrentGuide = null;
        }
        if (UnfinishedGuides.Contains(guideId))
        {
            GuideEntry ge = GuideEntryConfig.Instance.getGuide(guideId);
            // An id without a config entry returns here and stays in the unfinished list.
            if(ge == null)
            {
                return;
            }
            // markLater guides are only queued in UnreportedGuides; this method does not send
            // them.
            if (!ge.markLater)
            {
                SparkSingleton<URRestClient>.Instance.MarkGuideFinished(guideId);
            }
            else
            {
                this.UnreportedGuides.Add(guideId);
            }
            UnfinishedGuides.Remove(guideId);
            FinishedGuides.Add(guideId);
        }
    }

    /// <summary>
    /// 强制本地标记引导已完成.立即上传到服务器
    /// </summary>
    /// <param name="guideId">Guide id.</param>
    public void ForceMarkGuideComplete(int guideId)
    {
        // Unlike markGuideComplete, this works even if the id was never unfinished, always reports
        // to the server and leaves CurrentGuide as it is.
        UnfinishedGuides.Remove(guideId);
        if (!FinishedGuides.Contains(guideId))
        {
            FinishedGuides.Add(guideId);
        }
        SparkSingleton<URRestClient>.Instance.ForceMarkGuideFinish(guideId);
    }

    /// <summary>
    /// 得到某个ID的引导
    /// </summary>
    /// <returns>The guide entry.</returns>
    /// <param name="guideId">Guide id.</param>
    private GuideEntry getGuideEntry(int guideId)
    {
        GuideEntry ret = GuideEntryConfig.Instance.getGuide(guideId);
        return ret;
    }

    /// <summary>
    /// 检查是否有未完成引导.
    /// </summary>
    public void CheckUnfinishedGuide()
    {
        if(!GuideEnabled)
        {
            return;
        }
        // With a guide running, only the screen check is re-run, so moving to a new menu updates
        // or removes the mask.
        if (currentGuide != null)
        {
            //对setcurentguide的强制调用用在每进入一个界面的时候检测是否挪走了mask
            //特别是在TriggerGuideAndWait后,进入下一个界面的时候
            StartCoroutine(this.continueGuide());
            return;
        }
        if (this.UnfinishedGuides.Count > 0)
        {
            //优先执行优先级最高的未完成引导
            List<GuideEntry> guidesToShow = this.UnfinishedGuides.Where(g=>getGuideEntry(g) != null)
                .Select(g => { return getGuideEntry(g); }).OrderByDescending(g => g.priority).ToList();
            // ToList never returns null. This returns when every unfinished id lacks config,
            // leaving the mask as it is.
            if (guidesToShow == null || guidesToShow.Count == 0)
            {
                return;
            }
            GuideEntry entryToShow = guidesToShow.First();
            this.CurrentGuide = entryToShow;
        }
        else
        {
            // No unfinished guides remain, so the mask is hidden.
            this.hideGuideMask();
        }
    }

    /// <summary>
    /// 判断是否应该显示GuideDialog或者是否应该显示遮罩
    /// 逻辑是遍历当前活动菜单下的所有BoxCollider,按名字寻找引导路径指定的按钮,如果找到就确定位置,显示引导
    /// </summary>
    private IEnumerator continueGuide()
    {
        if (!GuideEnabled)
        {
            yield break;
        }
        if (this.currentGuide == null)
        {
            hideGuideMask();
            yield break;
        }
        // Debounce: every run resets the flag and waits for the end of the frame. The first run to
        // resume sets the flag and continues, and later runs in the same frame see it set and
        // stop, so several setter calls in one frame lead to a single screen evaluation.
        this.guideContinued = false;
        yield return new WaitForEndOfFrame();
        if (this.guideContinued)
        {
            yield break;
        }
        this.guideContinued = true;
        //先检测升级和tips界面
        MenuBase currentMenu = SparkSingleton<UIManager>.Instance.CurrentMenu;
        // Guides are not shown over these result, reward and purchase menus. The mask is hidden,
        // but the guide stays current for the next check.
        if (currentMenu is GameEndSettlementMenuLoigc || currentMenu is PVPRankMenuLogic || currentMenu is UpgradeMenu || currentMenu is StoryMenu || currentMenu is TrophiesMenuLogic
            || currentMenu is TaskPopTipBoxLogic || currentMenu is First24hourMenu || currentMenu is FirstBuyMenu || currentMenu is LoginPackageLogic)
        {
            hideGuideMask();
            yield break;
        }

        //再确定是否适配
        if (this.isMatchTargetRoute())
        {
            // The full guide, with finger, mask, dialog and story, is shown only when the current
            // menu is the target route's menu in the target state.
            GuideMenu.initMenu(CurrentGuide.Finger, CurrentGuide.Mask, 
                CurrentGuide.Dialog, CurrentGuide.StoryId, CurrentGuide.block, CurrentGuide.id, CurrentGuide.nextGuide);
        }
        else //如果未匹配,检查匹配路线的特征,在当前界面弹出对应引导按钮的mask
        {
            GuideRoute matchedRoute;
            // matchedRoute is the step after the route that the current menu matches. Its preBtn
            // names the button on this menu that leads there, found by GameObject name among the
            // menu's BoxColliders.
            if (this.isMatchMiddleRoute(this.currentGuide.TargetRoute.param, out matchedRoute))
            {
                string btn = matchedRoute.preBtn;
                BoxCollider coll = SparkSingleton<UIManager>.Instance.CurrentMenu.
                    GetComponentsInChildren<BoxCollider>().FirstOrDefault(c => c.gameObject.name == btn);
                if (coll != null)
                {
                    this.showGuideMask(SparkSingleton<UIManager>.Instance.CurrentMenu.name, coll.name, CurrentGuide.block);
                }
                else
                {
                    this.hideGuideMask();
                }
            }
            else if(!this.currentGuide.block)
            {
                // A non-blocking guide with no route through the current screen is dropped from
                // the unfinished list without being reported or marked finished, and then cleared.
                UnfinishedGuides.Remove(this.currentGuide.id);
                this.CurrentGuide = null;
            }
            else if (currentMenu != null && currentMenu.BackButton != null)
            {
                // A blocking guide that is off its route points the player at the back button.
                this.showBackGuideMask();
            }
            else
            {
                hideGuideMask();
            }
        }
    }

    private void showGuideMask(string menuName, string widgetName, bool block)
    {
        if (menuName != null && widgetName != null)
        {
            // Mask only: a finger target with no dialog or story.
            GuideMenu.initMenu(new FingerData() { menuName = menuName, btnName = widgetName}, null ,null, -1, block);
        }
        else
        {
            this.hideGuideMask();
        }
    }

    public void hideGuideMask()
    {
        GuideMenu.hide();
    }

    private void showBackGuideMask()
    {
        MenuBase menu = SparkSingleton<UIManager>.Instance.CurrentMenu;
        if (menu != null && menu.BackButton != null)
        {
            GuideMenu.initMenu(new FingerData() { menuName = menu.name, btnName = menu.BackButton.name}, null,
                null, -1, this.currentGuide.block);
        }
        else
        {
            this.hideGuideMask();
        }
    }

    /// <summary>
    /// 检查是否满足当前引导
    /// </summary>
    /// <returns><c>true</c>, if match target route was ised, <c>false</c> otherwise.</returns>
    private bool isMatchTargetRoute()
    {
        if (this.currentGuide != null)
        {
            // A targetRouteId of -1 means the guide needs no particular screen, so it always
            // matches.
            if (this.currentGuide.targetRouteId == -1)
            {
                return true;
            }
            if (this.currentGuide.TargetRoute == null)
            {
                // A missing route shows a message with its id and counts as no match.
                URExtensions.PopCommonMenu(SparkSingleton<UIManager>.Instance, "未找到指定引导路径, ID:" + this.currentGuide.targetRouteId);
                return false;
            }
            return this.isRouteMatch(this.currentGuide.TargetRoute, this.currentGuide.TargetRoute.param);
        }
        return false;
    }

    /// <summary>
    /// 判断引导是否已经完成
    /// </summary>
    /// <param name="guideId"></param>
    /// <returns></returns>
    internal bool isGuideFinished(int guideId)
    {
        // Without UserData every guide counts as finished, which also keeps the upgrade checks and
        // the listener registration from acting.
        if (UserData.Instance == null)
        {
            return true;
        }
        return UserData.Instance.finishedGuides.Contains(guideId);
    }

    /// <summary>
    /// 检查指定路径是否在当前是活动界面的某个子界面上
    /// </summary>
    /// <returns><c>true</c>, if middle route was ised, <c>false</c> otherwise.</returns>
    /// <param name="param">Parameter.</param>
    /// <param name="matchedRoute">Matched route.</param>
    private bool isMatchMiddleRoute(int param, out GuideRoute matchedRoute)
    {
        MenuBase m = SparkSingleton<UIManager>.Instance.CurrentMenu;
        if (m != null)
        {
            GuideRoute targetRoute = this.currentGuide.TargetRoute;
            GuideRoute lastRoute = null;
            // Walks back from the target route through preId until a route matches the current
            // menu. Example: in the chain A ← B ← C, with C as the target and the current menu on
            // A, C fails, B fails and A matches, so matchedRoute is B. A preId of -1 before any
            // match returns false. A preId with no config entry gives null, which isRouteMatch
            // treats as a match.
            while (!this.isRouteMatch(targetRoute, param))
            {
                if (targetRoute.preId != -1)
                {
                    lastRoute = targetRoute;
                    targetRoute = GuideRouteConfig.Instance.getRoute(targetRoute.preId);
                }
                else
                {
                    matchedRoute = null;
                    return false;
                }
            }
            matchedRoute = lastRoute;
            return true;
        }
        else
        {
            matchedRoute = null;
            return false;
        }
    }

    /// <summary>
    /// 检查路径是否匹配
    /// </summary>
    private bool isRouteMatch(GuideRoute targetRoute, int param)
    {
        if (targetRoute == null)
        {
            // A null route counts as a match, which ends the walk in isMatchMiddleRoute.
            return true;
        }
        MenuBase m = SparkSingleton<UIManager>.Instance.CurrentMenu;
        if (m != null) {
            // Both the menu's name and its state for param must equal the route's values.
            return m.name == targetRoute.menu && m.getMenuState(param) == targetRoute.state;
        }
        return false;
    }
    /*#########################################################################################################################################
     * 用于引导的事件处理
     * 
     * */
    /// <summary>
    /// 玩家通关事件里会带来上局的排名
    /// 如果连续两次跳崖到沼泽就标记角色被击飞过, 供之后的升级引导检查使用
    /// </summary>
    /// <param name="e"></param>
    public void onPlayerFinishGame(SparkEvent e)
    {
        // The event argument is either an EndPointColInfo, which is ignored, or a boxed int rank.
        if (!(e.arg is EndPointCheck.EndPointColInfo))
        {
            int rank = (int)e.arg;
            //如果有连续两次掉沼泽里,标记为被击飞过
            if(rank == 3 && this.lastRank == 3)
            {
                this.roleKilledInMatch = true;
            }
            this.lastRank = rank;
        }
    }

    /// <summary>
    /// 查看是否需要开启角色升级引导.在有界面弹出后调用,或者有事件通知的时候调用
    /// </summary>
    public void checkRoleUpgrade()
    {
        // Each check clears roleKilledInMatch only when it triggers its guide, and each needs the
        // earlier guides in the chain 2200 → 2210 → 2220 to be finished. One set flag therefore
        // triggers at most one of them.
        if (this.roleKilledInMatch && !this.isGuideFinished(2200) &&
            UserDataExt.CanUpgrade(UserData.Instance.CurrentHero))
        {
            this.roleKilledInMatch = false;
            TriggerGuide(2200);
        }
    }

    /// <summary>
    /// 查看是否需要开启宠物升级引导.在有界面弹出后调用,或者有事件通知的时候调用
    /// </summary>
    public void checkPetUpgrade()
    {
        // Second in the chain: needs 2200 finished and a current pet that can upgrade.
        if (this.roleKilledInMatch && this.isGuideFinished(2200) && 
            !this.isGuideFinished(2210) && 
            UserDataExt.CanUpgrade(UserData.Instance.CurrentPet))
        {
            this.roleKilledInMatch = false;
            TriggerGuide(2210);
        }
    }

    /// <summary>
    /// 查看是否需要开启装备宝箱引导.宝箱状态只只有在服务器通知后改变,所以只在主界面做检查
    /// </summary>
    public void checkEquipWear()
    {
        // Last in the chain: needs 2200 and 2210 finished and equipment that can be worn.
        if (this.roleKilledInMatch && this.isGuideFinished(2200) 
            && this.isGuideFinished(2210) && !this.isGuideFinished(2220)
            && UserDataExt.CanWearEquip(UserData.Instance))
        {
            this.roleKilledInMatch = false;
            TriggerGuide(2220);
        }
    }
}
