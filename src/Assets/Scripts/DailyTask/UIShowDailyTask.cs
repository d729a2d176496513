/*
 * Builds the daily task list from DailyTaskManager and tracks the overall reward for finishing
 * five tasks. Start hides the template row, then InitTask clones one row per ranked task and
 * UpdateCompleteTask sets the counter and the final-reward button. Each row calls OnRewardGot when
 * its reward is claimed, which rebuilds both the list and the counter. GetReward asks the server
 * for the final reward and, on success, marks it claimed by setting UserData.dailyTaskNum to 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.Models;

public class UIShowDailyTask : SparkBehaviour {

    public GameObject mTaskGo;
    public UIGrid mTaskGrid;

    public UILabel mCompleteTask;
    public GameObject mRewardBtn;

    public GameObject mTxtReward;
    public GameObject mTxtGot;

	// Use this for initialization
	public void Start () {
        mTaskGo.SetActive(false);
        InitTask();
        UpdateCompleteTask();
	}

    /// <summary>
    /// Previous rows are destroyed before cloning, so a rebuild never duplicates them. Rows are
    /// named 1, 2, ... in ranked order and reset to zero position and unit scale after being
    /// parented. The grid is then flagged to lay them out again.
    /// </summary>
    public void InitTask()
    {
        //移除所有的子节点
        var children = mTaskGrid.GetChildList();
        foreach (var child in children)
        {
            mTaskGrid.RemoveChild(child);
            GameObject.Destroy(child.gameObject);
        }

        var data = DailyTaskManager.Instance.GetRankedTask();
        for (int i = 0; i < data.Count; i++)
        {
            var go = mTaskGo.Clone() as GameObject;
            go.SetActive(true);
            go.name = (i + 1).ToString();
            var script = go.GetComponent<UIShowDailyTaskItem>();
            script.Show(data[i], OnRewardGot);
            mTaskGrid.AddChild(go.transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
        }
        mTaskGrid.repositionNow = true;
    }

    private void UpdateCompleteTask()
    {
        // The completed count includes both rewarded tasks and finished-but-unclaimed ones, e.g. 3
        // rewarded plus 2 complete shows 5/5. Under five the button stays grey. At five it is
        // coloured until dailyTaskNum is 1, after which the claimed text shows and the button
        // greys again.
        int completeCount = DailyTaskManager.Instance.GetRewardedTask().Count + DailyTaskManager.Instance.GetCompleteTask().Count;
        mCompleteTask.text = "" + completeCount + "/" + 5;
        if (completeCount < 5)
        {
            mTxtReward.SetActive(true);
            mTxtGot.SetActive(false);
            mRewardBtn.BeGray();
        }
        else{
            if (UserData.Instance.dailyTaskNum == 1)
            {
                mTxtReward.SetActive(false);
                mTxtGot.SetActive(true);
                mRewardBtn.BeGray();
            }
            else
            {
                mTxtReward.SetActive(true);
                mTxtGot.SetActive(false);
                mRewardBtn.BeColours();
            }
        }
    }

    private void OnRewardGot(DailyTaskStatus task)
    {
        InitTask();
        UpdateCompleteTask();
    }

    public void GetReward()
    {
        StartCoroutine(SparkSingleton<URRestClient>.Instance.getDailyTaskFinalReward((result) =>
        {
            if (result.Success)
            {
                StartCoroutine(showRewardGo(result.Rewards));

                UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
                UserData.Instance.processSpecialItems(result.Rewards, result.Equips);
                UserData.Instance.dailyTaskNum = 1;
                UpdateCompleteTask();
            }
            else
            {
                SparkSingleton<UIManager>.Instance.PopCommonMenu(result.Message, null);
            }
        }));
    }

    IEnumerator showRewardGo(List<BagItem> rewards)
    {
        var trophicsMenu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu",true);
        trophicsMenu.toSelectLevel = false;
        trophicsMenu.setTrophies(rewards, null);
        yield return StartCoroutine(EventWaiter.Wait(trophicsMenu));
    }
}
