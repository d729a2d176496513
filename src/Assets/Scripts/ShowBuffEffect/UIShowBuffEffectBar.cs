/*
 * Stacks pop-up icons for buffs that fire during play into a fixed column of slot transforms.
 * Start measures the slot spacing and subscribes to OnBuffEffectActive. Each event reserves the
 * next slot, clones the template there and hands it a BuffEffectIconData built from the buff id,
 * with the equipment icon taken from the current hero's gear. When an item finishes it calls
 * OnItemRemove, which slides every later item back one slot and frees the last slot, so occupied
 * slots stay contiguous from index 0.
 */
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using System.Collections.Generic;
using Spark;

public class UIShowBuffEffectBar : SparkBehaviour
{
    public List<Transform> m_AllPos;
    public GameObject m_Item;
    public Sprite m_randomProp;
    /// <summary>
    /// Number of occupied slots, which is also the index of the next slot to hand out.
    /// </summary>
    private int freeIndex;

    private Dictionary<UIShowBuffEffectBarItem, Transform> dicShowItems = new Dictionary<UIShowBuffEffectBarItem, Transform>();
    private float offset;

    void Start()
    {
        // Spacing between the first two slots, used as the distance an item moves when an earlier
        // item is removed; this needs at least two slots.
        offset = Mathf.Abs(m_AllPos[1].localPosition.y - m_AllPos[0].localPosition.y);
        SparkNotification.Instance.AddListener(this, EvtType.OnBuffEffectActive);
    }

    public void OnBuffEffectActive(SparkEvent e)
    {
        var buffActiveData = (BuffActiveData)e.arg;
        var pos = GetFreePos();
        if (pos == null)
        {
            SparkLog.LogWarning("[UiShowBuffEffectBar]:no free pos");
            return;
        }
        var g = m_Item.Clone();
        g.setParent(m_Item.transform.parent);
        g.transform.localPosition = pos.localPosition;
        g.SetActive(true);

        var data = new BuffEffectIconData();
        data.equipImg = GetEquipIconByBuff(buffActiveData.buffId);

        // Buff ids 91 to 96 show a five-second draining mask; 96 uses the random-prop sprite and
        // the others use the prop icon whose id is in param. Id 60 counts down param seconds. Id
        // 101 shows the added start time with param formatted to one decimal. Id 103 shows a
        // transfer from the random prop to the prop in param.
        if (buffActiveData.buffId >= 91 && buffActiveData.buffId <= 96)
        {
            data.type = (int)UIShowBuffEffectBarItem.ShowType.getProp;
            data.centerText = "即将获得";
            data.maskTime = 5;
            if (buffActiveData.buffId == 96)
            {
                data.propImg = m_randomProp;
            }
            else
            {
                data.propImg = PropConfigData.Instance.GetPropIcon((int)buffActiveData.param);
            }
        }
        else if (buffActiveData.buffId == 60)
        {
            data.type = (int)UIShowBuffEffectBarItem.ShowType.durationProp;
            data.maskTime = buffActiveData.param;
            data.propImg = PropConfigData.Instance.GetPropIcon(1070);
        }
        else if (buffActiveData.buffId == 101)
        {
            data.type = (int)UIShowBuffEffectBarItem.ShowType.startEffect;
            data.centerText = "起始时间+" + buffActiveData.param.ToString("#0.0") + "秒";
            data.maskTime = buffActiveData.param;
        }
        else if (buffActiveData.buffId == 103)
        {
            data.type = (int)UIShowBuffEffectBarItem.ShowType.transferProp;
            data.centerImg = m_randomProp;
            data.propImg = PropConfigData.Instance.GetPropIcon((int)buffActiveData.param);
        }
        else
        {
            Debug.LogError("[UIShowBuffEffectBar]: not support current buff," + buffActiveData.buffId);
            // Gives back the slot GetFreePos just reserved, which is still the highest one in use.
            freeIndex--;
            GameObject.Destroy(g);
            return;
        }
        
        var item = g.GetComponent<UIShowBuffEffectBarItem>();

        item.SetValue(data, OnItemRemove);
        dicShowItems.Add(item, pos);
    }

    void OnItemRemove(UIShowBuffEffectBarItem item)
    {
        var pos = dicShowItems[item];
        var posIndex = m_AllPos.IndexOf(pos);

        // Later items are collected first and their slots reassigned after the loop, because
        // changing dictionary values while enumerating the dictionary is not allowed. Example:
        // items sit in slots 0, 1 and 2, and the one in slot 0 ends. The other two tween by offset
        // along +y over one second, are moved to slots 0 and 1, and freeIndex drops from 3 to 2.
        List<UIShowBuffEffectBarItem> toModify = new List<UIShowBuffEffectBarItem>();
        foreach (var kv in dicShowItems)
        {
            var kvPosIdx = m_AllPos.IndexOf(kv.Value);
            if (kvPosIdx > posIndex)
            {
                TweenPosition.Begin(kv.Key.cachedGameObject, 1f, kv.Key.cachedTransform.localPosition + offset * Vector3.up);
                toModify.Add(kv.Key);
               
            }
        }

        for (int i = 0; i < toModify.Count; i++)
        {
            var index = m_AllPos.IndexOf(dicShowItems[toModify[i]]);
            dicShowItems[toModify[i]] = m_AllPos[index - 1];
        }

        dicShowItems.Remove(item);
        freeIndex--;
    }

    Sprite GetEquipIconByBuff(int buffEffectId)
    {
        // Returns the icon of the first equipped item that carries a matching buff property. A
        // property matches when it comes from the item's base attrs or its non-zero attr1/attr2,
        // is active for the current hero, and has an effect equal to the buff id. Returns null
        // when no item matches.
        var equipIds = UserData.Instance.CurrentHero.getEquipIds();
        for (int i = 0; i < equipIds.Length; i++)
        {
            var eData = UserData.Instance.GetEquipData(equipIds[i]);
            if (eData == null)
            {
                continue;
            }

            var cfg = EquipConfig.Instance.get(eData.equip);
            if (cfg != null)
            {
                var attrs = new List<int>(cfg.attrs);
                if (eData.attr1 != 0)
                {
                    attrs.Add(eData.attr1);
                }
                if (eData.attr2 != 0)
                {
                    attrs.Add(eData.attr2);
                }

                for (int j = 0; j < attrs.Count; j++)
                {
                    var proper = BuffPropertyConfig.Instance.get(attrs[j]);
                    if (proper == null)
                    {
                        continue;
                    }

                    if (!proper.IsBuffActive(UserData.Instance.CurrentHero.configID))
                    {
                        continue;
                    }

                    if (proper.effect == buffEffectId)
                    {
                        var findIcon = false;
                        return ItemConfig.Instance.GetItemSprite("" + cfg.itemId, ref findIcon);
                    }
                }
            }
        }

        return null;
    }

    Transform GetFreePos()
    {
        if (freeIndex >= m_AllPos.Count)
        {
            return null;
        }

        var result = m_AllPos[freeIndex];
        freeIndex++;

        return result;
    }

}
