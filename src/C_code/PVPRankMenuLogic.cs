/*
 * Builds the post-battle results list for a PVP match and returns to the right main-menu screen
 * when the result is confirmed. Init leaves the demo, stores the callback and pushes the rank and
 * bounty results into ClientBattleManager. It then clones one row per participant from the prefab
 * that matches PVPPrepareMenu.selectedPVPType: type 0 uses rank rows, types 1 to 5 use bounty rows
 * and type 6 uses black rows. The confirm button appears after one second. Confirming loads a menu
 * chosen by rewardPVPType and then runs the stored callback.
 */
using UnityEngine;
using System.Collections.Generic;
using RalbeTia.Models;
using System.Collections;
using RalbeTia.GameConfig;
using SparkLog = Spark.SparkLog;
using System;

public class PVPRankMenuLogic : URMenuBase {
    public GameObject RankPref, BountyPref, BlackPref;
    public GameObject m_btnConfirm;
    public UIGrid Grid;
    /// <summary>
    /// Runs after ReturnMainMenu when btnConfirm is pressed; it may be null.
    /// </summary>
    private Action _callback;


    public void Init(RankPVPResult rReward, BountyPVPResult bReward, Action callback = null)
    {
        SparkSingleton<RMDEMO_Manager>.Instance.CheckPopMenu();//退出demo
        _callback = callback;
        // Results are stored before any row is built, because every row reads its rank through
        // GetBattleResultById.
        SparkSingleton<ClientBattleManager>.Instance.UpdateHeroRank(rReward,bReward);
        // A type outside 0 to 6 builds no rows, but the confirm button still appears after the
        // delay.
        switch (PVPPrepareMenu.selectedPVPType)
        {
            case 0:
                InitRank(rReward, bReward);
                break;
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
                InitBounty(rReward, bReward);
                break;
            case 6:
                InitBlack(rReward, bReward);
                break;
        }
        // Hidden here and re-shown by the coroutine after one second, so the screen cannot be
        // dismissed during the first second.
        m_btnConfirm.SetActive(false);
        StartCoroutine(enableBtnConfirm()); 
    }

    IEnumerator enableBtnConfirm()
    {
        yield return new WaitForSeconds(1.0f);
        m_btnConfirm.SetActive(true);
    }

    void InitRank(RankPVPResult rReward, BountyPVPResult bReward)
    {
        AccountWaitInfo[] infos = SparkSingleton<ClientBattleManager>.Instance.PVPHeroInfo;
        for (int i = 0; i < infos.Length; i++)
        {
            GameObject go = SparkExtensions.Clone(RankPref);
            go.SetActive(true);
            
            var res = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById((int)infos[i].id);
            // Each row object is named after that participant's rank.
            go.name = res.rank.ToString();
            go.GetComponent<UIShowRankInfoRank>().Init((int)infos[i].id, rReward, bReward);
            go.setParent(Grid.transform);
        }
        Grid.repositionNow = true;
    }

    void InitBounty(RankPVPResult rReward, BountyPVPResult bReward)
    {
        AccountWaitInfo[] infos = SparkSingleton<ClientBattleManager>.Instance.PVPHeroInfo;
        for (int i = 0; i < infos.Length; i++)
        {
            var go = SparkExtensions.Clone(BountyPref);
            // A failure while setting up a bounty row is logged and that clone is destroyed, so
            // the remaining participants still get their rows.
            try
            {
                go.SetActive(true);
                var res = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById((int)infos[i].id);
                go.name = res.rank.ToString();
                go.GetComponent<UIShowRankInfoBounty>().Init((int)infos[i].id, rReward, bReward); 
                go.setParent(Grid.transform); 
            }
            catch (Exception ex)
            {
                SparkLog.LogError(ex.Message + ex.StackTrace);
                Destroy(go);
            }
        }

        Grid.repositionNow = true;
    }

    void InitBlack(RankPVPResult rReward, BountyPVPResult bReward)
    {
        AccountWaitInfo[] infos = SparkSingleton<ClientBattleManager>.Instance.PVPHeroInfo;
        // Battle results are reset by victory count before the rows read ranks, so black-mode
        // ranks reflect that ordering.
        SparkSingleton<ClientBattleManager>.Instance.ResetBattleResultByVictoryCount();
        for (int i = 0; i < infos.Length; i++)
        {
            GameObject go = SparkExtensions.Clone(BlackPref);
            go.SetActive(true);
            var res = SparkSingleton<ClientBattleManager>.Instance.GetBattleResultById ((int)infos [i].id);
            go.name = res.rank.ToString ();
            go.GetComponent<UIShowRankInfoBlack> ().Init ((int)infos [i].id, rReward, bReward);
            go.setParent(Grid.transform);
        }
        Grid.repositionNow = true;
    }


    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);

        if (btn.name == "btnConfirm")
        {
            ReturnMainMenu();
            if (_callback != null)
            {
                _callback();
            }
        }
    }

    private void ReturnMainMenu()
    {
        if (UpperBarLogic.Instance != null) UpperBarLogic.Instance.hideMe(false);
        // The return target comes from rewardPVPType, not selectedPVPType, and is read before the
        // disconnect and unpopMe.
        int pvpType = PVPPrepareMenu.rewardPVPType;
        RMDEMO_Client.Instance.DisConnect();
        unpopMe();
        // 0 opens SeasonTaskMenu, 1 to 5 open GoldCupSubMenu and 6 opens UltimateGame. Any other
        // value loads no menu, but OpenEnter still runs.
        if (pvpType == 0)
        {
            URExtensions.LoadMainMenuUI(SparkSingleton<UIManager>.Instance, "SeasonTaskMenu", "MainMenu");
        } 
        else if (pvpType == 5)
        {
            URExtensions.LoadMainMenuUI(SparkSingleton<UIManager>.Instance, "GoldCupSubMenu", "MainMenu");
        }
        else if (pvpType > 0 && pvpType < 5)
        {
            URExtensions.LoadMainMenuUI(SparkSingleton<UIManager>.Instance, "GoldCupSubMenu", "MainMenu");
        }
        else if (pvpType == 6)
        {
            URExtensions.LoadMainMenuUI(SparkSingleton<UIManager>.Instance, "UltimateGame", "MainMenu");
        }
        TaskPopTipBoxLogic.OpenEnter();
    }
}
