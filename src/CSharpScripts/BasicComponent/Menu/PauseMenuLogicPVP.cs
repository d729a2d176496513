using UnityEngine;
using Spark;
using Spark.Component;
using Rainbow;
#if UNITY_5_1 || UNITY_5_2
using UnityEngine.Networking;
#endif

public class PauseMenuLogicPVP : MenuBase
{
    public override void onStart()
    {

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
            case "btnQuit":
                this.QuitGame();
                break;
            default:
                break;
        }
    }

    void ResumeGame()
    {
        this.unpopMe();
    }

    void QuitGame()
    {
        UIManager.Instance.unpopMenu<BattleMenuLogic>();
        this.unpopMe();
        if (PVPPrepareMenu.selectedPVPType == 0) UIManager.Instance.LoadMainMenuUI("SeasonTaskMenu", "MainMenu");
        else if (PVPPrepareMenu.selectedPVPType == 5) UIManager.Instance.LoadMainMenuUI("GoldCupSubMenu", "MainMenu");
        else if (PVPPrepareMenu.selectedPVPType > 0 && PVPPrepareMenu.selectedPVPType < 5) UIManager.Instance.LoadMainMenuUI("GoldCupSubMenu", "MainMenu");
        else if (PVPPrepareMenu.selectedPVPType == 6) UIManager.Instance.LoadMainMenuUI("UltimateGame", "MainMenu");
        UnityEngine.SceneManagement.SceneManager.LoadScene("Client_Empty");
        RMDEMO_Client.Instance.DisConnect();

        SparkSingleton<DailyTaskManager>.Instance.ReportTaskStatus();
        SparkSingleton<GrowthTaskManager2>.Instance.ReportTaskStatus();

        if (UpperBarLogic.Instance != null)
            UpperBarLogic.Instance.hideMe(false);
    }
}
