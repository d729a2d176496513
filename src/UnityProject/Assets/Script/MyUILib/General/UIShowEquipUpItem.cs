/*
 * Tracks how many of one material, identified by m_MatId, the player picks, bounded by how many
 * are in the bag. Start wires press handlers on the add and reduce buttons and loads the bag
 * count. A short tap changes the count by one. Holding for more than one second starts a repeating
 * coroutine that speeds up the longer it runs. Every change goes through Add, which clamps the
 * count, refreshes the label and reduce button, and reports through OnMatChange.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia;
using RalbeTia.Models;

public class UIShowEquipUpItem : SparkBehaviour
{
    public UILabel m_NumInBag;
    public UIButton m_btnReduce;
    public UIButton m_btnAdd;
    public int m_MatId;
    /// <summary>
    /// Picked amount, kept within 0 to allCount by Add.
    /// </summary>
    private int addCount;
    private int allCount;
    public Action<int, int, UIShowEquipUpItem> OnMatChange;
    /// <summary>
    /// Set once a hold has started repeating, so that releasing the button does not add one extra
    /// step.
    /// </summary>
    private bool isContinueAdd;
    private bool isContinueReduce;

    public void Start()
    {
        var lis = UIEventListener.Get(m_btnAdd.gameObject);
        lis.onPress = OnAddBtnPress;

        lis = UIEventListener.Get(m_btnReduce.gameObject);
        lis.onPress = OnReduceBtnPress;

        ResetItem();
    }

    public void ResetItem()
    {
        addCount = 0;
        allCount = UserData.Instance.GetItemNum(m_MatId);
        m_NumInBag.text = allCount.ToString();
        m_btnReduce.gameObject.SetActive(false);
    }

    /// <summary>
    /// Steps the picked count back by one, stops any add repeat and refreshes the label; unlike
    /// Add, it does not call OnMatChange.
    /// </summary>
    public void DisableAdd()
    {
        if (addCount > 0)
        {
            addCount--;
        }

        StopCoroutine("ContinueAdd");
        isContinueAdd = false;
        m_btnReduce.gameObject.SetActive(addCount > 0);
        // With nothing picked only the bag total shows, e.g. "12"; otherwise both show, e.g.
        // "3/12".
        m_NumInBag.text = addCount == 0 ? allCount.ToString() : (addCount + "/" + allCount).ToString();
    }

    public void ShowItem(Action<int, int, UIShowEquipUpItem> onMatChange)
    {
        OnMatChange = onMatChange;
    }

    void OnReduceBtnPress(GameObject btn, bool state)
    {
        if (state)
        {
            StartCoroutine("ContinueReduce");
        }
        else
        {
            StopCoroutine("ContinueReduce");
            // A release before the one-second delay has passed counts as a single tap.
            if (!isContinueReduce)
            {
                Add(-1);
            }
            isContinueReduce = false;
        }
    }

    void OnAddBtnPress(GameObject btn, bool state)
    {
        if (state)
        {
            StartCoroutine("ContinueAdd");
        }
        else
        {
            StopCoroutine("ContinueAdd");
            if (!isContinueAdd)
            {
                Add(1);
            }
            isContinueAdd = false;
        }
    }

    /// <summary>
    /// Waits 1 s, then adds one every interval * 0.05 s: 0.5 s, 0.45 s, and so on, down to 0.05 s
    /// from the tenth step on.
    /// </summary>
    IEnumerator ContinueAdd()
    {
        yield return new WaitForSeconds(1f);
        isContinueAdd = true;
        int interval = 10;
        while (true)
        {
            Add(1);
            yield return new WaitForSeconds(interval * 0.05f);
            interval--;
            if (interval <= 1)
            {
                interval = 1;
            }
        }
    }

    /// <summary>
    /// Same pattern for reducing, but over 20 steps of 0.025 s: from 0.5 s down to 0.025 s from the
    /// twentieth step on.
    /// </summary>
    IEnumerator ContinueReduce()
    {
        yield return new WaitForSeconds(1f);
        isContinueReduce = true;
        int interval = 20;
        while (true)
        {
            Add(-1);
            yield return new WaitForSeconds(interval * 0.025f);
            interval--;
            if (interval <= 1)
            {
                interval = 1;
            }
        }
    }

    void Add(int count)
    {
        addCount += count;
        // The clamp stops a held add at allCount, and a bag count of 0 pins the pick at 0.
        addCount = Mathf.Clamp(addCount, 0, allCount);
        m_btnReduce.gameObject.SetActive(addCount > 0);
        // Reaching 0 ends a reduce hold, since the reduce button is hidden at that point.
        if (addCount == 0)
        {
            StopCoroutine("ContinueReduce");
            isContinueReduce = false;
        }
        m_NumInBag.text = addCount == 0 ? allCount.ToString() : (addCount + "/" + allCount).ToString();

        if (OnMatChange != null)
        {
            OnMatChange(m_MatId, addCount, this);
        }
    }
}
