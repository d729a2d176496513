/*
 * Computes a combat power score from config data for a hero, a pet, equipment and battle props.
 * Hero and pet each add base hp and attack for their star to per-level upgrade values, then feed
 * them to the same weighted formula scaled by skill count. Equipment sums ATK and HP buffs per
 * item with a star scale. CalcUserAttack adds the three parts and applies flat and percentage prop
 * bonuses, and UserAttack runs it on the current hero, pet, equipped items and props from
 * UserData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spark;
using UnityEngine;
using URunFramework;

using RalbeTia.Models;
using RalbeTia;

using RalbeTia.GameConfig;

public class UserAttrManager : SparkSingleton<UserAttrManager>
{
    /// <summary>
    /// The float score is truncated toward zero by the int cast.
    /// </summary>
    public int UserAttack
    {
        get { return (int)CalcPlayerAttack(); }
    }

    /// <summary>
    /// Returns 0 when the hero or its spec config is missing. Index 0 of the init and upgrade
    /// arrays is read as hp and index 1 as attack. Example: att 100, hp 1000, star 4 gives
    /// skillCount 2, so (283 + 350) * sqrt(1.3) ≈ 721.7, plus extraBP.
    /// </summary>
    public float CalcHeroAttack(HeroData herodata)
    {
        if (herodata == null) return 0;
        float att;
        float hp;
        int skillCount;
        int extraBp;
        OneHeroSpecData oneHeroSpecData = HeroConfigData.Instance.GetOneHeroSpecData(herodata.configID);
        if (oneHeroSpecData == null) return 0;
        hp = oneHeroSpecData.GetHeroInitValue(herodata.star)[0];
        att = oneHeroSpecData.GetHeroInitValue(herodata.star)[1];
        OneUpgradeData oneUpgradeData = HeroUpgradeConfig.Instance.GetOneUpgradeData(herodata.configID);
        hp += oneUpgradeData.GetOneLevelUpgradeData(herodata.level).GetUpValue(herodata.star, oneHeroSpecData.limitStar)[0];
        att += oneUpgradeData.GetOneLevelUpgradeData(herodata.level).GetUpValue(herodata.star, oneHeroSpecData.limitStar)[1];
        // Integer division: star 5 gives 2 skills, the same as star 4.
        skillCount = herodata.star / 2;
        extraBp = oneHeroSpecData.extraBP;
        var attack = (att * 2.83f + hp * 0.35f) * Mathf.Sqrt(1 + skillCount * 0.15f) + extraBp;
        return attack;
    }

    /// <summary>
    /// Same formula as the hero, but the skill count is the number of skills the spec unlocks at
    /// the pet's star rather than star / 2.
    /// </summary>
    public float CalcPetAttack(PetData petData)
    {
        if (petData == null) return 0;
        float att;
        float hp;
        int skillCount;
        int extraBp;
        OnePetSpecData onePetSpecData = PetConfigData.Instance.GetOnePetSpecData(petData.configId);
        if (onePetSpecData == null) return 0;
        OneLevelUpgradeDataPet petOneLevelUpgradeData = PetUpgradeConfigData.Instance.GetOneUpgradeData(petData.configId).GetOneLevelUpgradeData(petData.level);
        hp = onePetSpecData.GetInitValue(petData.star)[0] + petOneLevelUpgradeData.GetUpValue(petData.star, onePetSpecData.limitStar)[0];
        att = onePetSpecData.GetInitValue(petData.star)[1] + petOneLevelUpgradeData.GetUpValue(petData.star, onePetSpecData.limitStar)[1];
        skillCount = onePetSpecData.GetUnlockSKill(petData.star).Count;
        extraBp = onePetSpecData.extraBP;
        var attack = (att * 2.83f + hp * 0.35f) * Mathf.Sqrt(1 + skillCount * 0.15f) + extraBp;
        return attack;
    }

    /// <summary>
    /// A null list gives 0, and items whose equip config is missing are skipped. Each item sums the
    /// base val of its ATK and HP buffs plus an upVal step chosen by enchant level.
    /// </summary>
    public float CalcEquipAttack(List<EquipData> equipDatas)
    {
        if (equipDatas == null) return 0;
        float totalAttack = 0;
        for (int i = 0; i < equipDatas.Count; i++)
        {
            var attack = 0f;
            float hpBaseBuff = 0;
            float attackBaseBuff = 0;
            OneEquipConfig oneEquipConfig = EquipConfig.Instance.get(equipDatas[i].equip);
            if (oneEquipConfig == null)
            {
                continue;
            }
            var star = EquipConfig.Instance.GetInitEnchant(equipDatas[i].equip);
            for (int j = 0; j < oneEquipConfig.attrs.Count; j++)
            {
                BuffProperty buffProperty = BuffPropertyConfig.Instance.get(oneEquipConfig.attrs[j]);
                // The step index combines current enchant with the item's initial enchant: enchant
                // 1 with initial 0 gives index 0, enchant 3 with initial 1 gives index 3.
                var index = equipDatas[i].enchant - 1 + star;
                if (buffProperty.effect == (int)BuffProperty.BuffEffectType.ATK)
                {
                    attackBaseBuff += buffProperty.val;
                    if (index >= 0)
                        attackBaseBuff += buffProperty.upVal[index];
                }
                else if (buffProperty.effect == (int)BuffProperty.BuffEffectType.HP)
                {
                    hpBaseBuff += buffProperty.val;
                    if (index > 0)
                        hpBaseBuff += buffProperty.upVal[index];
                }
            }
            // Config star 1 or below gives no scaling; star 3 gives sqrt(1.2) ≈ 1.095.
            var starOffset = oneEquipConfig.star - 1;
            if (starOffset < 0) starOffset = 0;
            attack = (attackBaseBuff * 2.83f + hpBaseBuff * 0.35f) * Mathf.Sqrt(1 + (starOffset) * 0.1f);
            // Each item is truncated to int before it is added, so fractions never build up across
            // items.
            totalAttack += (int)attack;
        }
        return totalAttack;
    }

    /// <summary>
    /// 计算用户战力
    /// </summary>
    public float CalcUserAttack(HeroData herodata, PetData petData, List<EquipData> equips, int[] battleProps)
    {
        // A missing hero, pet or equip list each adds 0 rather than failing.
        float heroAttack = CalcHeroAttack(herodata);
        float petAttack = CalcPetAttack(petData);
        float equipAttack = CalcEquipAttack(equips);
        var userAttack = heroAttack + petAttack + equipAttack;
        var extraBP = 0f;
        var percentBPoffset = 0f;
        if (battleProps != null)
        {
            for (int i = 0; i < battleProps.Length; i++)
            {
                PropUnlockConfig.OnePropUnlockConfig propUnlockConfig = PropUnlockConfig.Instance.get(battleProps[i].ToString());
                if (propUnlockConfig == null)
                {
                    continue;
                }
                // A prop needs at least two extraBP entries: [0] is a flat bonus and [1] a
                // fraction summed across props.
                if (propUnlockConfig.extraBP.Count < 2)
                {
                    continue;
                }
                extraBP += propUnlockConfig.extraBP[0];
                percentBPoffset += propUnlockConfig.extraBP[1];
            }
        }
        // Percentages apply to the summed base before flat bonuses: base 1000, props giving 0.1
        // and 0.05 and flat 50 and 20 yield 1000 * 1.15 + 70 = 1220.
        return userAttack * (1 + percentBPoffset) + extraBP;
    }

    //计算玩家战力值
    float CalcPlayerAttack()
    {
        // Equip ids on the current hero are matched against owned equips, and ids with no match
        // are dropped. SingleOrDefault throws if two owned equips share an id.
        HeroData userHero = UserData.Instance.CurrentHero;
        PetData userPet = UserData.Instance.CurrentPet;
        var eqs = userHero.getEquipIds();
        List<EquipData> eqps = new List<EquipData>();
        for (int i = 0; i < eqs.Length; i++)
        {
            EquipData equip = UserData.Instance.Equips.SingleOrDefault(s => (long)s.id == eqs[i]);
            if (equip == null)
            {
                continue;
            }
            eqps.Add(equip);
        }
        return CalcUserAttack(userHero, userPet, eqps, UserData.Instance.getPropIds());
    }
}
