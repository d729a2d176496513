/*
 * Lights the bag red dot when the player holds at least one item of a listed config type that is
 * still on a per-user unseen list kept in PlayerPrefs. The check runs once after an optional delay
 * and again on each item-change notification registered in Start.
 */
using UnityEngine;
using System.Collections;
using Spark;
using RalbeTia.Models;
using System.Linq;
using System.Collections.Generic;
using RalbeTia.GameConfig;

public class RedIconBag : MonoBehaviour
{
    public UI2DSprite guideIcon;
    public float delayTime;
    List<int> bagType = new List<int>() { 26, 27, 31, 32, 28, 29, 14, 15, 30 };
    /// <summary>
    /// Config item types that can raise the dot. An item whose config entry is missing is ignored.
    /// </summary>
    List<int> _allType = new List<int>() { 14, 15, 26, 27, 28, 29, 30, 31, 32 };
    // Use this for initialization
    void Start()
    {
        StartCoroutine(DelayShowIcon());
        
        SparkNotification.Instance.AddListener(this, UserDataExt.EVT_ON_ITEM_CHANGE);
    }

    //从背包中收到道具，弹出红点
    public void OnItemChange(SparkEvent e)
    {
        ShowIcon();
    }

    IEnumerator DelayShowIcon()
    {
        //随机数延迟 防止太多人同时发请求
        if (delayTime > 0)
        {
            yield return new WaitForSeconds(delayTime);
        }
        ShowIcon();
    }

    void ShowIcon()
    {
        List<string> unSeeItemIdList = GetLocalUnSeeItemIdList();

        //因为新手可能进入弹窗很多情况下道具奖励拿不完 这里加上item是否在背包内的判断
        List<ItemData> showableList = UserData.Instance.Items.Where(item=>item.count > 0 && ItemConfig.Instance.GetItemData(item.itemId) != null && _allType.IndexOf(ItemConfig.Instance.GetItemData(item.itemId).type) != -1).ToList();
        // Only items with a positive count take part, so an unseen id the player no longer holds
        // does not light the dot. Ids are compared as strings against the stored list.
        if(showableList.Any(item=> unSeeItemIdList.IndexOf(item.itemId.ToString()) != -1))
        {
            guideIcon.enabled = true;
        }
        else
        {
            guideIcon.enabled = false;
        }
    }

    /// <summary>
    /// When nothing is stored for this user, every config key is returned, so every held item of a
    /// listed type counts as unseen. Otherwise the stored value is decoded as a JSON array, and
    /// Cast throws if an entry is not a string.
    /// </summary>
    private List<string> GetLocalUnSeeItemIdList()
    {
        var localDataStr = PlayerPrefs.GetString(UserData.Instance.id + "UnSeeItem");
        if (string.IsNullOrEmpty(localDataStr))
        {
            var defaultHasSeeItemIdList = ItemConfig.Instance.Keys.ToList();
            return defaultHasSeeItemIdList;
        }
        else
        {
            ArrayList localDataStrList = (ArrayList)MiniJSON.jsonDecode(localDataStr);
            List<string> localHasSeeItemList = localDataStrList.Cast<string>().ToList();
            return localHasSeeItemList;
        }
    }
}
