/*
 * Shows the charge rewards for activities of type 4, matched by index to the buttons in
 * BtnGetReward. UpdateBtnState reads the activities, sorts them by task id and puts each button
 * into one of three states: claimed and grayed, claimable, or a recharge prompt. A click either
 * reports the task complete and shows the rewards, or opens the shop on its diamond tab.
 * _activitys and _canGetReward are filled by UpdateBtnState and read by ShowShop. Refreshes run on
 * start and again 0.1 s after onChargeResult.
 */
using RalbeTia.GameConfig;
using RalbeTia.Models;
using System.Linq;
using System.Collections.Generic;
using Spark;
using System.Collections;
using UnityEngine;
using Msg;

public class LoginChargeMenu : URMenuBase , IPopupMenu
{
    public bool IsPopup { get; set; }

    public BoxCollider[] BtnGetReward;

    List<DailyTaskStatus> _activitys;
    /// <summary>
    /// Fixed at three slots, indexed in parallel with _activitys and BtnGetReward, so a refresh
    /// expects at most three activities and at least as many buttons.
    /// </summary>
    bool[] _canGetReward = new bool[3];
    public override void onStart()
    {
        base.onStart();
        SparkNotification.Instance.AddListener(this, URTCPClient.EVENT_ON_CHARGE_RESULT);
        UpdateBtnState();
    }

    void UpdateBtnState()
    {
        _activitys = ActiveTaskManager.Instance.CurrentActiveByType(4);
        // With no activities the menu closes and returns before touching any button.
        if (_activitys ==null ||_activitys.Count == 0)
        {
            unpopMe();
            return;
        }

        // Sorting by ascending task id keeps each activity on the same button index across
        // refreshes, which ShowShop relies on when it indexes _activitys by button position.
        _activitys.Sort((x, y) =>
        {
            return SortActivity(x, y);
        });

        for (int i = 0; i < _activitys.Count; ++i)
        {
            DailyTaskStatus act = _activitys[i];
            if (act.rewardGot) //领取过
            {
                _canGetReward[i] = false;
                BtnGetReward[i].enabled = false;
                BtnGetReward[i].transform.FindChild("txt").GetComponent<UILabel>().text = "已领取";
                BtnGetReward[i].gameObject.BeGray();
            }
            else
            {
                // An activity becomes claimable once its progress val reaches the configured
                // target value for its task id, e.g. val 60 against value 60 is claimable, while
                // 59 gets the recharge label.
                EventConfig1.OneTask oneTask = EventConfig3.Instance.task.FirstOrDefault(t => t.id == act.task);
                if (act.val >= oneTask.value)
                {
                    _canGetReward[i] = true;
                    BtnGetReward[i].enabled = true;
                    BtnGetReward[i].transform.FindChild("txt").GetComponent<UILabel>().text = "领取";
                }
                else
                {
                    _canGetReward[i] = false;
                    // The button stays enabled when the target is not met, so a click still
                    // reaches ShowShop and opens the shop instead of claiming.
                    BtnGetReward[i].enabled = true;
                    BtnGetReward[i].transform.FindChild("txt").GetComponent<UILabel>().text = "立即充值";
                }
            }
        }
    }

    public override void OnClick(UnityEngine.GameObject btn)
    {
        base.OnClick(btn);
        if (btn.name == "btnClose")
        {
            unpopMe();
        }
        else
        {
            for (int i = 0; i < BtnGetReward.Length; ++i)
            {
                // The clicked object is matched against each button's game object to find the
                // activity index.
                if (btn == BtnGetReward[i].gameObject)
                {
                    ShowShop(i);
                    break;
                }
            }
        }
    }

    void ShowShop(int index)
    {
        if (_canGetReward[index])
        {
            // On success the button is marked claimed locally without calling UpdateBtnState
            // again; on failure the server message is shown.
            ActiveTaskManager.Instance.ReportTaskComplete(_activitys[index], (result) =>
            {
                if (result.Success)
                {
                    UIManager.Instance.StartCoroutine(showRewardGo(result.Rewards, result.Equips));
                    _canGetReward[index] = false;
                    BtnGetReward[index].enabled = false;
                    BtnGetReward[index].transform.FindChild("txt").GetComponent<UILabel>().text = "已领取";
                    BtnGetReward[index].gameObject.BeGray();
                }
                else
                {
                    URExtensions.PopCommonMenu(UIManager.Instance, result.Message, null);
                }
            });
        }
        else
        {
            // The shop is only opened when it is not already open.
            if (UIManager.Instance.getMenu<ShopMenuLogic>() == null)
            {
                ShopMenuLogic shopMenu = UIManager.Instance.popMenu<ShopMenuLogic>("ShopMenu", true);
                shopMenu.switchTo("btnAddDiamond");
            }
        }
    }

    private IEnumerator showRewardGo(List<BagItem> rewards, List<EquipData> equipdata)
    {
        TrophiesMenuLogic trophicsMenu = UIManager.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
        trophicsMenu.toSelectLevel = false;
        trophicsMenu.setTrophies(rewards, equipdata);

        // Waits for the trophy menu to finish, then runs the level-up check in sequence.
        yield return UIManager.Instance.StartCoroutine(EventWaiter.Wait(trophicsMenu));
        yield return UIManager.Instance.StartCoroutine(ExpManager.Instance.CheckAndPopLevelUpMenu());
    }

    /// <summary>
    /// Orders ascending by task id and returns 0 for equal ids.
    /// </summary>
    int SortActivity(DailyTaskStatus x, DailyTaskStatus y)
    {
        if (x.task < y.task)
        {
            return -1;
        }
        else if (x.task > y.task)
        {
            return 1;
        }

        return 0;
    }

    public void onChargeResult(SparkEvent e)
    {
        StartCoroutine(DelayCheckRMB());
    }

    IEnumerator DelayCheckRMB()
    {
       // Waits 0.1 s before reading the activities again.
       yield return new WaitForSeconds(0.1f);
       UpdateBtnState();
    }
}
