/*
 * Turns a hero's config, level and star, plus an optional pet, into battle numbers: maximum
 * stamina, per-prop energy gains, pet duration and a base attack value. Prop attack, control and
 * level-balance values are then scaled from these numbers. Init must run first. It clamps levels,
 * stores the hero and pet data, computes MaxStamina, then runs InitEnergyAddtion, InitPetData and
 * InitPropEffect, which all read the config singletons. Init reads the stamina, energy, pet and
 * pet-attack bonus fields only once, but the attack and control getters reread their bonus arrays
 * on every call. In the attack and control arrays, index 0 is the unique prop, 1 to 5 are Missile,
 * Morph, Octopus, Magnet and Robot, 6 is speed and 7 is shield.
 */
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;
using System;
using Spark;
using System.Collections.Generic;

public class HeroAttribute : SparkBehaviour
{
    #region Base Const Data

    /// <summary>
    /// InitEnergyAddtion points these three arrays at the private default arrays below and scales
    /// those same objects in place. A second Init on the same component therefore scales the
    /// defaults again.
    /// </summary>
    public float[] usePropAddEnergy;//使用道具加能量
    public float[] hitAddEnergy;//被击中加能量
    public float[] bestUsePropAddEnergy;//最佳道具加能量
    /// <summary>
    /// These are static, so every hero shares them. UniqueDurationValue returns the first three
    /// according to UniquePropId.
    /// </summary>
    static public float SNOWBALL_DURATION = 4f;
    static public float ROCK_DURATION = 5f;
    static public float SUPER_RESTRICT_DURATION = 3f;
    static public float QUEEN_SNOWBALL_DURATION = 5f;

    //道具加能量数值
    private float[] Use_Prop_AddEnergy = new float[] { 7.5f / 100f,
                                                       7.5f / 100f,
                                                       7.5f / 100f,
                                                       7.5f / 100f,
                                                       7.5f / 100f,
                                                       7.5f / 100f,
                                                       7.5f / 100f, 
                                                       7.5f / 100f};

    //被击中都能量
    private float[] Hit_Add_Energy = new float[] { 7.5f / 100f,
                                                   7.5f / 100f,
                                                   10f / 100f, 
                                                   10f /100f,
                                                   10f/100f,
                                                   10f/100f,
                                                   0f,
                                                   0f};
    //使用最佳道具都能量
    private float[] Best_Use_Prop_AddEnergy = new float[] { 5f/100f, 
                                                            5f/100f,
                                                            5f/100f,
                                                            2.5f/100f,
                                                            5f/100f,
                                                            5f/100f,
                                                            5f/100f,
                                                            5f/100f};

    

    //---- 初始数值配置
    //暴击率
    //最小暴击概率，最大暴击概率
    public float[] critical = new float[] { 0, 1f };
    //最小暴击减免概率，最大暴击减免概率
    public float[] criticalResistance = new float[2];
    //敌方宠物受击减少时间
    public float petReduceBaseTimeByHit = 1f;
    //敌方宠物基础加速度
    public float petBaseSpeed = 1.5f;
    //敌方机器人重生时间
    public float reviveTime = 5f;

    #endregion

    #region Base Attribte Config

    //使用X道具加能量
    public float[] attackAddtionEnergy = new float[8];
    //增加宠物的攻击力
    public float[] petAttackAdd = new float[2]; //ratio and value

    //使用X道具攻击力增加，提升技能能创建
    public float[] propAttackAddRation = new float[8];
    //使用X道具攻击力增加的值
    public float[] propAttackAddValue = new float[8];
    //被X道具攻击力 减少
    public float[] propHitReduceRation = new float[8];
    //被X道具攻击力减少的值
    public float[] propHitReduceValue = new float[8];
    //对敌方增加被击中概率
    public float[] hitValueAdd = new float[2];  //ratio and value
    //私有道具增加攻击力概率
    public float[] attackValueAdd = new float[2];  //ratio and value
    //耐力值
    public float[] staValueAdd = new float[2];  //ratio and value
    //道具控制效果
    public float[] controlAddValue = new float[8];
    //道具控制减少 数值
    public float[] controlReduceValue = new float[8];
    //道具控制减少 概率
    public float[] controlReduceRation = new float[8];

    //跑道内耐力补充加成
    public int ExtraStamia=0;
    //宠物增加跑步耐力持续时间
    public float petTimeAddRation = 0;
    //宠物耐力绝对值增加
    public float petTiemAddAbs = 0;
    //增加机械大嘴噬咬范围，提高噬咬概率
    public float trapRangeAddRation = 0;
    //增加机械大嘴的眩晕时间
    public float robotDurationAddRation = 0;
    //降低赛道里捡起推车的持续时间
    public float pickUpTimeAddValue = 0;
    //降低赛道里捡起推车的加速时间
    public float pickUpStaAddValue = 0;
    //降低受限道具的技能时间
    public float propBattleReduceTime = 0;
    //降低快活魔王骑火狐狸的减少的体力
    public float reduceMountEnergy = 0;
    //狐假虎威，可追逐，宠物不扣能
    public bool notReduceEnergyOnPet = false;

    #endregion

    #region Hero Attribute Data

    /// <summary>
    /// Set by Init. It picks the prop config that GetUniqueAttackValue reads and the duration that
    /// UniqueDurationValue returns.
    /// </summary>
    public int UniquePropId { get; set; }
    /// <summary>
    /// Example: a config sum of 100 with staValueAdd {0.1, 5} and ExtraStamia 3 gives 100 * 1.1 + 5
    /// + 3 = 118.
    /// </summary>
    public float MaxStamina { get; set; }
    /// <summary>
    /// Stays 0 when there is no pet, because InitPetData returns early. Example: a star duration of
    /// 10, petTimeAddRation 0.2 and petTiemAddAbs 1 give 10 * 1.2 + 1 = 13.
    /// </summary>
    public float petDurationTime { get; set; }
    public float initEnergy { get; set; }
    public int startProp { get; set; }
    /// <summary>
    /// Read only inside Init, so it must be set beforehand. A value of 0.2 raises every energy gain
    /// by 20%.
    /// </summary>
    public float EnergyAddRation { get; set; }

    private RalbeTia.Models.HeroData _heroData;
    private RalbeTia.Models.PetData _petData;

    /// <summary>
    /// Sized PROP_COUNT + 1 and copied from the hero's propRatio list, indexed like the attack
    /// arrays.
    /// </summary>
    private float[] _propInitRatioValue;
    /// <summary>
    /// Sum of the hero's base attack, its level upgrade and the scaled pet attack, filled by
    /// InitPropEffect.
    /// </summary>
    private float _heroAttackValue;
    /// <summary>
    /// Slots 0 to 4 hold the Missile, Morph, Octopus, Magnet and Robot prop ids that the
    /// Get*AttackValue methods pass to the prop config.
    /// </summary>
    public int[] _battlePropId;

    public int[] BattlePropList
    { get { return _battlePropId; } }

    /// <summary>
    /// Reads _heroData, so it is only valid after Init.
    /// </summary>
    public int HeroLevel
    {
        get { return _heroData.level; }
    }
    /// <summary>
    /// Reads _petData, which is null when Init got no pet.
    /// </summary>
    public int PetLevel
    {
        get { return _petData.level; }
    }

    public int PetConfigId
    {
        get { return _petData.configId; }
    }

    public int HeroConfigId
    {
        get { return _heroData.configID; }
    }

    #endregion

    
    /// <summary>
    /// herodata must be non-null, and petdata may be null. A level below 1 is raised to 1 on the
    /// caller's objects themselves, not on a copy.
    /// </summary>
    public void Init(HeroData herodata, PetData petdata, int uniquePropId, int[] battlePropId)
    {
        _propInitRatioValue = new float[PropConfigData.PROP_COUNT + 1];
        //limit
        if (herodata.level < 1)
            herodata.level = 1;

        _heroData = herodata;
        _petData = petdata;
        if (petdata != null)
            if (petdata.level < 1)
                petdata.level = 1;

        // battle prop
        _battlePropId = battlePropId;
        UniquePropId = uniquePropId;

        //energy max
        MaxStamina = GetMaxStamina() * (1f + staValueAdd[0]) + staValueAdd[1] + ExtraStamia;

        // These read _heroData and _petData, so they must follow the assignments above.
        // InitPropEffect also fills the ratio array allocated at the top of Init.
        InitEnergyAddtion();
        InitPetData();
        InitPropEffect();
    }

    /// <summary>
    /// Scales the three default energy tables by the hero's energy bonus. Only the use-prop table
    /// also adds the per-slot attackAddtionEnergy.
    /// </summary>
    void InitEnergyAddtion()
    {
        OneHeroSpecData heroSpecData = HeroConfigData.Instance.GetOneHeroSpecData(_heroData.configID);
        usePropAddEnergy = Use_Prop_AddEnergy;
        hitAddEnergy = Hit_Add_Energy;
        bestUsePropAddEnergy = Best_Use_Prop_AddEnergy;

        for (int i = 0; i < usePropAddEnergy.Length; i++)
        {
            // Example: 0.075 with EnergyAddRation 0.2 and attackAddtionEnergy[i] 0.1 becomes 0.075
            // * 1.3 = 0.0975.
            usePropAddEnergy[i] *= 1f + EnergyAddRation + attackAddtionEnergy[i];  //energy by attack
        }

        for (int i = 0; i < hitAddEnergy.Length; i++)
        {
            hitAddEnergy[i] *= 1f + EnergyAddRation;            //energy by hit
        }

        for (int i = 0; i < bestUsePropAddEnergy.Length; i++)
        {
            bestUsePropAddEnergy[i] *= 1f + EnergyAddRation;    //energy by best waepons
        }
    }

    /// <summary>
    /// Takes the pet's duration at its star and applies the ratio and absolute pet-time bonuses.
    /// </summary>
    void InitPetData()
    {
        if (_petData == null)
            return;

        OnePetSpecData petSpec = PetConfigData.Instance.GetOnePetSpecData(_petData.configId);
        float baseDuration = petSpec.GetDuration(_petData.star);
        petDurationTime = baseDuration * (1f + petTimeAddRation) + petTiemAddAbs;
        SparkLog.Log("init pet,pet duration time =" + petDurationTime);
    }

    /// <summary>
    /// Adds element 0 of the hero's init value at its star, the hero's level upgrade, and the same
    /// two terms for the pet when there is one. Example: hero 80 + 20 and pet 30 + 10 give 140.
    /// </summary>
    float GetMaxStamina()
    {
        OneHeroSpecData heroSpec = HeroConfigData.Instance.GetOneHeroSpecData(_heroData.configID);
        OneUpgradeData heroUpgradeData = HeroUpgradeConfig.Instance.GetOneUpgradeData(_heroData.configID);
        OneLevelUpgradeData levelUpgradeData = heroUpgradeData.GetOneLevelUpgradeData(_heroData.level);

        int heroStamina = heroSpec.GetHeroInitValue(_heroData.star)[0] + levelUpgradeData.GetUpValue(_heroData.star, heroSpec.limitStar)[0];
        int petStamina = 0;

        if (_petData != null)
        {
            OnePetSpecData petSpec = PetConfigData.Instance.GetOnePetSpecData(_petData.configId);
            OneLevelUpgradeDataPet levelUpgradePet = PetUpgradeConfigData.Instance.GetOneUpgradeData(_petData.configId).GetOneLevelUpgradeData(_petData.level);
            petStamina = petSpec.GetInitValue(_petData.star)[0] + levelUpgradePet.GetUpValue(_petData.star, petSpec.limitStar)[0];
        }
        return heroStamina + petStamina;
    }
    /// <summary>
    /// 获得宠物Prefab名称
    /// </summary>
    /// <returns></returns>
    public string GetPetView()
    {
        // Returns null when no pet was passed to Init.
        if (_petData == null)
            return null;
        OnePetSpecData petSpec = PetConfigData.Instance.GetOnePetSpecData(_petData.configId);
        return petSpec.GetPetView(_petData.star);
    }


    /// <summary>
    /// Builds _heroAttackValue from element 1 of the init and upgrade values, the same element
    /// MaxStamina skips. Example: init 50, level 30, pet 20 with petAttackAdd {0.5, 4} gives 50 +
    /// 30 + (20 * 1.5 + 4) = 114.
    /// </summary>
    void InitPropEffect()
    {
        #region Init From Config File
        OneHeroSpecData heroSpec = HeroConfigData.Instance.GetOneHeroSpecData(_heroData.configID);
        List<float> initRatioValue = heroSpec.propRatio;
        int initAttackValue = heroSpec.GetHeroInitValue(_heroData.star)[1];
        float levelUpgradeValue = HeroUpgradeConfig.Instance.GetOneUpgradeData(_heroData.configID).GetOneLevelUpgradeData(_heroData.level).GetUpValue(_heroData.star, heroSpec.limitStar)[1];
        // Copies PROP_COUNT + 1 entries, so propRatio must have at least that many.
        for (int i = 0; i < _propInitRatioValue.Length; i++)
        {
            _propInitRatioValue[i] = initRatioValue[i];
        }

        float petUpgradeValue = 0;
        if (_petData != null)
        {
            OnePetSpecData petSpec = PetConfigData.Instance.GetOnePetSpecData(_petData.configId);
            OneLevelUpgradeDataPet petLevelUpdate = PetUpgradeConfigData.Instance.GetOneUpgradeData(_petData.configId).GetOneLevelUpgradeData(_petData.level);
            petUpgradeValue = petSpec.GetInitValue(_petData.star)[1] + petLevelUpdate.GetUpValue(_petData.star, petSpec.limitStar)[1];
            // Only the pet's share of attack gets petAttackAdd, as a ratio followed by a flat
            // value.
            petUpgradeValue = petUpgradeValue * (1f + petAttackAdd[0]) + petAttackAdd[1];
        }

        _heroAttackValue = initAttackValue + levelUpgradeValue + petUpgradeValue;
        #endregion
    }

    /// <summary>
    /// Example: attack 200, ratio 0.5, propAttackAddRation[0] 0.1, attackValueAdd {0.2, 10} and
    /// propAttackAddValue[0] 5 give 200 * 0.5 * 1.3 + 5 + 10 = 115.
    /// </summary>
    public float UniqueAttackValue
    {
        get
        {
            return _heroAttackValue * _propInitRatioValue[0] * (1f + propAttackAddRation[0] + attackValueAdd[0]) + propAttackAddValue[0] + attackValueAdd[1];
        }
    }
    /// <summary>
    /// Missile through Robot repeat the formula with indices 1 to 5. attackValueAdd applies the
    /// same way to all six.
    /// </summary>
    public float MissileAttackValue
    {
        get
        {
            return _heroAttackValue * _propInitRatioValue[1] * (1f + propAttackAddRation[1] + attackValueAdd[0]) + propAttackAddValue[1] + attackValueAdd[1];
        }
    }
    public float MorphAttackValue
    {
        get
        {
            return _heroAttackValue * _propInitRatioValue[2] * (1f + propAttackAddRation[2] + attackValueAdd[0]) + propAttackAddValue[2] + attackValueAdd[1];
        }
    }
    public float OctopusAttackValue
    {
        get
        {
            return _heroAttackValue * _propInitRatioValue[3] * (1f + propAttackAddRation[3] + attackValueAdd[0]) + propAttackAddValue[3] + attackValueAdd[1];
        }
    }
    public float MagnetAttackValue
    {
        get
        {
            return _heroAttackValue * _propInitRatioValue[4] * (1f + propAttackAddRation[4] + attackValueAdd[0]) + propAttackAddValue[4] + attackValueAdd[1];
        }
    }
    public float RobotAttackValue
    {
        get
        {
            return _heroAttackValue * _propInitRatioValue[5] * (1f + propAttackAddRation[5] + attackValueAdd[0]) + propAttackAddValue[5] + attackValueAdd[1];
        }
    }

    /// <summary>
    /// Speed and shield return the config base and the bonus separately, and callers combine them.
    /// </summary>
    public float SpeedDurationBaseValue
    {
        get
        {
            return _propInitRatioValue[6];
        }
    }
    public float SpeedDurationAddValue
    {
        get
        {
            return controlAddValue[6];
        }
    }
    public float ShieldDurationBaseValue
    {
        get
        {
            return _propInitRatioValue[7];
        }
    }
    public float ShieldDurationAddValue
    {
        get
        {
            return controlAddValue[7];
        }
    }

    /// <summary>
    /// Ids 1001, 1006 and 1005 map to the static durations; any other unique prop gives 0.
    /// </summary>
    public float UniqueDurationValue
    {
        get
        {
            switch (UniquePropId)
            {
                case 1001:
                    return SNOWBALL_DURATION;
                case 1006:
                    return ROCK_DURATION;
                case 1005:
                    return SUPER_RESTRICT_DURATION;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Derives the slot from the base id's tens digit and the level from the offset of the equipped
    /// id. Example: base 2020 gives slot 1, and an equipped 2023 gives level 3.
    /// </summary>
    public int GetBattlePropLevel(int baseId)
    {
        int index = baseId % 1000 / 10 - 1;

        // A base id whose tens digit is 0, such as 2005, gives slot -1, which is logged and
        // returns level 0.
        if (index < 0)
        {
            SparkLog.LogError("prop base id error,id = " + baseId);
            return 0;
        }

        int level = _battlePropId[index] - baseId;

        // Levels outside 0 to 10 are logged and treated as 0.
        if (level < 0 || level > 10)
        {
            //0~10
            SparkLog.LogError("prop id err,battle id =" + _battlePropId[index] + ", base id =" + baseId + ", hero =" + cachedGameObject.name);
            level = 0;
        }

        return level;
    }

    /// <summary>
    /// Built on the first call to GetAvilablePropBaseId and reused after that.
    /// </summary>
    List<int> propIds;

    /// <summary>
    /// Returns the same cached list every time, so later changes to _battlePropId are not
    /// reflected, and callers who modify the list change the cache.
    /// </summary>
    public List<int> GetAvilablePropBaseId()
    {
        if (propIds == null)
        {
            propIds = new List<int>();

            for (int id = 0; id < BattlePropList.Length; id++)
            {
                int baseId = PropConfigData.PropId2BasePropId(BattlePropList[id]);
                // Props that map to base id 0 are left out.
                if (baseId != 0)
                    propIds.Add(baseId);
            }
        }

        return propIds;
    }
    /// <summary>
    /// 计算被道具控制时的数值，单位 秒
    /// </summary>
    /// <param name="baseValue"></param>
    /// <param name="prop"></param>
    /// <returns></returns>
    public float GetPropDefenceByAddtion(float baseValue, PropType prop)
    {
        float ret = 0;
        // Missile and Morph first subtract the flat reduction, then apply the ratio; the other
        // props only apply the ratio.
        switch (prop)
        {
            case PropType.Missile:
                ret = baseValue - controlReduceValue[1];
                // Example: base 3, reduction 1 and ratio 0.2 give 2 * 0.8 = 1.6. Base 0.5 goes
                // negative, is floored to 0.2, and gives 0.16. A result of exactly 0 stays 0.
                if (ret < 0)
                    ret = 0.2f;
                ret *= (1f - controlReduceRation[1]);
                return ret;
            case PropType.Morph:
                ret = baseValue - controlReduceValue[2];
                if (ret < 0)
                    ret = 0.2f;
                ret *= (1f - controlReduceRation[2]);
                return ret;
            case PropType.Unique:
                return baseValue * (1f - controlReduceRation[0]);
            case PropType.Octopus:
                return baseValue * (1f - controlReduceRation[3]);
            case PropType.Magnet:
                return baseValue * (1f - controlReduceRation[4]);
            case PropType.Robot:
                return baseValue * (1f - controlReduceRation[5]);
            // Speed, shield and any other type pass through unchanged.
            default:
                return baseValue;
        }
    }

    /// <summary>
    /// Only Missile and Morph add controlAddValue; for example, 2 + 0.5 gives 2.5.
    /// </summary>
    public float GetPropAttackByAddtion(float baseValue, PropType prop)
    {
        switch (prop)
        {
            case PropType.Missile:
                return baseValue + controlAddValue[1];
            case PropType.Morph:
                return baseValue + controlAddValue[2];
            default:
                return baseValue;
        }
    }

    /// <summary>
    /// Copies the prop's effect list into effectValue1 and its param list into effectValue2 by
    /// position. Each non-null array must be at least as long as its list.
    /// </summary>
    private void GetPropEffectValue(int propId,ref double[] effectValue1,ref double[] effectValue2)
    {
        OnePropSpecData propConfig = PropConfigData.Instance.GetOnePropSpecData(propId);

        // With no effect entries, params are not copied either.
        if (propConfig.effect == null || propConfig.effect.Count == 0)
            return;
        
        #region ByProtocol
        // A null array skips its list.
        if (effectValue1 != null)
        {
            for (int i = 0; i < propConfig.effect.Count; i++)
            {
                effectValue1[i] = Convert.ToDouble(propConfig.effect[i]);
            }
        }

        if (effectValue2 != null)
        {
            for (int i = 0; i < propConfig.param.Count; i++)
            {
                effectValue2[i] = Convert.ToDouble(propConfig.param[i]);
            }
        } 
        #endregion
    }

    /// <summary>
    /// The unique prop comes from UniquePropId, while the other five come from the battle slots.
    /// </summary>
    public void GetUniqueAttackValue(ref double[] effectValue1, ref double[] effectValue2)
    {
        GetPropEffectValue(UniquePropId,ref effectValue1,ref effectValue2);
    }
    /// <summary>
    /// Missile reads slot 0 here but ratio index 1 in MissileAttackValue, and the same one-index
    /// shift holds down to Robot.
    /// </summary>
    public void GetMissileAttackValue(ref double[] effectValue1, ref double[] effectValue2)
    {
        GetPropEffectValue(_battlePropId[0], ref effectValue1, ref effectValue2);
    }
    public void GetMorphAttackValue(ref double[] effectValue1, ref double[] effectValue2)
    {
        GetPropEffectValue(_battlePropId[1], ref effectValue1, ref effectValue2);
    }
    public void GetOctopusAttackValue(ref double[] effectValue1, ref double[] effectValue2)
    {
        GetPropEffectValue(_battlePropId[2], ref effectValue1, ref effectValue2);
    }
    public void GetMagnetAttackValue(ref double[] effectValue1, ref double[] effectValue2)
    {
        GetPropEffectValue(_battlePropId[3], ref effectValue1, ref effectValue2);
    }
    public void GetRobotAttackValue(ref double[] effectValue1, ref double[] effectValue2)
    {
        GetPropEffectValue(_battlePropId[4], ref effectValue1, ref effectValue2);
    }


    /// <summary>
    /// A peer above this hero's level gives a value above 1, up to the range noted above.
    /// </summary>
    public float GetHeroLevelBalanceParam(int peerLevel)
    {//[0.25,1.75]
        int diff = peerLevel - HeroLevel;
        return LevelBalanceParam(diff);
    }
    //获取减少的宠物时间
    public float GetPetReduceTimePerHit(int peerPetLevel)
    {
        // Needs a pet, because _petData is read directly. A higher-level enemy pet makes each hit
        // take more time.
        int diff = peerPetLevel - _petData.level;
        float param = LevelBalanceParam(diff);

        return petReduceBaseTimeByHit * param;
    }
    /// <summary>
    /// Maps a level difference to a multiplier: linear within 4 levels, a gentler slope up to 11,
    /// and fixed at 1.75 or 0.25 from 12 on.
    /// </summary>
    private float LevelBalanceParam(int leverDiff)
    {
        if (Mathf.Abs(leverDiff) < 5)
        {
            // Example: a difference of 3 gives 1.3 and a difference of -4 gives 0.6.
            return 1f + leverDiff * 0.1f;
        }
        else if (Mathf.Abs(leverDiff) < 12)
        {
            if (leverDiff > 0)
            {
                // Example: a difference of 5 gives 1.45 and 11 gives 1.75. On the negative side,
                // -5 gives 0.55 and -11 gives 0.25.
                return 0.05f * leverDiff + 1.2f;
            }
            else
            {
                return 0.05f * leverDiff + 0.8f;
            }
            
        }
        else
        {
            // Differences of 12 or more stay at the ends of the range.
            if (leverDiff > 0)
            {
                return 1.75f;
            }
            else
            {
                return 0.25f;
            }
        }
    }
}
