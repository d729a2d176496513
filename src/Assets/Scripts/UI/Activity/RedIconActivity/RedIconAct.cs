/*
 * Shows a red dot when the weekly-reward config reports something can be checked. The check runs
 * after an optional delay and after the lottery-box and weekly-reward configs have been built, in
 * that order.
 */
using UnityEngine;
using System.Collections;
using RalbeTia.Models;
using RalbeTia.GameConfig;

public class RedIconAct : MonoBehaviour
{
    public UI2DSprite guideIcon;
    public float delayTime;
    
    // Use this for initialization
    void Start()
    {
        StartCoroutine(DelayShowIcon());
    }

    IEnumerator DelayShowIcon()
    {
        //随机数延迟 防止太多人同时发请求
        if (delayTime > 0)
        {
            yield return new WaitForSeconds(delayTime);
        }

        // The lottery config is built only if not yet inited. The weekly-reward build runs every
        // time, before ShowIcon reads its instance.
        if (!LotteryBoxConfig.Inited)
        {
            yield return StartCoroutine(LotteryBoxConfig.BuildInstance());
        }
        yield return StartCoroutine(WeekRewardConfig.BuildWeekRewardInstance());
        ShowIcon();


    }

    void ShowIcon()
    {

        if (WeekRewardConfig.Instance.CanCheck())
        {

            guideIcon.enabled = true;


        }
        else
        {
            guideIcon.enabled = false;
        }
    }
}
