/*
 * Stacks notices about effects added to players during PvP battles in at most four fixed slots.
 * onEffectAdd filters events, and TryShowItem either shows a notice in the next free slot or
 * queues it. delayShow drains the queue by hiding the oldest notice before showing each queued
 * one. When a notice finishes hiding, OnFirstItemFinishHide shifts the rest up one slot, so
 * battleInfoItems lists visible notices oldest first.
 */
using System.Collections;
using System.Collections.Generic;
using Spark;
using UnityEngine;

public class UIShowBattleInfo : SparkBehaviour 
{
    public GameObject m_InfoItem;
    const int MAX_ITEM_NUM = 4;
    int currentPos = 0;
    bool isWaiting = false;
    Queue<DebuffEffectData> waitQueue = new Queue<DebuffEffectData>();
    public Transform[] m_itemPos= null;
    List<UIShowBattleInfoItem> battleInfoItems = new List<UIShowBattleInfoItem>();

    void Start()
    {
        // The listener is registered only outside PvE, so PvE battles show no notices.
        if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
        {
            SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
        }
    }

    public void onEffectAdd(SparkEvent e)
    {
        DebuffEffectData data = (DebuffEffectData)e.arg;
        if (data.target is Player && data.owner!=null)
        {
            TryShowItem(data);
        }
    }

    void TryShowItem(DebuffEffectData data)
    {
        // A notice is queued when all slots are taken or a drain is already running, which keeps
        // queued notices in arrival order.
        if (currentPos >= MAX_ITEM_NUM || isWaiting)
        {
            waitQueue.Enqueue(data);
            if (!isWaiting)
            {
                StartCoroutine(delayShow());
            }
            return;
        }

        ShowItem(data.owner,data.debuffType);
    }

    IEnumerator delayShow()
    {
        isWaiting = true;
        while (waitQueue.Count > 0)
        {
            // Forces the oldest notice to hide and waits for it, which frees a slot through
            // OnFirstItemFinishHide before the next queued notice is shown.
            yield return battleInfoItems[0].StartCoroutine(battleInfoItems[0].HideItem());
            DebuffEffectData data = waitQueue.Dequeue();
            ShowItem(data.owner,data.debuffType);
        }
        isWaiting = false;
    }

    void ShowItem(Hero owner, int debuffType)
    {
        GameObject item = m_InfoItem.Clone();
        item.SetActive(true);
        UIShowBattleInfoItem itemScript = item.GetComponent<UIShowBattleInfoItem>();
        int heroid = owner.heroAttr.HeroConfigId;
        string animationName = HeroConfigData.Instance.GetOneHeroSpecData(heroid).ani;
        // These heroes use a fixed icon animation name instead of the one from their config.
        if (owner.IsBlackMan) { animationName = "BlackMan_1"; }
        Sprite heroIconSprite = SparkSingleton<PreLoadManager>.Instance.GetHeroRunProgIcon(animationName);
        int id = SparkSingleton<ClientBattleManager>.Instance.GetPlayerId(owner);
        string name = GetHeroName(id);
        itemScript.StartCoroutine(itemScript.ShowItem(owner,heroIconSprite, name,DebuffEffect.GetDeuffIcon(owner,debuffType),OnFirstItemFinishHide));
        item.setParent(m_itemPos[currentPos], 1.0f);

        battleInfoItems.Add(itemScript);
        currentPos++;
    }

    string GetHeroName(int id)
    {
        AccountWaitInfo[] infos = SparkSingleton<ClientBattleManager>.Instance.PVPHeroInfo;
        for (int i = 0; i < infos.Length; i++)
        {
            if (infos[i].id == id)
            {
                return infos[i].name;
            }
        }
        // An unknown id gives an empty name.
        return string.Empty;
    }

    void OnFirstItemFinishHide()
    {
        for (int i = 1; i < currentPos; i++)
        {
            // Each later notice moves to the previous slot and tweens its local position to zero,
            // sliding into place. With three notices, items 1 and 2 move to slots 0 and 1, and
            // currentPos becomes 2.
            battleInfoItems[i].cachedTransform.SetParent(m_itemPos[i - 1]);
            TweenPosition.Begin(battleInfoItems[i].cachedGameObject, 1.0f, Vector3.zero);
        }
        battleInfoItems.RemoveAt(0);
        currentPos--;
    }
}
