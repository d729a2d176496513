/*
 * Draws one day of a sign-in reward row: the reward icon with a clickable info collider, the
 * amount, a "day N" label and a state overlay. Several entry points fill the slot from different
 * data: an explicit ItemState, a loot pool, or a first-week reward checked against the user's
 * signed days. They share ResetStatu, which lights only the chosen marker among Receive, TimeOut
 * and Complete. Day labels are one-based, built from a zero-based index.
 */
using UnityEngine;
using System.Collections.Generic;
using RalbeTia.Models;
using RalbeTia.GameConfig;

public class UIShowSignAwardItem : SparkBehaviour
{
    public UIButton button;
    public Transform itemIcon;
    public UILabel rewardNum;
    public UILabel texDay;//替换原先的“今日礼物”
    public GameObject hasGet;
    public Transform ShineEffect;

    public GameObject Mask;//覆盖层，隔壁显示“已领取，今日未领取”

    public GameObject BGNormal;
    public GameObject BGChecked;

    public GameObject Receive;
    public GameObject TimeOut;
    public GameObject Complete;

    public int itemId
    {
        get;
        set;
    }

    private BagItem bagItem;
    private int quantity;
    private bool canget;
    int dayIndex;
    bool isSpecBox;
    bool isGiftBox;
    private GameObject itemEffect;

    public void ShowItemInActivity(int indexItem, OneFirstWeekReward reward, ItemState itemState)
    {
        // Clears old icons so repeated calls do not stack them. Destroy takes effect at the end of
        // the frame, so childCount does not change during this loop.
        for (int i = 0; i < itemIcon.childCount; ++i)
        {
            Object.Destroy(itemIcon.GetChild(i).gameObject);
        }

        //显示物品
        GameObject clonedItem = ItemConfig.Instance.GetItemIconPrefab(reward.item.ToString());
        clonedItem.setParent(itemIcon);
        clonedItem.transform.localScale = new Vector3(0.92f, 0.92f, 0.92f);

        // The prefab needs a child named icon with a BoxCollider; turning the collider on makes
        // ShowItemInfoLogic respond to clicks.
        Transform itemT = clonedItem.transform.FindChild("icon");
        itemT.gameObject.AddComponent<ShowItemInfoLogic>().Init(reward.item);
        itemT.GetComponent<BoxCollider>().enabled = true;

        // Index 0 shows as day 1.
        texDay.text = string.Format("第{0}天", indexItem + 1);
        
        rewardNum.text = reward.quantity.ToString();

        //状态设置
        if (itemState == ItemState.S_TodayPushed)//今天可以领取
        {
            Mask.SetActive(true);
            ResetStatu(Receive);
            BGChecked.SetActive(false);
        }
        else if (itemState == ItemState.S_Timeout)//超时未领取
        {
            Mask.SetActive(true);
            ResetStatu(TimeOut);
            BGChecked.SetActive(false);
        }
        else if (itemState == ItemState.S_TodayRecevice)//已领取
        {
            // Looks the same as S_TodayPushed: mask plus the Receive marker.
            Mask.SetActive(true);
            ResetStatu(Receive);
            BGChecked.SetActive(false);
        }
        else if (itemState == ItemState.S_TodayNULL)//今日未签到
        {
            // A day not signed today is highlighted instead of masked.
            Mask.SetActive(false);
            BGChecked.SetActive(true);
        }
        else if (itemState == ItemState.S_NUll)//正常
        {
            Mask.SetActive(false);
            BGChecked.SetActive(false);
        }
    }

    /// <summary>
    /// Applies only the state overlay and leaves the icon and labels as they are; the branches
    /// match the full overload.
    /// </summary>
    public void ShowItemInActivity(ItemState itemState)
    {
        //状态设置
        if (itemState == ItemState.S_TodayPushed)//今天可以领取
        {
            Mask.SetActive(true);
            ResetStatu(Receive);
            BGChecked.SetActive(false);
        }
        else if (itemState == ItemState.S_Timeout)//超时未领取
        {
            Mask.SetActive(true);
            ResetStatu(TimeOut);
            BGChecked.SetActive(false);
        }
        else if (itemState == ItemState.S_TodayRecevice)//已领取
        {
            Mask.SetActive(true);
            ResetStatu(Receive);
            BGChecked.SetActive(false);
        }
        else if (itemState == ItemState.S_TodayNULL)//今日未签到
        {
            Mask.SetActive(false);
            BGChecked.SetActive(true);
        }
        else if (itemState == ItemState.S_NUll)//正常
        {
            Mask.SetActive(false);
            BGChecked.SetActive(false);
        }
    }

    public void InitShow(int Id, List<int> awards, int FillCheckDays)
    {
        int poolId = 0;
        int count = 0;
        // awards[0] is read as the loot pool id; with fewer than two entries, pool 0 is looked up.
        if (awards.Count >= 2)
        {
            poolId = awards[0];
            count = awards[1];
        }

        var list = LootConfig.Instance.GetLootItem(poolId);
        // Only the first loot entry of the pool is shown.
        var item = list[0];

        // Returns early when this item is already shown, so the icon is not added a second time.
        if (itemId == item.id)
        {
            //skip repeat
            return;
        }
        itemId = item.id;
        //显示物品
        GameObject clonedItem = ItemConfig.Instance.GetItemIconPrefab(item.id.ToString());
        clonedItem.setParent(itemIcon);

        Transform itemT = clonedItem.transform.FindChild("icon");
        itemT.gameObject.AddComponent<ShowItemInfoLogic>().Init(item.id);
        itemT.GetComponent<BoxCollider>().enabled = true;

        rewardNum.text = item.quantity.ToString();

        //设置礼物+天数 替换
        texDay.text = string.Format("第{0}天", Id + 1);
    }


    public void InitShowWeekInActivityMenu(int id, int targetId, OneFirstWeekReward rewarditem, bool isTimeOut)
    {
        GameObject clonedItem = null;
        // The icon is created only when the container is empty. If an icon is already there,
        // nothing below runs, Init included, so labels and state stay as they were.
        if (itemIcon.childCount <= 0)
        {
            clonedItem = ItemConfig.Instance.GetItemIconPrefab(rewarditem.item.ToString());
            clonedItem.setParent(itemIcon);
            clonedItem.transform.localScale = new Vector3(0.92f, 0.92f, 0.92f);
        }
        if (clonedItem != null)
        {
            Transform itemT = clonedItem.transform.FindChild("icon");

            itemT.gameObject.AddComponent<ShowItemInfoLogic>().Init(rewarditem.item);
            itemT.GetComponent<BoxCollider>().enabled = true;

            Init(id, targetId, rewarditem, isTimeOut);
        }
    }

    public void InitShowWeek(int id, int targetId ,OneFirstWeekReward rewarditem, bool isTimeOut)
    {
        //显示物品
        GameObject clonedItem = ItemConfig.Instance.GetItemIconPrefab(rewarditem.item.ToString());
        // Unlike the menu variant, this always instantiates the prefab and always runs Init; the
        // new instance is placed under itemIcon only when the container is empty.
        if (itemIcon.childCount <= 0)
        {
            clonedItem.setParent(itemIcon);
        }       

        Transform itemT = clonedItem.transform.FindChild("icon");
        itemT.gameObject.AddComponent<ShowItemInfoLogic>().Init(rewarditem.item);
        itemT.GetComponent<BoxCollider>().enabled = true;

        Init(id, targetId, rewarditem, isTimeOut);
    }


    private void Init(int id, int targetId, OneFirstWeekReward rewardItem, bool isTimeOut)
    {
        OneItem itemIDInfo = ItemConfig.Instance.GetItemData(rewardItem.item);

        // Items of type 34 and 36 show no amount.
        if (itemIDInfo!=null &&(itemIDInfo.type ==34 ||itemIDInfo.type==36) )
        {
            rewardNum.text = string.Empty;
        }
        else
        {
            rewardNum.text = rewardItem.quantity.ToString();
        }

        texDay.text = string.Format("第{0}天", id + 1);

        //检查弹出的标志
        bool isNeedPopupOpened = ActivityManager.isNeeedPopup;
        FirstWeekSignData firstWeekData = ActivityManager.Instance.FirstWeekSignData;

        string signedDays = UserData.Instance.checkInData.weekDaysStr.ToString();//先前已签天数
        int todayCanSignIndex = firstWeekData.ToDays;//第几天可以签到        

        //是已领取
        if (IsContain(signedDays, id))
        {
            Mask.SetActive(true);
            ResetStatu(Receive);            
        }
        else if(isTimeOut)//超时未领取
        {
            Mask.SetActive(true);
            ResetStatu(TimeOut);           
        }
        else
        {
            Mask.SetActive(false);
        }


        if (targetId == id && isNeedPopupOpened)
        {
            BGNormal.SetActive(false);
            BGChecked.SetActive(true);
        }
        else
        {
            BGNormal.SetActive(true);
            BGChecked.SetActive(false);
        }
    }


    /// <summary>
    /// Hides the other two markers and shows Obj, which is expected to be one of Receive, TimeOut
    /// or Complete.
    /// </summary>
    void ResetStatu(GameObject Obj)
    {
        if (Obj != Receive)
            Receive.SetActive(false);
        if (Obj != TimeOut)
            TimeOut.SetActive(false);
        if (Obj != Complete)
            Complete.SetActive(false);

        Obj.SetActive(true);
    }

    /// <summary>
    /// Each character is parsed as a one-based day and compared with the zero-based index, e.g.
    /// "13" contains indexes 0 and 2. int.Parse throws on any character that is not a digit.
    /// </summary>
    bool IsContain(string str, int index)
    {
        bool result = false;
        char[] chars = str.ToCharArray();

        for (int i = 0; i < chars.Length; i++)
        {
            if (int.Parse(chars[i].ToString()) - 1 == index)
            {
                result = true;
                break;
            }
        }
        return result;
    }
}
