/*
 * Shows the buff icons at the start of a run, then flies them one after another toward the hero.
 * ShowBuff fills the next free WidgetFollowTargetInTime slots with icons for ids that resolve in
 * ItemBuffConfig. StartMove then launches each filled slot 0.4 seconds apart and hides it when its
 * flight ends. ShowBuff must run before StartMove, because move uses the stored hero and the count
 * of filled slots.
 */
using UnityEngine;
using System.Collections;
using RalbeTia.GameConfig;
using System.Collections.Generic;
using RalbeTia.Models;

//游戏开始时效道具/buffer 显示
//因为多个buff,也要同时显示，所以根据协程的调用顺序，有效的buff缓存显示缩飞效果，这避免了buff之间的层叠效果
public class UIShowStartBuff : SparkBehaviour
{
    public WidgetFollowTargetInTime[] buffs;
    private int validCount;
    private Hero target;
    
    //添加buffId对应的buff到图标显示上
    public void ShowBuff(List<int> buffIds, Hero hero)
    {
        // The hero is stored even when buffIds is null, because move reads it.
        target = hero;
        if (buffIds == null)
        {
            return;
        }

        // validCount is not reset, so a second call continues from the next free slot; buffs needs
        // a slot for each valid id.
        for (int i = 0; i < buffIds.Count; i++)
        {
            OneBuff oneBuff = ItemBuffConfig.Instance.get(buffIds[i]);
            if (oneBuff == null)
            {
                continue;
            }
            //显示
            buffs[validCount].cachedGameObject.SetActive(true);
            //获取icon
            int buffid = oneBuff.buffId;            
            BuffProperty property = BuffPropertyConfig.Instance.get(buffid);
            buffs[validCount].GetComponent<UI2DSprite>().sprite2D = ItemConfig.Instance.GetBuffIcon(property.id.ToString());

            validCount++;
        }        
    }
    //开始进入道具缩飞表演
    public void StartMove()
    {
        StartCoroutine(move());
    }
    
    IEnumerator move() {
        for(int i = 0; i<validCount; i++) {
            // Each icon flies for 1 second toward the hero's SpeedHolder, and OnMoveFinish hides
            // it when it arrives.
            buffs[i].StartMove(1f, target.currentView.SpeedHolder, OnMoveFinish);

            yield return new WaitForSeconds(0.4f);
        }
    }

    void OnMoveFinish(Transform widget)
    {
        widget.gameObject.SetActive(false);
    }
}
