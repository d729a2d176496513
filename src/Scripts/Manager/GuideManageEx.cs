//引导系统
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Spark;
using RalbeTia.GameConfig;
using RalbeTia.Models;


/// <summary>
/// Runs PVE tutorial guides one at a time. Each guide is a list of configured steps, and each step
/// shows a story dialog, then the guide overlay, then waits for the player's click. Guides asked
/// for while one is running wait in a queue and are started by PopNextGuide.
/// </summary>
public class GuideManagerEx : SparkSingleton<GuideManagerEx>
{ 
    /// <summary>
    /// Pending guide ids. The head is the guide currently running, and CurrentId reads it. It is
    /// dequeued only when that guide ends or is stopped.
    /// </summary>
    public Queue<GuideId> ActivedGuide = new Queue<GuideId>();
    /// <summary>
    /// Holds the button-name callback for every queued id, so that PopNextGuide can start a later
    /// guide with it. The activation methods also use it to turn away an id that is already queued.
    /// </summary>
    Dictionary<GuideId, System.Action<FingerData>> DicActiveGuide = new Dictionary<GuideId, System.Action<FingerData>>();
    /// <summary>
    /// Both activation methods return false at once while this is false.
    /// </summary>
    private bool enableGuide = false;

    /// <summary>
    /// The dialog overlay of the running guide. It is non-null from the first step until the guide
    /// ends, is stopped, or UnPopGuideMenu is called.
    /// </summary>
    private GuideDialogMenu guideMenu;
    /// <summary>
    /// Id of the guide at the head of the queue, or -1 when nothing is queued.
    /// </summary>
    public int CurrentId
    {
        get
        {
            if (ActivedGuide.Count > 0)
                return (int)ActivedGuide.Peek();
            else
            {
             
                return -1;
            }
        }
    }
    /// <summary>
    /// The btnName of the current step's finger, taken after the ChangeBtnName callback has run.
    /// OnClick compares clicked objects against it.
    /// </summary>
    private string rightBtnName;
    //UI按钮监听
    private bool isWrongClick = false;
    private bool isRightClick = false;
   
    private bool isError = false;
    /// <summary>
    /// Empties the queue of pending guides.
    /// </summary>
    public void Init()
    {

        ActivedGuide.Clear();


    }
    /// <summary>
    /// 激活引导 不被保存
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool ActiveDonotSaveGuide(GuideId id, System.Action<FingerData> ChangeBtnName = null)
    {
        // Runs a guide right away, but only when no other guide is queued. Unlike ActiveGuide it
        // skips the HasGuided check, so the same id can run again later.
        if (enableGuide == false)
            return false;
        if (!ClientBattleManager.Instance.IsPVE)//只有PVE才存储引导
            return false;
        if (!checkIdValid((int)id))
            return false;
        // Runs before the duplicate check, so stale queue entries left behind by a destroyed
        // overlay are cleared first.
        ErrorCheckBeforeGuide();
        if (DicActiveGuide.ContainsKey(id))
        {
            return false;
        }
        //添加引导id
        if (ActivedGuide.Count > 0)
        {
            // Refuses rather than queueing, so this kind of guide never waits behind another one.
            return false;
        }

        ActivedGuide.Enqueue(id);
        DicActiveGuide.Add(id, ChangeBtnName);
        StartCoroutine(activeGuide(id, ChangeBtnName));
        return true;
    }
    /// <summary>
    /// 激活引导 pve 中 只执行一次
    /// </summary>
    /// <param name="id"></param>
    /// <param name="ChangeBtnName"></param>
    /// <returns></returns>
    public bool ActiveGuide(GuideId id, System.Action<FingerData> ChangeBtnName = null)
    {
        // Checks in order: the guide system is on, the battle is PVE, the id is in GuideConfig,
        // and the guide is not already in the local saved list.
        if (enableGuide == false)
            return false;
        if (!ClientBattleManager.Instance.IsPVE)//只有PVE才存储引导
            return false;
        if (!checkIdValid((int)id))
            return false;
        if (this.HasGuided(id))
            return false;

        ErrorCheckBeforeGuide();

        if (DicActiveGuide.ContainsKey(id))
        {
            return false;
        }
        //添加引导id   
        ActivedGuide.Enqueue(id);
        DicActiveGuide.Add(id, ChangeBtnName);

        if (ActivedGuide.Count > 1)
        {
            return false;
        }
        // The start log is sent for every id started here, but activeGuide sends the end log only
        // for ids it saves.
        URTCPClient.Instance.sendUserLog("引导开始：", id.ToString());
        StartCoroutine(activeGuide(id, ChangeBtnName));

        return true;
    }
    /// <summary>
    /// Valid means GuideConfig has an entry keyed by the id's decimal string, for example "2105".
    /// </summary>
    private bool checkIdValid(int id)
    {
        string s = id.ToString();
        if (GuideConfig.Instance.ContainsKey(s))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 发现错误修复
    /// </summary>
    private void ErrorCheckBeforeGuide()
    {
        // A queued id without an overlay means the previous guide's overlay was removed, for
        // example by UnPopGuideMenu, without the queue being updated. The queue and the callback
        // map are therefore cleared.
        if (guideMenu == null && ActivedGuide.Count > 0)
        {
            SparkLog.LogError("guide error ,clear guide data");
            foreach (var item in this.ActivedGuide)
            {
                SparkLog.LogError("clear id:" + item);
            }
            ActivedGuide.Clear();
            DicActiveGuide.Clear();

        }
    }
    /// <summary>
    /// Coroutine that plays every step of a guide, then tears down the overlay, dequeues the guide
    /// and starts the next eligible queued guide. It is only started for the id at the head of the
    /// queue.
    /// </summary>
    private IEnumerator activeGuide(GuideId id, System.Action<FingerData> ChangeBtnName)
    {
        //检查是否弹出，是否要重置引导
        var isGuideEnable = true;
        // A running overlay may be taken over only by a different guide whose config has Force set
        // while the current one does not. Otherwise this coroutine ends without touching the
        // queue.
        if (null != guideMenu)
        {
            //新的引导可以覆盖
            var canOverWrite = id != (GuideId)guideMenu.guideingId
             && GuideConfig.Instance[((int)id).ToString()].Force
             && !GuideConfig.Instance[guideMenu.guideingId.ToString()].Force;
            if (!canOverWrite)//不能覆盖
            {
                isGuideEnable = false;
            }
        }
        else
        {
            // First guide with no overlay: the GuideDialogMenu is popped and kept for all of this
            // guide's steps.
            guideMenu = SparkSingleton<UIManager>.instance.popMenu("GuideDialogMenu", false).GetComponent<GuideDialogMenu>();
        }
        if (!isGuideEnable)
        {
            yield break;
        }

        Guide guide = GuideConfig.Instance["" + (int)id];
        List<GuideData> guideData = guide.Data;
        #region 保存
        // The id is saved as done before any step runs, so a guide broken off part way still
        // counts as guided. Ids at or above 2300 are never saved.
        if (guideData.Count > 0)
        {
            if (!DonotSaveGuide(id))
            {
                List<int> allGuide = LocalGuideConfig.Instance.GuideIDs;
                allGuide.Add((int)id);
                LocalGuideConfig.Instance.LocalSave();        
            }
        }
        #endregion
        for (int i = 0; i < guideData.Count; i++)
        {

            //弹出对话框
            #region 获得对象
            DialogData dialog = null;
            // Each step may carry any mix of dialog, mask and finger. A part missing from the
            // config reaches InitMenu as null.
            MaskData mask = null;
            FingerData finger = null;
            GuideCommData comm = null;
            if (null != guideData[i].Dialog)
            {
                dialog = new DialogData()
                {
                    dialogContent = guideData[i].Dialog.Content,
                    postion = guideData[i].Dialog.Postion,
                    alignment = guideData[i].Dialog.Alignment,
                    clickContiune = guideData[i].AutoDestroy != 0,
                };
            }
            if (null != guideData[i].Mask)
            {
                mask = new MaskData()
                {
                    menuName = guideData[i].Mask.MenuName,
                    widgetName = guideData[i].Mask.WidgetName,
                    maskType = guideData[i].Mask.MaskType,
                    delayTime = guideData[i].Mask.DelayTime,
                    arrowPos = guideData[i].Mask.ArrowPos,
                };
            }
            if (null != guideData[i].Finger)
            {
                finger = new FingerData()
                {
                    menuName = guideData[i].Finger.MenuName,
                    btnName = guideData[i].Finger.BtnName,
                    pos = guideData[i].Finger.Pos
                };
                // Lets the caller rewrite the finger target, for example btnName, before it is
                // shown and before rightBtnName is taken from it.
                if (null != ChangeBtnName)
                {
                    ChangeBtnName(finger);
                }
                rightBtnName = finger.btnName;
            }
            // Common data is built for every step, whether or not it has a dialog, mask or finger.
            // The pause and force flags come from the guide, and autoDestroyTime comes from the
            // step.
            comm = new GuideCommData()
            {
                guideId = (int)id,
                isPauseGame = guide.PauseGame,
                isForceGuide = guide.Force,
                autoDestroyTime = guideData[i].AutoDestroy,
            };
            #endregion
            #region 显示剧情
            // Any story dialog for the step is shown in full before the guide overlay is set up.
            yield return StartCoroutine(SparkSingleton<StoryManager>.Instance.ShowStoryDialog(guideData[i].StoryId));
            #endregion
            #region 显示引导
            yield return guideMenu.StartCoroutine(guideMenu.InitMenu(dialog, mask, finger, comm));

            #endregion
            #region 获得当前的菜单

            string cfgGuideMenu = string.Empty;
            string currentMenuName = string.Empty;
            cfgGuideMenu = GetGuideMenuName(guideData[i]);
            // The next step's menu name lets GetGuidingMenu accept an UpperBar step when the upper
            // bar's back menu leads to that next menu. On the last step it is empty.
            string nextMenu = i + 1 < guideData.Count ? GetGuideMenuName(guideData[i + 1]) : string.Empty;
            MenuBase guiding = GetGuidingMenu(cfgGuideMenu, nextMenu, out currentMenuName);
            if (null == guiding)
            {
                // Without a menu to watch, no click can be awaited, so the remaining steps are
                // skipped and the guide ends.
                break;    
            }
            #endregion
            #region 等待点击
            if (null != guiding)
            {
                // Includes inactive buttons, so buttons that become visible later during the step
                // are also hooked.
                var buttons = guiding.GetComponentsInChildren<UIButton>(true);
                foreach (var btn in buttons)
                {
                    var uilistener = UIEventListener.Get(btn.gameObject);
                    // Removing before adding keeps a single OnClick subscription on a button that
                    // earlier steps already hooked.
                    uilistener.onClick -= OnClick;
                    uilistener.onClick += OnClick;
                }
                // Upper bar buttons are hooked as well, so clicks on them count as right or wrong
                // too.
                if (null != UpperBarLogic.Instance && guiding != UpperBarLogic.Instance)
                {
                    buttons = UpperBarLogic.Instance.GetComponentsInChildren<UIButton>(true);
                    foreach (var btn in buttons)
                    {
                        var uilistener = UIEventListener.Get(btn.gameObject);
                        uilistener.onClick -= OnClick;
                        uilistener.onClick += OnClick;
                    }
                }
                isWrongClick = false;
                isRightClick = false;
                // A force guide ignores wrong clicks and waits for the right button. Otherwise any
                // click, right or wrong, moves on.
                if (comm.isForceGuide)
                {
                    yield return StartCoroutine(WaitForRightClick(guiding));
                }
                else
                {
                    yield return StartCoroutine(WaitForNextEx(guiding));
                    if (isWrongClick)
                    {
                        // In a non-force guide, a wrong click ends the whole guide, not just this
                        // step.
                        break;
                    }
                }
            }
            #endregion
            #region 隐藏引导
            // Clears the overlay so the next step can be drawn on the same menu.
            guideMenu.ResetGuideMenu();
            #endregion
        }
        #region 隐藏引导及当前菜单
        // Time scale is set back to 1 whichever way the loop ended.
        Time.timeScale = 1;
        if (null != guideMenu)
        {
            guideMenu.DestroyObject();
            guideMenu = null;
            // Dequeue removes the head, which is this guide because only the head is ever started.
            ActivedGuide.Dequeue();
            DicActiveGuide.Remove(id);
            PopNextGuide();
        }
		if (!DonotSaveGuide (id))
		{
			URTCPClient.Instance.sendUserLog("引导结束：", id.ToString());
		}
        #endregion
    }
    /// <summary>
    /// Matching is by GameObject name only, so any button with the expected name counts as right.
    /// </summary>
    private void OnClick(GameObject btn)
    {
        if (btn.name != rightBtnName)
        {
            isWrongClick = true;
        }
        else
        {

            isRightClick = true;
        }
    }
    /// <summary>
    /// Acts only when the id is at the head of the queue, that is, the running guide. A queued but
    /// waiting id is left in place.
    /// </summary>
    public void StopGuide(GuideId id)
    {
        if (ActivedGuide.Contains(id))
        {
            var topGuideId = ActivedGuide.Peek();
            if (topGuideId == id)
            {
                // Stops every coroutine on this manager, including the waits nested inside
                // activeGuide. The guide's end-of-run cleanup and PopNextGuide are therefore
                // skipped.
                StopAllCoroutines();
                guideMenu.DestroyObject();
                guideMenu = null;
                ActivedGuide.Dequeue();
                DicActiveGuide.Remove(id);
            }
        }
    }
    /// <summary>
    /// Decides whether a queued guide's first step fits the current screen. For an UpperBar first
    /// step, the second step's menu must equal the upper bar's BackMenu. Any other first step must
    /// name the current menu, or one of the sub-menus GetGuidingMenu looks up.
    /// </summary>
    private bool CheckNext(GuideId id)
    {
        Guide guide = GuideConfig.Instance["" + (int)id];
        List<GuideData> guideData = guide.Data;
        string cfgGuideMenu = GetGuideMenuName(guideData[0]);

        string currentMenuName = string.Empty;
        if (cfgGuideMenu == "UpperBar")
        {
            if (guideData.Count > 1)
            {
                string nextMenu = GetGuideMenuName(guideData[1]);
                return nextMenu == UpperBarLogic.Instance.BackMenu;
            }
            // A guide whose only step is on the upper bar never qualifies here.
            return false;
        }
        else
        {
            GetGuidingMenu(cfgGuideMenu, string.Empty, out currentMenuName);
            if (currentMenuName == cfgGuideMenu)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Queued guides whose first screen is not showing are dropped for good, not kept for later.
    /// The first one that fits is started with its stored callback.
    /// </summary>
    private void PopNextGuide()
    {
        while (ActivedGuide.Count > 0)
        {
            var id = ActivedGuide.Peek();
            if (!CheckNext(id))
            {
                ActivedGuide.Dequeue();
                DicActiveGuide.Remove(id);

            }
            else
            {
                StartCoroutine(activeGuide(id, DicActiveGuide[id]));
                break;
            }
        }
    }
    /// <summary>
    /// Example: ID2258 is saved, while ID2300 and ID2320 are not.
    /// </summary>
    private bool DonotSaveGuide(GuideId id)
    {
        if ((int)id >= 2300)
            return true;
        return false;
    }
    delegate IEnumerator WaitNext(string currentMenu, string nextMenuName);

    /// <summary>
    /// 等待下一个菜单 都可以
    /// </summary>
    /// <param name="guiding"></param>
    /// <returns></returns>
    private IEnumerator WaitForNextEx(MenuBase guiding)
    {

        while (!isWrongClick && !isRightClick)
        {

            if (guiding == null)
            {
                yield break;
            }
            if (isRightClick)
            {

                yield break;
            }
            if (guideMenu.IsEventFinished(null))
            {

                yield break;
            }
            yield return null;
        }

    }
    /// <summary>
    /// Only a right click, the watched menu being destroyed, or the overlay finishing ends the
    /// wait. Wrong clicks still set isWrongClick but are ignored here.
    /// </summary>
    private IEnumerator WaitForRightClick(MenuBase guiding)
    {
        while (!isRightClick)
        {
            if (guiding == null)
            {
                Debug.LogWarning("guideing null");
                yield break;
            }
            if (guideMenu.IsEventFinished(null))
            {
                Debug.LogWarning("guideMenu finish");
                yield break;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Returns the menu to watch for the configured menu name, and through ActicalName the name it
    /// was matched as. An empty ActicalName means no match.
    /// </summary>
    private MenuBase GetGuidingMenu(string menuName, string nextMenu, out string ActicalName)
    {
        MenuBase current;
        if (menuName == "UpperBar")
        {
            if (UpperBarLogic.Instance != null)
            {
                var backMenu = UpperBarLogic.Instance.BackMenu;
                // The upper bar counts as matched only when its back menu is set and equals the
                // next step's menu. UpperBarLogic.Instance is returned either way, even when it is
                // null.
                if (backMenu != string.Empty && backMenu == nextMenu)
                {
                    ActicalName = "UpperBar";
                }
                else
                {
                    ActicalName = string.Empty;
                }
            }
            else
            {
                ActicalName = string.Empty;
            }
            return UpperBarLogic.Instance;
        }
        current = SparkSingleton<UIManager>.Instance.CurrentMenu;
        // When the top menu is not the configured one, three known sub-menus are searched for
        // among its children. Example: "LevelMap" returns the child LevelMap with ActicalName
        // "LevelMap", or null with an empty name if it is absent.
        if (current.name != menuName)
        {
            switch (menuName)
            {
                case "LevelMap":
                    current = current.GetComponentInChildren<LevelMap>();
                    ActicalName = current != null ? menuName : string.Empty;
                    return current;
                case "UIShowMapInfo":
                    current = current.GetComponentInChildren<UIShowMapInfo>();
                    ActicalName = current != null ? menuName : string.Empty;
                    return current;
                case "UIShowStarBox":
                    current = current.GetComponentInChildren<UIShowStarBox>();
                    ActicalName = current != null ? menuName : string.Empty;
                    return current;
                default:
                    // For other names the top menu is returned under its own name, so callers such
                    // as CheckNext see the mismatch by comparing names.
                    ActicalName = current.name;
                    return current;

            }
        }
        ActicalName = current.name;
        return current;
    }
    /// <summary>
    /// The mask's menu takes priority over the finger's. A step with neither, or a null step, gives
    /// an empty name.
    /// </summary>
    private string GetGuideMenuName(GuideData nextData)
    {
        if (null == nextData)
        {
            return string.Empty;
        }
        if (null != nextData.Mask)
        {
            return nextData.Mask.MenuName;
        }
        else if (null != nextData.Finger)
        {
            return nextData.Finger.MenuName;
        }
        return string.Empty;
    }
    /// <summary>
    /// Removes the overlay but leaves the queue alone. The next activation call then finds queued
    /// ids without an overlay and clears them in ErrorCheckBeforeGuide.
    /// </summary>
    public void UnPopGuideMenu()
    {
        if (null != guideMenu)
        {
            guideMenu.DestroyObject();
            guideMenu = null;
        }
    }

    /// <summary>
    /// 用户是否已经触发了指定id的引导
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool HasGuided(GuideId id)
    {
        int intId = (int)id;
        var ids = LocalGuideConfig.Instance.GuideIDs;
        if (ids.Contains(intId))
        {
            return true;
        }
        return false;



    }

    #region 引导id
    /// <summary>
    /// Each value is also the GuideConfig key in decimal string form. Values from 2300 up are the
    /// ones DonotSaveGuide excludes from saving.
    /// </summary>
    public enum GuideId
    {
        ID2105 = 2105,
        ID2106 = 2106,
        ID2209 = 2209,
        ID2211 = 2211,
        ID2212 = 2212,
        ID2214 = 2214,
        ID2215 = 2215,
        ID2216 = 2216,
        ID2220 = 2220,
        ID2223 = 2223,
        ID2224 = 2224,
        ID2228 = 2228,
        ID2231 = 2231,
        ID2236 = 2236,
        ID2243 = 2243,
        ID2245 = 2245,
        ID2253 = 2253,
        ID2254 = 2254,
        ID2255 = 2255,
        ID2256 = 2256,
        ID2257 = 2257,
        ID2258 = 2258,
        ID2300 = 2300,
        ID2301 = 2301,
        ID2302 = 2302,
        ID2306 = 2306,
        ID2309 = 2309,
        ID2313 = 2313,
        ID2314 = 2314,
        ID2319 = 2319,
        ID2320 = 2320,
    }
    #endregion
}

/// <summary>
/// 引导路线配置
/// </summary>
public class GuideRouteConfig : Dictionary<string, GuideRoute>
{
    #region 单例
    private static GuideRouteConfig instance = null;
    /// <summary>
    /// Loaded on first access. The reload hook is registered only then, so ConfigTool can refresh
    /// the instance later through Reload.
    /// </summary>
    public static GuideRouteConfig Instance
    {
        get
        {
            if (null == instance)
            {
                Reload();
                ConfigTool.AddReloadFun("guideRoute", Reload);
            }
            return instance;
        }
    }
    #endregion

    public GuideRouteConfig()
    {
    }
    /// <summary>
    /// Replaces the whole instance, so callers should read it again through Instance after a
    /// reload.
    /// </summary>
    private static void Reload()
    {
        var jd = new RestSharp.Deserializers.JsonDeserializer();
        string cfg = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("guideRoute");
        instance = jd.Deserialize<GuideRouteConfig>(cfg);
      
    }
    /// <summary>
    /// -1 returns null without logging. Any other unknown id logs an error and also returns null.
    /// </summary>
    public GuideRoute getRoute(int routeId)
    {
        if (routeId == -1)
        {
            return null;
        }
        string idStr = routeId.ToString();
        if (this.ContainsKey(idStr))
        {
            return this[idStr];         
        }
        SparkLog.LogError("未找到引导路径ID:" + routeId);
        return null;
    }
 
}
/// <summary>
/// 一条引导路线
/// </summary>
public class GuideRoute
{
    public string menu { get; set; }
    public int param { get; set; }
    public int state { get; set; }
    public int preId { get; set; }
    public string preBtn { get; set; }
}
#region 第二版新功能系统
/// <summary>
/// 新功能管理器
/// </summary>
public class NewFunctionManager : SparkSingleton<NewFunctionManager>
{
    public enum FunId
    {
        ID5 = 5,  //赏金赛
        ID6 = 6,  //双道具
        ID7 = 7,  //坐骑
        ID8 = 8,  //锦标赛
        ID9 = 9,  //大乱斗
        ID10 = 10, //每日任务
        ID11 = 11, //兑换 
        ID12 = 12, //排行榜开放
    };
    private void Start()
    {
    }
    /// <summary>
    /// 获得尾巴
    /// </summary>
    /// <param name="itemId"></param>
    public void ActiveNewTail(int itemId)
    {
        NewFunctionMenu menu = SparkSingleton<UIManager>.Instance.getMenu<NewFunctionMenu>();
        if (null == menu)
        {
            menu = SparkSingleton<UIManager>.Instance.popMenu<NewFunctionMenu>("NewFunctionMenu");
        }

        RalbeTia.GameConfig.OneItem itemData = RalbeTia.GameConfig.ItemConfig.Instance.GetItemData(itemId);
        var icon = SparkSingleton<PreLoadManager>.Instance.GetTailIcon(itemData.ani);
        menu.InitMenu(NewFunctionMenu.FunType.newTail, icon, itemData.name, itemData.description, NewFunctionMenu.BtnType.confirm);
    }
    /// <summary>
    /// 激活双道具
    /// </summary>
    /// <returns></returns>
    public IEnumerator ActiveDoubelProp()
    {
        // HasGuided also returns true when entry "6" is missing, which keeps the indexer below
        // from being reached for an absent key.
        if (HasGuided(FunId.ID6))
        {
            yield break;
        }
        NewFunctionMenu menu = SparkSingleton<UIManager>.Instance.getMenu<NewFunctionMenu>();
        if (null == menu)
        {
            menu = SparkSingleton<UIManager>.Instance.popMenu<NewFunctionMenu>("NewFunctionMenu");
        }
        menu.InitMenu(NewFunctionMenu.FunType.doubleProp, null, "双道具槽", "开启双道具槽，可同时保存两个道具", NewFunctionMenu.BtnType.confirm);
        yield return StartCoroutine(EventWaiter.Wait((IWaitEvent)menu));
        RalbeTia.GameConfig.NewFunConfig.Instance["" + 6].IsShowed = true;
        RalbeTia.GameConfig.NewFunConfig.Instance.LocalSave();
    }
    /// <summary>
    /// 获得道具
    /// </summary>
    /// <param name="propId"></param>
 
    public void ActiveNewProp(int propId)
    {
        NewPropMenu newPropMenu = SparkSingleton<UIManager>.Instance.getMenu<NewPropMenu>();
        if (null == newPropMenu)
        {
            newPropMenu = SparkSingleton<UIManager>.Instance.popMenu<NewPropMenu>("NewPropMenu");
        }
        newPropMenu.InitMenu(propId);
    }
    /// <summary>
    /// 得到新英雄
    /// </summary>
    /// <param name="heroId"></param>
    public void ActiveNewHero(int heroId)
    {
        NewFunctionMenu newPropMenu = SparkSingleton<UIManager>.Instance.getMenu<NewFunctionMenu>();
        if (null == newPropMenu)
        {
            newPropMenu = SparkSingleton<UIManager>.Instance.popMenu<NewFunctionMenu>("NewFunctionMenu");
        }


        OneHeroSpecData heroData = HeroConfigData.Instance.GetOneHeroSpecData(heroId);
        string icon = heroData.ani;
        var iconspr = SparkSingleton<PreLoadManager>.Instance.GetHeroSmallIcon(icon);
        newPropMenu.InitMenu(NewFunctionMenu.FunType.newHero, iconspr, heroData.name, heroData.description, NewFunctionMenu.BtnType.confirm);
    }
    /// <summary>
    /// 得到新坐骑
    /// </summary>
    /// <param name="petId"></param>
    public NewFunctionMenu ActiveNewPet(int petId)
    {
        NewFunctionMenu newPropMenu = SparkSingleton<UIManager>.Instance.getMenu<NewFunctionMenu>();
        if (null == newPropMenu)
        {
            newPropMenu = SparkSingleton<UIManager>.Instance.popMenu<NewFunctionMenu>("NewFunctionMenu");
        }
        var petDate = PetConfigData.Instance.GetOnePetSpecData(petId);
        Sprite petSpr = SparkSingleton<PreLoadManager>.Instance.GetPetIcon(petDate.GetPetView(petDate.star));
        newPropMenu.InitMenu(NewFunctionMenu.FunType.newPet, petSpr, petDate.name, petDate.description, NewFunctionMenu.BtnType.confirm);
        return newPropMenu;
    }
    /// <summary>
    /// 获得道具 等待完成
    /// </summary>
    /// <returns></returns>
    public IEnumerator WaitForFinish()
    {
        NewFunctionMenu newPropMenu = SparkSingleton<UIManager>.Instance.getMenu<NewFunctionMenu>();
        if (null != newPropMenu)
        {
            yield return StartCoroutine(EventWaiter.Wait((IWaitEvent)newPropMenu));
        }
        else
        {

            NewPropMenu Propmenu = SparkSingleton<UIManager>.Instance.getMenu<NewPropMenu>();
            yield return StartCoroutine(EventWaiter.Wait((IWaitEvent)Propmenu));
        }




    }

    /// <summary>
    /// Skips the popup for features already shown, and for ids that have no NewFunConfig entry.
    /// </summary>
    public IEnumerator ActiveNewFun(FunId id)
    {
        if (HasGuided(id))
        {
            yield break;
        }
        yield return StartCoroutine(activeNewFun(id));

    }
    /// <summary>
    /// 激活新功能
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    IEnumerator activeNewFun(FunId id)
    {
        if (id == FunId.ID5)
        {
            yield break;
        }
        NewFunctionMenu menu = SparkSingleton<UIManager>.Instance.getMenu<NewFunctionMenu>();
        if (null == menu)
        {
            menu = SparkSingleton<UIManager>.Instance.popMenu<NewFunctionMenu>("NewFunctionMenu");
        }
        switch (id)
        {
            case FunId.ID5:
                menu.InitMenu(NewFunctionMenu.FunType.newFun, null, "赏金赛", "敢从其他玩家手中赢取赏金吗？", NewFunctionMenu.BtnType.confirm);
                break;
            case FunId.ID7:
                menu.InitMenu(NewFunctionMenu.FunType.newFun, null, "坐骑", "骑上坐骑，如虎添翼", NewFunctionMenu.BtnType.confirm);
                break;
            case FunId.ID8:
                menu.InitMenu(NewFunctionMenu.FunType.newFun, null, "锦标赛", "参加锦标赛，赢取神圣祝福和开场道具吧！", NewFunctionMenu.BtnType.confirm);
                break;
            case FunId.ID9:
                menu.InitMenu(NewFunctionMenu.FunType.newFun, null, "大乱斗", "和好友一起组队乱斗，赢取海量金币！", NewFunctionMenu.BtnType.confirm);
                break;
            default:
                break;
        }
        yield return StartCoroutine(EventWaiter.Wait((IWaitEvent)menu));
        yield return null;
        RalbeTia.GameConfig.NewFunConfig.Instance["" + (int)id].IsShowed = true;
        RalbeTia.GameConfig.NewFunConfig.Instance.LocalSave();
    }
    /// <summary>
    /// 是否已显示
    /// </summary>
    /// <returns></returns>
    public bool HasGuided(FunId id)
    {
        var idstr = "" + (int)id;
        if (RalbeTia.GameConfig.NewFunConfig.Instance.ContainsKey(idstr))
        {
            return RalbeTia.GameConfig.NewFunConfig.Instance["" + (int)id].IsShowed;
        }
        else
        {
            return true;
        }
    }
}
#endregion

#region 装备引导吊起条件
/// <summary>
/// Condition met when the current hero has an empty slot (-1) and owns a fitting piece for it.
/// Head, clothes, small part and luck are checked in that order, and the first hit is stored in
/// meetPart for the menu actions.
/// </summary>
public class EquipGet1 : GuideConditionBase
{
    EquipConfig.EquipPart meetPart;
    public override bool isConditionMeet()
    {
        isMeet = false;
        HeroData hero = UserData.Instance.CurrentHero;
        var notWearEquip = GetUnwearEquip(hero, EquipConfig.EquipPart.Head);
        if (hero.equip0 == -1 && notWearEquip.Count > 0)
        {
            isMeet = true;
            meetPart = EquipConfig.EquipPart.Head;
            return isMeet;
        }
        notWearEquip = GetUnwearEquip(hero, EquipConfig.EquipPart.Clothes);
        if (hero.equip1 == -1 && notWearEquip.Count > 0)
        {
            isMeet = true;
            meetPart = EquipConfig.EquipPart.Clothes;
            return isMeet;
        }
        notWearEquip = GetUnwearEquip(hero, EquipConfig.EquipPart.SmallPart);
        if (hero.equip2 == -1 && notWearEquip.Count > 0)
        {
            isMeet = true;
            meetPart = EquipConfig.EquipPart.SmallPart;
            return isMeet;
        }
        notWearEquip = GetUnwearEquip(hero, EquipConfig.EquipPart.Luck);
        if (hero.equip3 == -1 && notWearEquip.Count > 0)
        {
            isMeet = true;
            meetPart = EquipConfig.EquipPart.Luck;
            return isMeet;
        }
        return isMeet;
    }
    /// <summary>
    /// Equipment whose hero field is 0, whose configured part matches, and whose required level is
    /// at or below the hero's level.
    /// </summary>
    private List<EquipData> GetUnwearEquip(HeroData hero, EquipConfig.EquipPart part)
    {
        var list = UserData.Instance.Equips.FindAll(s => s.hero == 0 && EquipConfig.Instance.@get(s.equip).part == (int)part && EquipConfig.Instance.@get(s.equip).lv <= hero.level);
        return list;
    }

    public override string ShowDialogText()
    {
        return "您有新装备可以穿啦！";
    }

    /// <summary>
    /// Opens the equipment menu on the slot found by the last isConditionMeet call.
    /// </summary>
    public override void PopTargetMenu()
    {
        SparkSingleton<UIManager>.Instance.popMenu<EquipmentMenuLogic>("EquipmentMenu")
            .Init((int)meetPart);
    }

    public override Sprite GetLoseImg()
    {
        return SparkSingleton<PreLoadManager>.Instance.GetLoseTip("EquipGet");   
    }
    public override string GetLoseDesc()
    {
        return "装备尽量穿齐，强化后的装备更可以大大提高战斗力！";
    }
    /// <summary>
    /// Pops the main menu first, then the equipment menu on meetPart, and finally closes the PVE
    /// lose menu.
    /// </summary>
    public override void PopTargetMenuFromLoseMenu()
    {
        SparkSingleton<UIManager>.Instance.popMenu("MainMenu");

        SparkSingleton<UIManager>.Instance.popMenu<EquipmentMenuLogic>("EquipmentMenu")
     .Init((int)meetPart);
        //关闭战败
        SparkSingleton<UIManager>.Instance.unpopMenu<LoseMenuLogicPVE>();
    }
}
//当前英雄身上有装备可进化
public class EquipGet2 : EquipGet1
{
    /// <summary>
    /// Met when any of the four filled slots holds a piece that EquipConfig says can evolve. Slots
    /// are checked in order, and the first hit returns.
    /// </summary>
    public override bool isConditionMeet()
    {
        isMeet = false;
        HeroData hero = UserData.Instance.CurrentHero;
        if (hero.equip0 != -1 && IsEvoResEnough(hero.equip0))
        {
            isMeet = true;
            return isMeet;
        }
        if (hero.equip1 != -1 && IsEvoResEnough(hero.equip1))
        {
            isMeet = true;
            return isMeet;
        }
        if (hero.equip2 != -1 && IsEvoResEnough(hero.equip2))
        {
            isMeet = true;
            return isMeet;
        }
        if (hero.equip3 != -1 && IsEvoResEnough(hero.equip3))
        {
            isMeet = true;
            return isMeet;
        }
        return isMeet;
    }
    /// <summary>
    /// CanEvo returning -1 means no evolution is possible for the piece's current enchant level and
    /// evolution count.
    /// </summary>
    private bool IsEvoResEnough(int equipId)
    {
        EquipData dataEquip = UserData.Instance.Equips.SingleOrDefault<EquipData>(s => (long)s.id == equipId);
        if (null == dataEquip)
        {
            return false;
        }
        ///无法升阶
        if (EquipConfig.Instance.CanEvo(dataEquip.equip, dataEquip.enchant, dataEquip.evoCount) == -1)
        {
            return false;
        }
        return true;
    }
    public override string ShowDialogText()
    {
        return "队长，我要更好的装备！";
    }
    public override void PopTargetMenu()
    {
    }
}
//当前英雄身上有装备可强化
public class EquipGet3 : EquipGet1
{
    /// <summary>
    /// Met when any filled slot holds a piece that can be enhanced and that the owned experience
    /// materials can pay for.
    /// </summary>
    public override bool isConditionMeet()
    {
        isMeet = false;
        HeroData hero = UserData.Instance.CurrentHero;
        if (hero.equip0 != -1 && IsUpgradeResEnough(hero.equip0))
        {
            isMeet = true;
            return isMeet;
        }
        if (hero.equip1 != -1 && IsUpgradeResEnough(hero.equip1))
        {
            isMeet = true;
            return isMeet;
        }
        if (hero.equip2 != -1 && IsUpgradeResEnough(hero.equip2))
        {
            isMeet = true;
            return isMeet;
        }
        if (hero.equip3 != -1 && IsUpgradeResEnough(hero.equip3))
        {
            isMeet = true;
            return isMeet;
        }
        return isMeet;
    }
    /// <summary>
    /// Stops at the configured enchant limit, or when EquipUpConfig has no cost (-1) for the
    /// quality and level. Otherwise it sums owned counts of every material until the sum exceeds
    /// the cost. Example: cost 10 with counts 4 and 7 gives 4, then 11 &gt; 10, so true. If the
    /// counts total exactly 10, it returns false.
    /// </summary>
    private bool IsUpgradeResEnough(int equipId)
    {
        EquipData dataEquip = UserData.Instance.Equips.SingleOrDefault<EquipData>(s => (long)s.id == equipId);
        if (null == dataEquip)
        {
            return false;
        }
        //不可强化
        OneEquipConfig configEquip = EquipConfig.Instance.@get(dataEquip.equip);
        if (dataEquip.enchant >= configEquip.limit)
        {
            return false;
        }
        int initEnchant = EquipConfig.Instance.GetInitEnchant(dataEquip.equip);
        int needExp = EquipUpConfig.Instance.Get(configEquip.quality, dataEquip.enchant);
        if (needExp == -1)
        {
            return false;
        }
        int remainExp = needExp;
        int addExp = 0;
        for (int i = 0; i < EquipUpConfig.ExpMaterail.Count; i++)
        {
            var item = UserData.Instance.Items.SingleOrDefault<ItemData>(s => s.itemId == EquipUpConfig.ExpMaterail[i]);
            if (null == item)
            {
                continue;
            }
            addExp += item.count;
            if (addExp > remainExp)
            {
                return true;
            }
        }
        return false;
    }
}

//Pvp对战失败去打装备
public class EquipGet4 : EquipGet1
{

    /// <summary>
    /// Always met. Dialog text and menu actions come from EquipGet1.
    /// </summary>
    public override bool isConditionMeet()
    {

        return true;
    }
}
#endregion

/// <summary>
/// Base for guide trigger conditions. Each subclass decides whether the condition holds and
/// supplies the dialog text, the lose-screen image and description, and the menus to open from
/// normal play or from the lose screen.
/// </summary>
public abstract class GuideConditionBase : SparkBehaviour
{
    /// <summary>
    /// EquipGet1, EquipGet2 and EquipGet3 also store their last isConditionMeet result here.
    /// </summary>
    public bool isMeet;
    public abstract bool isConditionMeet();

    public abstract void PopTargetMenu();
    public abstract string ShowDialogText();
    public abstract Sprite GetLoseImg();
    public abstract string GetLoseDesc();
    public abstract void PopTargetMenuFromLoseMenu();
 
}
