using UnityEngine;
using Spark;
using Spark.Component;
using Rainbow;
using System;
using RestSharp;

using RalbeTia.GameConfig;
using RalbeTia.Models;

#if UNITY_5_1 || UNITY_5_2
using UnityEngine.Networking;
#endif

public class PauseMenuLogicPVE : MenuBase
{
    public override void onStart()
    {
        Time.timeScale = 0;

        //这里需要自动调整遮罩
        Transform mask = this.cachedTransform.FindChild("mask");
        Vector2 size = mask.GetComponent<UI2DSprite>().localSize;
        mask.GetComponent<BoxCollider>().size = new Vector3(size.x, size.y, 1);
    }

    public override void OnClick(GameObject btn)
    {
        if (!OnClickEnable) return;
        base.OnClick(btn);

        string btnName = btn.name;
        switch (btnName)
        {
            case "btnResume":
                this.ResumeGame();
                break;
            case "btnReStart":
                this.RestartGame();
                break;
            case "btnQuit":
                this.QuitGame();
                break;
            default:
                break;
        }
    }
    System.Action onFinish;
    void ResumeGame()
    {
        this.unpopMe();
        var battleMenu = UIManager.Instance.getMenu<BattleMenuLogic>();
        battleMenu.rsc.IsAgnoreTimeScale = true;
        onFinish = battleMenu.rsc.onFinished;
        battleMenu.startCountDown((ulong)Time.realtimeSinceStartup * 1000 + 3000, resume, false);
    }

    void resume()
    {
        if (onFinish != null)
            onFinish();
        Time.timeScale = 1;
        var battleMenu = UIManager.Instance.getMenu<BattleMenuLogic>();
        battleMenu.isBtnEnable = true;
        //回复battle btnenable
    }

    void RestartGame()
    {
        if (UserData.Instance.hp < 1)
        {
            UIManager.Instance.PopCommonMenu("体力不足", null);
            return;
        }
        int level = PVELevelConfig.Instance.level;
        if (UserConfig.Instance.IsMistMode)
        {
            StartCoroutine(SparkSingleton<URRestClient>.Instance.enterMist((MistInfo info) =>
            {
                if (info.Success)
                {
                    // 扣除体力
                    UserData.Instance.hp += info.hp;

                    Time.timeScale = 1;

                    SparkSingleton<UIManager>.Instance.unpopMenu<BattleMenuLogic>();
                    SparkSingleton<UIManager>.Instance.unpopMenu<InkMaskMenuLogic>();
                    this.unpopMe();

                    UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                    SparkSingleton<DailyTaskManager>.Instance.ReportTaskStatus();
                    SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();
                }
                else
                {
                    UIManager.Instance.PopCommonMenu(info.Message, null);
                }
            }));
        }
        else
        {
            int chapterIndex = level / 10;
            int stageIndex = level % 10;
            var useHardMode = UserConfig.Instance.IsOnlyHardMode;
            StartCoroutine(SparkSingleton<URRestClient>.Instance.enterLevel(chapterIndex, stageIndex, useHardMode, (bool reqCompleted, LevelStartResult result) =>
            {
                if (result.Success)
                {
                    Time.timeScale = 1;
                    UserData.Instance.hp = result.Stamia;
                    ClientBattleManager.LevelToken = result.Token;

                    SparkSingleton<UIManager>.Instance.unpopMenu<BattleMenuLogic>();
                    SparkSingleton<UIManager>.Instance.unpopMenu<InkMaskMenuLogic>();
                    this.unpopMe();

                    UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                    SparkSingleton<DailyTaskManager>.Instance.ReportTaskStatus();
                    SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();
                }
                else
                {
                    CommonMenuLogic commonMenu = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu", true);
                    commonMenu.setText(result.Message);
                }
            }));
        }
    }

    void QuitGame()
    {
        Time.timeScale = 1;

        Time.fixedDeltaTime = 0.02f;
        Screen.sleepTimeout = -2;

        UnityEngine.SceneManagement.SceneManager.LoadScene("Client_NewUI");
        UIManager.Instance.unpopMenu<BattleMenuLogic>();
        UIManager.Instance.unpopMenu<InkMaskMenuLogic>();
        GuideManagerEx.Instance.UnPopGuideMenu();
        TweenScale.Begin(this.cachedGameObject, 0.3f, new Vector3(0f, 1f, 1f));
        Invoke("unPopMenu", 0.5f);
        PreLoadManager.Instance.UnLoadRes();
        SparkSingleton<DailyTaskManager>.Instance.ReportTaskStatus();
        SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();
    }

    void unPopMenu()
    {//收起二级菜单
        this.unpopMe();

        UIManager.Instance.LoadMainMenuUI("MainMenu", null);
    }
}
