/*
 * Shows a red dot while the diamond lottery box is free. The check runs after an optional delay
 * and the lottery-config build, and again on each box-purchase notification.
 */
using UnityEngine;
using System.Collections;
using Spark;
using RalbeTia.GameConfig;

public class RedIconBox : MonoBehaviour
{
    public UI2DSprite guideIcon;
    public float delayTime;

    // Use this for initialization
    void Start()
    {
        // The delay coroutine runs on the UIManager, so deactivating this object does not stop it;
        // the nested config build is still started on this component.
        SparkSingleton<UIManager>.Instance.StartCoroutine(DelayShowIcon());
        SparkNotification.Instance.AddListener(this, LotteryBoxLogic.EVENT_BUY_BOX);
    }

    public void onBuyLotteryBox(SparkEvent e)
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
        if (!LotteryBoxConfig.Inited)
        {
            yield return StartCoroutine(LotteryBoxConfig.BuildInstance());
        }
        ShowIcon();
    }

    void ShowIcon()
    {
        bool showIcon = LotteryBoxConfig.Instance.IsFree(LotteryBOX.DIAMONDBOX);
        if (showIcon)
        {
            guideIcon.enabled = true;
        }
        else
        {
            guideIcon.enabled = false;
        }
    }
}
