/*
 * Shows a red dot for new equipment by comparing counts. The check runs after an optional delay
 * and on every item-change notification.
 */
using UnityEngine;
using System.Collections;
using Spark;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class RedIconEquip : MonoBehaviour
{
    public UI2DSprite guideIcon;
    public float delayTime;
    // Use this for initialization
    void Start()
    {
        StartCoroutine(DelayShowIcon());
        SparkNotification.Instance.AddListener(this, UserDataExt.EVT_ON_ITEM_CHANGE);
    }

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

        int showedEquip = NewItemConfig.Instance.GetShoweEquips().Count;
        int newEquip = UserData.Instance.Equips.Count;

        // Only counts are compared, not which equips they are. For example, 5 owned and 3 shown
        // lights the dot, while 3 owned and 3 shown hides it.
        if (newEquip > showedEquip)
        {
            guideIcon.enabled = true;
        }
        else
        {
            guideIcon.enabled = false;
        }
    }
}
