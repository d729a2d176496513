/*
 * Shows a detail popup for one PVP opponent's loadout, read from an AccountWaitInfo: attack power,
 * hero and pet icons with levels, equipment icons and, in PVP type 0 only, buff and starting-prop
 * icons. Init sets the panel layout for the current PVP type and then calls the Show methods in a
 * fixed order. ShowUserAtt builds equipList while it computes attack, and ShowEquip later reads
 * that list, so ShowUserAtt must run first. Any click closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using Spark;
public class PVPRankInfoDetailMenu : MenuBase
{
    public GameObject m_buffHolder;
    public GameObject m_propHolder;
    public UI2DSprite m_bg;
    public UIGrid m_grid;
    public UILabel m_userAtt;
    public UI2DSprite m_heroImg;
    public UI2DSprite m_petImg;
    public UILabel m_heroLv;
    public UILabel m_petLv;
    public UI2DSprite[] m_equipImg;
    public UI2DSprite[] m_equipBgImg;
    public UI2DSprite[] m_equipPartImg;
    public UI2DSprite[] m_buffImg;
    public UI2DSprite m_prop;
    /// <summary>
    /// Filled by ShowUserAtt and read by ShowEquip; it is never cleared, so a second Init on the
    /// same instance would append to the earlier entries.
    /// </summary>
    private List<EquipData> equipList = new List<EquipData>();

    public virtual void Init(AccountWaitInfo info)
    {
        // Only PVP type 0 activates the buff and prop holders, adds them to the grid and uses the
        // 510-high background; every other type keeps the 310-high background.
        if (PVPPrepareMenu.selectedPVPType != 0)
        {
            //不存在buff排布
            m_bg.height = 310;
        }
        else
        {
            m_buffHolder.SetActive(true);
            m_propHolder.SetActive(true);
            m_grid.AddChild(m_buffHolder.transform);
            m_grid.AddChild(m_propHolder.transform);
            // Asks the UIGrid to lay out the newly added holders on its next update.
            m_grid.repositionNow = true;
            m_bg.height = 510;
        }
        // Must come before ShowEquip, because ShowEquip draws from equipList and only ShowUserAtt
        // fills it.
        ShowUserAtt(info);
        ShowHeroAndPet(info);
        ShowEquip(info);
        ShowBuff(info);
        ShowProp(info);
    }
    void ShowUserAtt(AccountWaitInfo info)
    {
        HeroData hero = new HeroData
        {
            configID = (int)info.heroCfg,
            star = (int)info.heroStar,
            level = (int)info.heroLv
        };
        PetData pet = new PetData
        {
            configId = (int)info.petCfg,
            star = (int)info.petStar,
            level = (int)info.petLv
        };
        // AI opponents get equipment from AIEquipConfig by hero level. The returned list is flat
        // pairs of equip id then enchant level, so the loop steps by 2; for example, [1001, 3,
        // 2002, 5] yields two items: 1001 at enchant 3 and 2002 at enchant 5.
        if (info.isAI)
        {
            List<int> AIequipList = AIEquipConfig.Instance.GetAIEquips(info.heroLv);
            for (int i = 0; i < AIequipList.Count; i += 2)
            {
                OneEquipConfig tempConfig = EquipConfig.Instance.get(AIequipList[i]);
                // AI items get fixed rolls: both random attributes are EPA_ADD_ALL_ATTACK with an
                // enchant value of 5.
                EquipData tempData = new EquipData
                {
                    equip = (ushort)AIequipList[i],
                    enchant = (byte)AIequipList[i + 1],
                    attr1 = (ushort)ERandomAttr.EPA_ADD_ALL_ATTACK,
                    enchantAttr1 = 5,
                    attr2 = (ushort)ERandomAttr.EPA_ADD_ALL_ATTACK,
                    enchantAttr2 = 5
                };
                equipList.Add(tempData);
            }
        }
        else
        {
            // For players, element 0 of each equipN array marks the slot as filled. Elements 1 to
            // 6 hold the equip id, enchant, attr1, enchantAttr1, attr2 and enchantAttr2. Empty
            // slots are skipped, so list positions close up: if slot 2 is empty, slot 3's item
            // lands at index 1.
            if (info.equip1[0] != 0)
            {
                equipList.Add(new EquipData { equip = info.equip1[1], enchant = (byte)info.equip1[2], attr1 = info.equip1[3], enchantAttr1 = (byte)info.equip1[4], attr2 = info.equip1[5], enchantAttr2 = (byte)info.equip1[6] });
            }
            if (info.equip2[0] != 0)
            {
                equipList.Add(new EquipData { equip = info.equip2[1], enchant = (byte)info.equip2[2], attr1 = info.equip2[3], enchantAttr1 = (byte)info.equip2[4], attr2 = info.equip2[5], enchantAttr2 = (byte)info.equip2[6] });
            }
            if (info.equip3[0] != 0)
            {
                equipList.Add(new EquipData { equip = info.equip3[1], enchant = (byte)info.equip3[2], attr1 = info.equip3[3], enchantAttr1 = (byte)info.equip3[4], attr2 = info.equip3[5], enchantAttr2 = (byte)info.equip3[6] });
            }
            if (info.equip4[0] != 0)
            {
                equipList.Add(new EquipData { equip = info.equip4[1], enchant = (byte)info.equip4[2], attr1 = info.equip4[3], enchantAttr1 = (byte)info.equip4[4], attr2 = info.equip4[5], enchantAttr2 = (byte)info.equip4[6] });
            }
        }
        // Attack is computed from the hero, pet, collected equipment and battleProps, then
        // truncated to an int for display.
        m_userAtt.text = ((int)SparkSingleton<UserAttrManager>.Instance.CalcUserAttack(hero, pet, equipList, info.battleProps)).ToString();
    }

    void ShowHeroAndPet(AccountWaitInfo info)
    {
        string heroName = HeroConfigData.Instance.GetHeroViewName(info.heroCfg, info.heroStar);
        m_heroImg.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetHeroSmallIcon(heroName);
        m_heroLv.text = "Lv." + info.heroLv.ToString();
        string petName = PetConfigData.Instance.GetPetViewName(info.petCfg, info.petStar);
        // An empty pet view name hides the pet image; the pet level label is then left as it was.
        if (string.IsNullOrEmpty(petName))
        {
            m_petImg.gameObject.SetActive(false);

        }
        else
        {
            Sprite sp = SparkSingleton<PreLoadManager>.Instance.GetPetIcon(petName);
            m_petImg.sprite2D = sp;
            m_petLv.text = "Lv." + info.petLv.ToString();
        }
    }

    void ShowEquip(AccountWaitInfo info)
    {
        // Display slot i follows the position in equipList, not the original equip slot, so the
        // three image arrays need at least as many entries as the list.
        for (int i = 0; i < equipList.Count; i++)
        {
            OneEquipConfig equipConfig = EquipConfig.Instance.get(equipList[i].equip);
            // If the equip id has no config, only the part placeholder image is shown for that
            // slot.
            if (equipConfig == null)
            {
                m_equipPartImg[i].gameObject.SetActive(true);
                continue;
            }
            OneItem itemInfo = ItemConfig.Instance.GetItemData(equipConfig.itemId);
            int quality = equipConfig.quality;
            m_equipImg[i].sprite2D = SparkSingleton<PreLoadManager>.Instance.GetEquipIcon(itemInfo.ani);
            m_equipBgImg[i].sprite2D = SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon(quality.ToString());
            // The part placeholder stays visible only when the icon lookup returned no sprite.
            m_equipPartImg[i].gameObject.SetActive(m_equipImg[i].sprite2D == null);
        }
    }

    void ShowBuff(AccountWaitInfo info)
    {
        if (PVPPrepareMenu.selectedPVPType != 0)
        {
            return;
        }
        // Buff ids may be negative, so the absolute value is used for the lookup. A missing buff
        // config leaves that slot's sprite unchanged, and slot i lines up with buffs[i].
        for (int i = 0; i < info.buffs.Length; i++)
        {
            OneBuff buffData = ItemBuffConfig.Instance.get(Mathf.Abs(info.buffs[i]));
            if (buffData == null)
            {
                continue;
            }
            int tableBuffId = buffData.buffId;
            BuffProperty property = BuffPropertyConfig.Instance.get(tableBuffId);
            m_buffImg[i].sprite2D = ItemConfig.Instance.GetBuffIcon(property.id.ToString());      
        }
    }

    void ShowProp(AccountWaitInfo info)
    {
        if (PVPPrepareMenu.selectedPVPType != 0)
        {
            return;
        }
        // The sign is stripped on the passed info object itself, so the caller sees the changed
        // value.
        if (info.startProp < 0)
        {
            info.startProp = -info.startProp;
        }
        int propItemId = ItemConfig.Instance.GetStartProp(info.startProp);
        // A prop item id of 0 means no starting prop, and m_prop keeps its current sprite.
        if (propItemId == 0)
        {
            return;
        }
        m_prop.sprite2D = PropConfigData.Instance.GetPropIcon(propItemId);
    }

    #region override
    /// <summary>
    /// Any button closes the popup.
    /// </summary>
    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        unpopMe();
    }
    #endregion
}
