/*
 * Scene component for the tutorial level. On start it preloads main-menu resources. LoadNextSence
 * either opens a loading menu for the named next scene or, when no name is set, runs the
 * post-tutorial sequence. That sequence loads the main scene and menu, then chains guide steps
 * 2100, 2101, 2102, 2105 and 2106 with the new-pet menu, the activity menu and the naming menu,
 * waiting for each menu to close before moving on.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using RestSharp.Deserializers;

//教学关卡
public class TeachLevel : SparkBehaviour 
{
    public string nextSenceName;

	// Use this for initialization
	void Start () 
    {
		//使用GuideManager3预加载了一部分场景，还有一部分在场景的Awake中预加载；
		//这段时间的UI弹出动画&关闭动画，就是为了让人感觉不到预加载的卡顿
		SparkSingleton<PreLoadManager>.Instance.PreLoadOneRes("MainMenu");
		SparkSingleton<PreLoadManager>.Instance.PreLoadOneRes("Client/Props/PropEffect/MissileEffect5");
		SparkSingleton<PreLoadManager>.Instance.PreLoadOneRes("Client/Images/PetSkill");
	}
	 
    public void LoadNextSence()
    {
        //跳转到下一个场景
       if (nextSenceName == null || nextSenceName == string.Empty)
        {
			SparkSingleton<UIManager>.Instance.unpopMenu<BattleMenuLogic>();
			// The coroutine is run on the RMDEMO_Manager singleton instead of on this component,
			// whose scene TeachLevelFinish replaces.
			SparkSingleton<RMDEMO_Manager>.Instance.StartCoroutine(TeachLevelFinish());
		}
		else
		{
			SparkSingleton<UIManager>.Instance.unpopMenu<BattleMenuLogic>();
			LoadingSceneMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<LoadingSceneMenuLogic>("LoadingSceneMenu");
			menu.sceneName=nextSenceName;
		}
    }
    //教学关卡结束
    System.Collections.IEnumerator TeachLevelFinish()
    {
		SceneManager.LoadScene("Client_NewUI");
		URExtensions.LoadMainMenuUI(SparkSingleton<UIManager>.Instance,"MainMenu");
	
		yield return SparkSingleton<GuideManager2>.Instance.StartCoroutine(SparkSingleton<GuideManager2>.Instance.TriggerGuideAndWait(2100));

		//弹出后再触发宠物解锁，不然宠物的位置会有问题
        NewFunctionMenu menu = SparkSingleton<NewFunctionManager>.Instance.ActiveNewPet(550);
		
		yield return new WaitForSeconds(0.5f);
		//开新功能时，现在地图界面触发引导，打开宠物培养时，再触发宠物培养引导
		SparkSingleton<GuideManager2>.Instance.TriggerGuide(2101);
		
		yield return EventWaiter.Wait(menu);
		// ============新手每日登陆签到奖励引导（领取礼包后关闭菜单）============
		ActivityMenuLogic2 activityMenu = SparkSingleton<UIManager>.Instance.popMenu<ActivityMenuLogic2>("ActivityMenu02");
		// Guide 2102 fires only while the login reward can still be claimed, but the sequence
		// waits for the activity menu to close either way.
		if(!activityMenu.IsLoginRewardExpired()){
			SparkSingleton<GuideManager2>.Instance.TriggerGuide(2102);
		}
		yield return EventWaiter.Wait(activityMenu);


        // ============新手取名字============
        if (RalbeTia.Models.UserData.Instance.id.ToString() == RalbeTia.Models.UserData.Instance.name)
        {
            yield return SparkSingleton<GuideManager2>.Instance.StartCoroutine(SparkSingleton<GuideManager2>.Instance.TriggerGuideAndWait(2105));
            SettingNameMenu setName = SparkSingleton<UIManager>.Instance.popMenu<SettingNameMenu>("SettingNameMenu");
            yield return SparkSingleton<RMDEMO_Manager>.Instance.StartCoroutine(EventWaiter.Wait(setName));
            SparkSingleton<GuideManager2>.Instance.TriggerGuide(2106);
        }
    }
}
