/*
 * Drives the star-reward chest panel: a star progress bar, three chests whose look and collider
 * follow a BoxStatus each, and a big chest that toggles the row open or closed. SetValues draws
 * the states and counts the chests that can open, which turns on the big chest's animator.
 * Clicking such a chest shows its opening child and asks the server to open it. On success the
 * user's opened chests and currencies are updated, the chest is marked opened and the rewards menu
 * is shown. IsEventFinished lets waiters wait until that menu has closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia;
using RalbeTia.Models;
using RalbeTia.GameConfig;
//升星条款，关卡宝箱面版
public class UIShowStarBox : MenuBase , IWaitEvent
{
    public Transform itemContainer;
    public UILabel textStar;
    public UISlider slider;

    public Transform bigBox;
    public List<Transform> boxes;

    public Animator BoxAnim;
    public Animator SwitchAnim;

    /// <summary>
    /// Star category sent to the server and used to key opened chests.
    /// </summary>
    private int Sence;//记录当前星级类型
    private int canOpenCount;
    /// <summary>
    /// Set once the rewards menu from a chest opening has closed; IsEventFinished reads it.
    /// </summary>
    private bool finished = false;//用于异步回调显示

    public enum BoxStatus
    {
        opened,
        canOpen,
        closed
    }

    private bool isAllBoxShow;
    
    //设星，要和显示同步
    public void SetValues(int starCount, int maxCount, int sence, List<BoxStatus> status)
    {
        canOpenCount = 0;
        textStar.text = starCount.ToString() + "/" + maxCount.ToString();
        // Float division, so 12 of 30 stars gives 0.4; a maxCount of 0 gives NaN or infinity
        // instead of throwing.
        slider.value = (float)starCount / (float)maxCount;
        // Each status entry drives the chest at the same index, so status must not be longer than
        // boxes. Exactly one of the opened, canOpen and closed children is shown, and only canOpen
        // leaves the collider on.
        for (int i = 0; i < status.Count; i++)
        {
            DisableAllChild(boxes[i]);
            switch (status[i])
            {
                case BoxStatus.opened:
                    boxes[i].GetComponent<BoxCollider>().enabled = false;
                    boxes[i].Find("opened").gameObject.SetActive(true);
                    break;
                case BoxStatus.canOpen:
                    boxes[i].GetComponent<BoxCollider>().enabled = true;
                    boxes[i].Find("canOpen").gameObject.SetActive(true);
                    canOpenCount++;
                    break;
                case BoxStatus.closed:
                    boxes[i].GetComponent<BoxCollider>().enabled = false;
                    boxes[i].Find("closed").gameObject.SetActive(true);
                    break;
            }
        }
        //保存当前星级类型
        Sence = sence;
        UpdateRedIcon();
    } 

    void DisableAllChild(Transform trans)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            trans.GetChild(i).gameObject.SetActive(false);
        }
    }

    public override void OnClick(GameObject btn)
    {
        if (!OnClickEnable)
        {
            return;
        }
        base.OnClick(btn);
        // Dispatches on the clicked object's name, so the chests must be named box0 to box2 and
        // the toggle bigBox.
        switch (btn.name)
        {
            case "bigBox":
                SwitchItemBox();
                break;
            case "box0":
                OpenBox(0);
                break;
            case "box1":
                OpenBox(1);
                break;
            case "box2":
                OpenBox(2);
                break;
        }
    }

    void UpdateRedIcon()
    {
        // The big chest animates only while at least one chest can be opened.
        if (canOpenCount > 0)
        {
            BoxAnim.enabled = true;
        }
        else
        {
            BoxAnim.enabled = false;
        }
    }

    //打开宝箱的处理逻辑
    void OpenBox(int index)
    {
        // The opening child stays visible while the request is pending.
        DisableAllChild(boxes[index]);
        boxes[index].Find("opening").gameObject.SetActive(true);
        StartCoroutine(
            SparkSingleton<URRestClient>.Instance.openStarTreasureBox(
                Sence,
                index,
                (result) =>
                {
                    if (result.Success)
                    {
                        // Opened chests are keyed as category * 3 + index, e.g. category 2, chest
                        // 1 gives 7.
                        UserData.Instance.OpenedTreasureBoxes.Add(Sence * 3 + index);
                        UserDataExt.processUpperbarItems(UserData.Instance, result.Gold, result.Diamond, result.Energy, result.Stamia);
                        StartCoroutine(showRewardCo((List<BagItem>)result.Rewards));
                        UserDataExt.processSpecialItems(UserData.Instance, result.Rewards, result.Equips);
                        DisableAllChild(boxes[index]);
                        boxes[index].GetComponent<BoxCollider>().enabled = false;
                        boxes[index].Find("opened").gameObject.SetActive(true);
                        // The animator is refreshed from this count at the next SetValues or
                        // big-chest toggle.
                        canOpenCount--;
                    }
                    else
                    {
                        // On failure the server message appears in a common popup, and the chest
                        // keeps showing its opening child.
                        CommonMenuLogic menu = SparkSingleton<UIManager>.Instance.popMenu<CommonMenuLogic>("CommonMenu", true);
                        menu.setText(result.Message);
                    }
                }));
    }

    private System.Collections.IEnumerator showRewardCo(List<BagItem> rewards)
    {
        TrophiesMenuLogic trophicsMenu = SparkSingleton<UIManager>.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu", true);
        trophicsMenu.toSelectLevel = false;
        trophicsMenu.setTrophies(rewards, null, 0);
        // Waits until the trophies menu reports it is done, then sets finished.
        yield return StartCoroutine(EventWaiter.Wait(trophicsMenu));
        finished = true;
    }

    public bool IsEventFinished(object evt)
    {
        return finished;
    }

    void SwitchItemBox()
    {
        // Toggles between the open and closed views; the animator is refreshed in both cases.
        if (isAllBoxShow)
        {
            SwitchAnim.Play("close");

            bigBox.Find("open").gameObject.SetActive(false);
            bigBox.Find("close").gameObject.SetActive(true);

            UpdateRedIcon();
        }
        else
        {
            SwitchAnim.Play("open");
            bigBox.Find("open").gameObject.SetActive(true);
            bigBox.Find("close").gameObject.SetActive(false);

            UpdateRedIcon();
        }
        isAllBoxShow = !isAllBoxShow;

    }
}
