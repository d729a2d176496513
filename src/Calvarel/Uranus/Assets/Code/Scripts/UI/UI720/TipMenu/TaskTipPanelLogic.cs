/*
 * Animates one task-progress tip inside the popup box. Init (daily) or InitGrowthTask (growth)
 * fills the text, icon and up to two reward icons from config using the old snapshot, sets the bar
 * to the old fraction and starts SetNewDailyTaskValue. That coroutine slides the tip to a slot
 * chosen by its index, grows the bar to the new fraction, then updates the count text. When the
 * new value reaches the target, it also plays a completion animation.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using System;

/// <summary>
/// 脚本挂在TaskTipParent下
/// </summary>
public class TaskTipPanelLogic : SparkBehaviour
{
    /// <summary>
    /// Vertical spacing between tip slots, in local units.
    /// </summary>
    private const float height = 110f;
    public UILabel contentLabel;
    public Action onOKClicked;
    public GameObject effectDown;
    public UI2DSprite ImagIcon;
    public UILabel  txtTaskType;
    public UILabel  txtDescribe;
    public UILabel txtAward1;
    public TaskPopTipBoxLogic taskPopTipBoxLogic;
   public UI2DSprite ImgBar1;
    public UILabel TxtTask;
    public UISlider ProgressBar;
   public UI2DSprite[] ImgAwards;     // 奖励图标
   public UILabel[] TxtAwards;        // 奖励数量
   float oldVal;
    float newVal;
    int itemIndex;
    int index;
    public void setText(string text)
    {
        contentLabel.text = text;
    }

    public void Init(DailyTaskStatus newTask, DailyTaskStatus oldTask, int index) // action 每日任务
    {
        var task = DailyTaskConfig.Instance.get(oldTask.task);
        txtDescribe.text = string.Format("{0}", task.name);
        txtTaskType.text = task.title;
        ImagIcon.sprite2D = ItemConfig.Instance.GetGrowthTaskIcon(task.icon);
        TxtTask.text = oldTask.val.ToString() + "/" + task.param.ToString();
        PlayAniamtion("PopBox");
        itemIndex = index;
       
        // Example: old val 3, new val 5 and param 5 give oldVal 0.6 and newVal 1.0, so the bar
        // starts at 0.6 and the tip finishes as done.
        oldVal = (float)oldTask.val / (float)task.param;
        newVal = (float)newTask.val / (float)task.param;
        ProgressBar.value =oldVal;
        StartCoroutine(SetNewDailyTaskValue(newVal >= 1, newTask.val,task.param));
        ShowReawadInfo(task.loot);
    }

    public IEnumerator SetNewDailyTaskValue(bool isFull, int currentVal,int targetVal)
    {
       
        yield return new WaitForSeconds(0.5f);
        TweenPosition tweenP = transform.GetComponent<TweenPosition>();
        // Slot y is (2 - index) * height, so index 0 goes to 220, 1 to 110 and 2 to 0, with
        // earlier tips placed higher.
        tweenP.to = new Vector3(0f, (2-itemIndex) * height, 0f);
        tweenP.enabled = true;
        yield return new WaitForSeconds(1.5f);
        // Passes the gain newVal - oldVal and a duration of 1.0 to sliderAdd, and waits for it
        // before changing the text.
        yield return StartCoroutine(ProgressBar.sliderAdd(newVal - oldVal, 1.0f, false));
        if (isFull)
        {
             // A full task shows target/target, so a value past the target, such as 6 of 5, reads
             // 5/5.
             TxtTask.text= targetVal + "/" +  targetVal;
            
            PlayAniamtion("PopBox_done");
            yield break;
            
        }
        TxtTask.text = currentVal + "/" + targetVal;
    }

    public void InitGrowthTask(DailyTaskStatus newTask, DailyTaskStatus oldTask, int index) // action 成长任务
    {
       // Old and new growth infos are looked up separately; the new fraction uses the new param,
       // while text, icon and reward come from the old info.
       var OldGrowthTask = GrowthTaskManager2.GetGrowthTaskInfo(oldTask);
        var newGrowthTask = GrowthTaskManager2.GetGrowthTaskInfo(newTask);
        // desc is a format string filled with targetVal.
        txtDescribe.text = string.Format(OldGrowthTask.desc, OldGrowthTask.targetVal);
        txtTaskType.text = OldGrowthTask.title;
        ImagIcon.sprite2D = ItemConfig.Instance.GetGrowthTaskIcon(OldGrowthTask.icon);
        TxtTask.text = oldTask.val.ToString() + "/" + OldGrowthTask.param.ToString();
        PlayAniamtion("PopBox");
        itemIndex = index;
        oldVal = (float)oldTask.val / (float)OldGrowthTask.param;
        newVal = (float)newTask.val / (float)newGrowthTask.param;
        ProgressBar.value = oldVal;
        StartCoroutine(SetNewDailyTaskValue(newVal >= 1, newTask.val, newGrowthTask.param));
        ShowReawadInfo(OldGrowthTask.reward);
    }

    /// <summary>
    /// 显示奖励
    /// </summary>
    void ShowReawadInfo(int reward)
    {
        
        // Only the first two loot entries are shown, matching the two slots; an unused slot is
        // hidden.
        var results = LootConfig.Instance.GetLootItem(reward);
        for (int i = 0; i < 2; i++)
        {
            if (i < results.Count)
            {
                SetImgTxtAwards(i, true);
                var item = results[i];
                // The slot sprite is cleared because the icon comes from a prefab placed under the
                // slot instead.
                ImgAwards[i].sprite2D = null;
                var prefab = ItemConfig.Instance.GetItemIconPrefab(item.id.ToString());
                prefab.setParent(ImgAwards[i].transform, 1f);
                prefab.transform.localScale = new Vector3(0.3f, 0.3f,  0.3f);
                TxtAwards[i].text = "x" + item.quantity.ToString();
            }
            else
            {
                SetImgTxtAwards(i, false);
            }
        }
    }

    void SetImgTxtAwards(int index, bool flag)
    {
        ImgAwards[index].gameObject.SetActive(flag);
        TxtAwards[index].gameObject.SetActive(flag);
    }
    void MoveTargetPos()
    {
        index = 0;
        StartCoroutine(GetInstanceGameobject());
    }

    /// <summary>
    /// Each run waits a second, lifts the tip by one slot and starts another run; index counts
    /// runs, and the object is destroyed on the third.
    /// </summary>
    IEnumerator GetInstanceGameobject()
    {
        yield return new WaitForSeconds(1);
        this.transform.localPosition += new Vector3(0, height, 0);
        Debug.LogError("localPosition=" + this.transform.localPosition);
        StartCoroutine(GetInstanceGameobject());
        index++;
        if (index >= 3)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Needs an Animator on the same object, and turns effectDown on for every animation played,
    /// including the done one.
    /// </summary>
    private void PlayAniamtion(string name)
    {
        var anim = transform.GetComponent<Animator>();
        anim.enabled = true;
        anim.Play(name);
        effectDown.SetActive(true);
    }
}
