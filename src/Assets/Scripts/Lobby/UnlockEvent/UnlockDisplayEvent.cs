/*
 * Toggles two objects for one unlock event every time the component is enabled. obj_0 alone shows
 * when the event's conditions are not met or its new-function mark has already been seen, and
 * obj_1 alone shows when the conditions are met but the mark is unseen. The seen state lives in
 * NewFunConfig under the key 1000 plus eventIndex, so eventIndex 301 uses "1301", and OnTagClike
 * sets and saves it.
 */
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using UnityEngine;

public class UnlockDisplayEvent : SparkBehaviour
{
    /// <summary>
    /// 需要与配置名对应
    /// </summary>
    public int eventIndex;    //控件的独特域名

    /// <summary>
    /// The two lists below are parallel: unlockValue[i] is the threshold compared with
    /// user_Value[i], so user_Value needs at least as many entries.
    /// </summary>
    private List<int> unlockCondition;   //开放条件
    private List<int> unlockValue;        //开放条件值
    private List<int> user_Value;//user condition value

    /// <summary>
    /// old 
    /// </summary>
    public GameObject obj_0;   //需要判断的
    public GameObject obj_1;   //红点状态
    /// <summary>
    /// when show conditon
    /// </summary>
    private bool isNeedDisPlay;


    public static bool isDifficultCliked;
    /// <summary>
    /// Written only by the component whose eventIndex is 301, and it copies that component's
    /// display result.
    /// </summary>
    public static bool isDifficultMeet;

    private int eventIndexCache;

    void OnEnable()
    {
        // The key is computed before the UserData check. When UserData is missing, the method
        // returns and both objects keep their current states.
        eventIndexCache = 1000 + eventIndex;
        if (UserData.Instance == null)
            return;

        InitData();
        if(eventIndex == 301)
            isDifficultMeet = isNeedDisPlay;
    
        if (isNeedDisPlay == false)
        {
            obj_0.SetActive(true);
            obj_1.SetActive(false);
        }
        else
        {
            if (NewFunConfig.Instance[eventIndexCache.ToString()].IsShowed)
            {
                obj_0.SetActive(true);
                obj_1.SetActive(false);
            }
            else
            {
                obj_0.SetActive(false);
                obj_1.SetActive(true);
            
            }
        }
    }

    private void InitData()
    {
        OneUnlockEvent newUnlockEvent = UnlockEventConfig.Instance.Get(eventIndex);

        // Adds an unseen entry for the key when it is missing, so the lookups in OnEnable and
        // OnTagClike always find one. The new entry is not saved here.
        if(!NewFunConfig.Instance.ContainsKey(eventIndexCache.ToString()))
        {
           
            NewFunConfig.Instance.Add(
                eventIndexCache.ToString(),
                    (new NewFun() { IsShowed = false })
                );
        }
       

        if (newUnlockEvent != null)
        {
            unlockCondition = newUnlockEvent.UnlockCondition;
            unlockValue = newUnlockEvent.UnlockValue;
            user_Value = UnlockEventConfig.Instance.myValue(eventIndex);
            //Try To Check
            isNeedDisPlay = IsNeedDisPlay(newUnlockEvent.isBoth);
        }
        else
        {
            // In this case isNeedDisPlay keeps its previous value, which is false on the first
            // enable.
            Debug.LogError("Can't Find UnlockEventConfigIndex,OneUnlockEvent is Null");
        }
    }

    /// <summary>
    /// When isBoth is set, every user value must reach its threshold; otherwise any one is enough.
    /// For example, thresholds [10, 3] with values [12, 2] give false with isBoth and true without
    /// it. An empty list gives true with isBoth and false without it.
    /// </summary>
    private bool IsNeedDisPlay(bool isBothSuitable)
    {
        if (isBothSuitable)
        {
            for (int i = 0; i < unlockValue.Count; ++i)
            {
                if (user_Value[i] < unlockValue[i])
                {
                    return false;
                }
            }
            return true;
        }
        else
        {
            for (int i = 0; i < unlockValue.Count; ++i)
            {
                if (user_Value[i] >= unlockValue[i])
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Records the mark as seen only when the conditions were met at the last enable. The objects
    /// themselves are not toggled here; that happens on the next OnEnable.
    /// </summary>
    public void OnTagClike()
    {

        if(isNeedDisPlay)
        {
            NewFunConfig.Instance[eventIndexCache.ToString()].IsShowed = true;

            NewFunConfig.Instance.LocalSave();
        }
    }

}
