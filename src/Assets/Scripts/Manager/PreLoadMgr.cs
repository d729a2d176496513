/*
 * Gathers the Resources paths one match needs from the hero, tail item, pet, battle props and a
 * fixed common set into one duplicate-free list. A coroutine then loads that list one path at a
 * time, keeping each asset in resObj and reporting a 0 to 1 fraction through a callback. Callers
 * fill the list first, through SetPreLoadResources, StartPreLoadPVP or AddOneRes, and then call
 * StartPreLoad; UnLoadRes empties both lists and asks Unity to drop assets nothing references.
 * Separately, each icon getter loads one icon prefab on first use, caches its IconRef in a field
 * and returns sprites from it by name.
 */
using UnityEngine;
using Spark;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.Models;
using System;

public class PreLoadManager : SparkSingleton<PreLoadManager>
{
    /// <summary>
    /// Last fraction written by Load: (index + 1) / path count, so it reaches 1 after the final
    /// path.
    /// </summary>
    public float DebugProgress = 0;
    /// <summary>
    /// Paths in first-added order with no duplicates, filled only by addRes. Only UnLoadRes empties
    /// it, so paths from several SetPreLoadResources calls build up until then.
    /// </summary>
    List<string> resPath = new List<string>();
    /// <summary>
    /// Assets loaded by Load, held so they stay reachable from script until UnLoadRes releases them
    /// before UnloadUnusedAssets.
    /// </summary>
    public List<UnityEngine.Object> resObj = new List<UnityEngine.Object>();
    ///////////////////////////////////////////////////////////////////////////////
    // 通用资源
    string[] allwaysUseRes = new string[]{
        "Client/Props/PropEffect/revived",
        "Client/Props/PropEffect/Reviveing",
        "Client/Props/Magnet/magnetHitBehind",
        "Client/Props/Magnet/magnetHitForward",
        "Client/Props/Morph/MorphLight",
        "Client/Props/Morph/SheepTrig",
        "Client/Props/PropEffect/pickUpEffect", 
        "Client/Character/Effect/hitSmoke", 
        "Client/Character/Effect/SpeedDown", 
        "Client/Props/PropEffect/BlackManCatchEffect", 
        "Client/Props/PropEffect/BlackManAppear_world",
        "Client/Props/PropEffect/BlackManFly",
        "Client/Props/PropEffect/BlackManSpawnPos",
        "Client/Props/PropEffect/BlackManEye",
        "Client/Props/PropEffect/BlackManCatchSmoke",
        "Client/Props/PropEffect/superBlackManEffect",
        "Client/Props/ShieldBlackMan",
        "Client/UI720/FlyTipMenu",
        "Client/UI720/Effect/flyEnergy2",
        "Client/UI720/Effect/flyEnergy",
        "Client/Mechanism/JellyFishLight",
        "Client/Others/petAppear",
        "Client/Props/Magnet/magnetHitForward",
        "Client/Props/Magnet/magnetHitBehind",
        "Client/Character/Effect/MissileAim",
        "Client/Character/Effect/SpecailTerr",
        "Client/Mechanism/effect/crashBoxSpark",
        "Client/Mechanism/effect/crashBoxBreak",
        "Client/Mechanism/SliderSeat",
        "Client/Character/Effect/appearEffect",
        "Client/Props/PickupProp_die",
    };
    /// <summary>
    /// Extra effect paths keyed by prop id, added when a listed id is a battle prop or the hero's
    /// unique prop. Ids not listed add nothing, and empty strings in an entry are skipped.
    /// </summary>
    public Dictionary<int, string[]> propEffect = new Dictionary<int, string[]>()
    {
        { 1011, new string[] {"Client/Props/PropEffect/MissileEffect2" } },
        { 1014, new string[] { "Client/Props/PropEffect/MissileEffect5" } },
        { 1020, new string[] { "Client/Props/Morph/Sheep" } },
        { 1021, new string[] { "Client/Props/Morph/Tortoise" } },
        { 1022, new string[] { "Client/Props/Morph/Penguin" } },
        { 1023, new string[] { "Client/Props/Morph/Mummy" } },
        { 1024, new string[] { "Client/Props/Morph/Penguin" } },
        { 1030, new string[] { "Client/UI720/InkMask" } },
        { 1031, new string[] { "Client/Props/HeroOctopus/octopus2" , "Client/Props/PropEffect/VertigoEffect"} },
        { 1071, new string[] { "Client/Props/PropEffect/ShieldEffect2"} },
        { 1043, new string[] { "Client/Props/Magnet/getEnergy","Client/Props/Magnet/lostEnergy"} },
        { 1044, new string[] { "Client/Props/Magnet/getProp","Client/Props/Magnet/lostProp"} },
        { 1050, new string[] { "Client/Props/PropEffect/robotAttackEffect"} },
        { 1051, new string[] { "Client/Pet/effect/attackEffect"} },
        { 1052, new string[] { "Client/Props/PropEffect/robotAttackEffect"} },
        { 1001, new string[] { "Client/Props/Morph/water_unique"} },
        { 1007, new string[] { "Client/Mechanism/Bubble", ///特殊机关：泡泡
            "Client/Character/Effect/HeroNWaterRecover"} },//女主水中恢复能量
        { 1004, new string[] { "Client/Props/fly_uniqueLocal"} },
        { 1000, new string[] { "Client/Character/Effect/fire_speedup",///火箭(101)
            "Client/Character/Effect/fire_atkup",
            "Client/Character/Effect/fire_atkup2",
             "Client/Props/missileFireUnique"} },///火箭车（4）
        { 1006, new string[] { "Client/Character/Effect/dun_stone",///魔力石（102）
            "Client/Props/missileRock"} },
        { 1002, new string[] { "Client/Props/MissileButterfly",///泡泡加速（100）
        "Client/Props/PropEffect/Butterfly"} },
        { 1005, new string[] { "Client/Props/MissileSuperUnique", ///超级泡泡
            "Client/Props/PropEffect/StealEnegy"} },
        { 1003, new string[]{ "Client/Props/HeroOctopus/ghostBall" } }, // 魅影球

    };

    ///////////////////////////////////////////////////////////////////////////////

    public System.Action<float> OnOneResLoad;
    
    /// <summary>
    /// Each IconRef field caches the component of one icon prefab; null means its getter has not
    /// loaded it yet.
    /// </summary>
    IconRef equipRef;
    IconRef equipQuality;
    IconRef heroFace;
    IconRef heroSkin;
    IconRef heroSmall;//废弃
    IconRef heroNromal;
    IconRef heroRunprog;
    IconRef petSmall;
    IconRef petSkin;
    IconRef playerFace;
    IconRef all;
    IconRef rankBadge;
    IconRef petSkill;
    IconRef mapTitle;
    IconRef blackManeye;
    IconRef buffEffect;
    IconRef loseTip;
    IconRef buffIcon;
    IconRef growthTaskIcon;
    IconRef tail;
    IconRef taskIcon;
    /// <summary>
    /// Only appends paths, in this order: prop prefabs, prop effects, pet, hero, common set;
    /// nothing loads until StartPreLoad. A hero with no spec data passes -1 as the unique prop,
    /// which AddOnePropRes logs and skips if the lookup fails.
    /// </summary>
    public void SetPreLoadResources(HeroData hero, PetData pet, int[] battleProps, int tail)
    {
        OneHeroSpecData oneSpec = HeroConfigData.Instance.GetOneHeroSpecData(hero.configID);
        int specUniquePropId = oneSpec == null ? -1 : oneSpec.uniquePropId;
        SetPropRes(battleProps, specUniquePropId);
        SetPropEffectRes(battleProps, specUniquePropId);
        SetPetRes(pet);
        SetHeroRes(hero.configID, tail);
        SetAllwaysUseRes();
    }

    /// <summary>
    /// Same duplicate check as the internal adds. Load re-reads the list count on every pass, so a
    /// path added while loading is still loaded if the loop has not finished, and the progress
    /// fraction grows its denominator.
    /// </summary>
    public void AddOneRes(string resName)
    {
        addRes(resName);
    }

    public void PreLoadOneRes(string resName, System.Action OnOneResLoadFinish=null)
    {
        StartCoroutine(loadOne(resName, OnOneResLoadFinish));
    }

    /// <summary>
    /// Loads one asset on its own, without touching resPath, resObj or progress. A GameObject asset
    /// is cloned once and the clone destroyed; Destroy takes effect at the end of the frame. The
    /// callback runs even when nothing was found at the path.
    /// </summary>
    IEnumerator loadOne(string resName, System.Action OnOneResLoadFinish)
    {
        ResourceRequest res = Resources.LoadAsync(resName);
        while(!res.isDone)
        {
            yield return null;
        }
        if (res.asset != null)
        {
            GameObject go = Instantiate(res.asset) as GameObject;
            Destroy(go);
        }

        if (OnOneResLoadFinish != null)
            OnOneResLoadFinish();
    }

    //工会争霸使用的方法
    public IEnumerator StartLoadPVPMap(string mapName,Action<float> OnProgress = null)
    {
        // With activation held back, Unity's load progress stops at 0.9. The loop polls every 0.2
        // s and passes the raw value on (e.g. 0.45 is reported as 0.45), then lets the scene
        // activate and reports 1.
        var async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(mapName);
        async.allowSceneActivation = false;
        while (async.progress < 0.9f)
        {
            if (OnProgress != null)
                OnProgress(async.progress);
            yield return new WaitForSeconds(0.2f);
        }
        async.allowSceneActivation = true;
        if (OnProgress != null)
            OnProgress(1f);
    }

    /// <summary>
    /// One HeroData and one PetData are reused for every player. This works because the Set methods
    /// read the ids at once and keep only path strings, so each player's paths are added before the
    /// next overwrite.
    /// </summary>
    public void StartPreLoadPVP(string mapName, AccountWaitInfo[] awis, System.Action<float> OnOneResLoad = null)
    {
        HeroData heroData = new HeroData();
        PetData petData = new PetData();
        for (int i = 0; i < awis.Length; i++)
        {
            heroData.configID = (int)awis[i].heroCfg;
            petData.configId = (int)awis[i].petCfg;
            SetPreLoadResources(heroData, petData, awis[i].battleProps, awis[i].tail);
        }

        StartPreLoad(OnOneResLoad);
    }

    /// <summary>
    /// Clears resObj but not resPath, so every queued path, including ones loaded by an earlier
    /// run, is loaded again. Replaces any earlier progress callback.
    /// </summary>
    public void StartPreLoad(System.Action<float> OnOneResLoad = null)
    {
        this.OnOneResLoad = OnOneResLoad;
        resObj.Clear();
        this.StartSparkCoroutine(Load);
    }

    /// <summary>
    /// Drops the script references first, so UnloadUnusedAssets can treat the loaded assets as
    /// unused.
    /// </summary>
    public void UnLoadRes()
    {
        for (int i = 0; i < resObj.Count; i++)
        {
            resObj[i] = null;
        }
        resObj.Clear();
        resPath.Clear();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// A LoadAsync call that throws is logged and skipped without a progress report for that index.
    /// A path that simply finds no asset still counts toward progress.
    /// </summary>
    IEnumerator Load()
    {
        for (int i = 0; i < resPath.Count; i++)
        {
            ResourceRequest res;
            try
            {
                res = Resources.LoadAsync(resPath[i]);
            }
            catch
            {
                SparkLog.Log("load res err:" + resPath[i]);
                continue;
            }
            while (!res.isDone)
            {
                yield return null;
            }
            if (res.asset != null)
            {
                resObj.Add(res.asset);
                // Non-GameObject assets are still stored in resObj; only GameObject clones pass
                // through the cast.
                GameObject go = Instantiate(res.asset) as GameObject;
                Destroy(go);
            }
            // e.g. 40 paths: after the 10th, (9 + 1) / 40 = 0.25. The 1.0f literal forces float
            // division.
            float toProgress = (i + 1.0f) / resPath.Count;
            DebugProgress = toProgress;
            if (OnOneResLoad == null)
            {
                // Warns on each step, not once, while no callback is set.
                UnityEngine.Debug.LogWarning("Load no callback:" + toProgress);
            }
            if (OnOneResLoad != null)
                OnOneResLoad(toProgress);
        }
    }

    /// <summary>
    /// HeroBase is always queued. A Dress prefab named by the item's ani field is added unless the
    /// tail id is 13100 or missing from ItemConfig. The hero's own view prefab is added only when
    /// spec data exists.
    /// </summary>
    void SetHeroRes(int cfgID, int tail)
    {
        OneHeroSpecData oneSpec = HeroConfigData.Instance.GetOneHeroSpecData(cfgID);

        addRes("Client/Character/HeroBase");
        if (tail != 13100 && RalbeTia.GameConfig.ItemConfig.Instance.ContainsKey(tail.ToString()))
        {
            string aniName = RalbeTia.GameConfig.ItemConfig.Instance[tail.ToString()].ani;
            addRes("Client/Character/Dress/" + aniName);
        }

        if (oneSpec != null)
        {
            string prefabRes = "Client/Character/View/" + oneSpec.ani;
            addRes(prefabRes);
        }
    }

    void SetPropRes(int[] propId, int uniqueId)
    {
        // A 0 entry is an empty slot and is skipped; the unique id is added after the loop even
        // when it is -1.
        for (int i = 0; i < propId.Length; i++)
        {
            if (propId[i] == 0)
            {
                continue;
            }
            AddOnePropRes(propId[i]);
        }

        AddOnePropRes(uniqueId);
    }

    /// <summary>
    /// The pet's view name depends on its star value and picks both its prefab and any skill assets
    /// in the switch. Names not listed in the switch add only the prefab and the PetSkill images.
    /// </summary>
    void SetPetRes(PetData petData)
    {
        if (petData == null)
        {
            return;
        }

        string aniName = PetConfigData.Instance.GetOnePetSpecData(petData.configId).GetPetView(petData.star);
        string prefabRes = "Client/Pet/" + aniName;
        addRes(prefabRes);
        addRes("Client/Images/PetSkill");

        switch (aniName)
        {
            case "Monkey2"://悟空
                addRes("Client/Pet/skill/banana");
                addRes("Client/Pet/effect/attackEffect");
                break;
            case "Lion2":
            case "Lion3":
                addRes("Client/Pet/effect/skillEffectLion2");
                addRes("Client/Pet/skill/lion2skill");
                break;
            case "Dragon2":
            case "Dragon3":
                addRes("Client/Pet/effect/FrozenGroundEffect");
                addRes("Client/Pet/skill/Dragon2Skill");
                break;
            case "Mecha1"://风魔
                addRes("Client/Props/missileMecha1");
                break;
            case "Mecha2":// 冰魔
            case "Mecha3":// 冰魔
                addRes("Client/Pet/skill/mecha2skill");
                addRes("Client/Props/missileMecha2");
                break;
        }
    }

    /// <summary>
    /// Zero ids are not filtered here, but 0 is not a key in propEffect, so they add nothing. e.g.
    /// props {1020, 0} with unique 1007 add Sheep, then Bubble and HeroNWaterRecover.
    /// </summary>
    void SetPropEffectRes(int[] propId, int uniqueId)
    {
        string[] resName;
        for (int i = 0; i < propId.Length; i++)
        {
            if (propEffect.ContainsKey(propId[i]))
            {
                resName = propEffect[propId[i]];
                for (int j = 0; j < resName.Length; j++)
                {
                    if (resName[j] != string.Empty)
                    {
                        addRes(resName[j]);
                    }
                }
            }
        }
        if (propEffect.ContainsKey(uniqueId))
        {
            resName = propEffect[uniqueId];
            for (int j = 0; j < resName.Length; j++)
            {
                if (resName[j] != string.Empty)
                {
                    addRes(resName[j]);
                }
            }
        }
    }

    /// <summary>
    /// Runs last, so the common set loads after the match-specific paths; repeated entries in the
    /// array, such as the magnet hits, are kept once by addRes.
    /// </summary>
    void SetAllwaysUseRes()
    {
        for (int i = 0; i < allwaysUseRes.Length; i++)
        {
            addRes(allwaysUseRes[i]);
        }
    }

    /// <summary>
    /// Linear Contains check. The first add fixes a path's place in load order, e.g. ids 1022 and
    /// 1024 both map to Penguin, and it is queued once.
    /// </summary>
    void addRes(string resName)
    {
        if (!resPath.Contains(resName))
        {
            resPath.Add(resName);
        }
    }

    /// <summary>
    /// Queues both the in-game prefab and the UI prefab under the prop's ani name. If the spec
    /// lookup throws, or returns null so that reading ani throws, the id is logged and nothing is
    /// added.
    /// </summary>
    void AddOnePropRes(int id)
    {
        try
        {
            OnePropSpecData oneSpec = PropConfigData.Instance.GetOnePropSpecData(id);
            string propAni = "Client/Props/" + oneSpec.ani;
            addRes(propAni);
            propAni = "Client/Props/UI/" + oneSpec.ani;
            addRes(propAni);
        }
        catch
        {
            SparkLog.Log("id=" + id);
        }

    }

    public void onNetworkHeroInstantiate(HeroInit hero)
    {

    }
    public void onNetworkHeroDestroy(HeroInit hero)
    {

    }



    /// <summary>
    /// Each getter follows this pattern: the named prefab must exist under Resources with an
    /// IconRef component, or the first call throws. Later calls reuse the cached component.
    /// </summary>
    public Sprite GetTaskIcon(string icon)
    {
        if (this.taskIcon == null)
        {
            taskIcon = Resources.Load<GameObject>("Client/Images/TaskIcon").GetComponent<IconRef>();
        }
        return this.taskIcon.GetIcon(icon);
    }
    public Sprite GetTailIcon(string icon)
    {
        if (this.tail == null)
        {
            tail = Resources.Load<GameObject>("Client/Images/Tail").GetComponent<IconRef>();
        }
        return this.tail.GetIcon(icon);
    }
    public Sprite GetGrowthTaskIcon(string icon)
    {
        if (this.growthTaskIcon == null)
        {
            growthTaskIcon = Resources.Load<GameObject>("Client/Images/GrowthTaskIcon").GetComponent<IconRef>();
        }
        return this.growthTaskIcon.GetIcon(icon);
    }
    public Sprite GetBuffIcon(string icon)
    {
        if (this.buffIcon == null)
        {
            buffIcon = Resources.Load<GameObject>("Client/Images/BuffIcon").GetComponent<IconRef>();
        }
        return this.buffIcon.GetIcon(icon);
    }
    public Sprite GetLoseTip(string icon)
    {
        if (this.loseTip == null)
        {
            loseTip = Resources.Load<GameObject>("Client/Images/LoseTip").GetComponent<IconRef>();
        }
        return this.loseTip.GetIcon(icon);
    }
    public Sprite GetBuffEffect(string icon)
    {
        if (this.buffEffect == null)
        {
            buffEffect = Resources.Load<GameObject>("Client/Images/BuffEffect").GetComponent<IconRef>();
        }
        return this.buffEffect.GetIcon(icon);
    }
    public Sprite GetBlackManEye(string icon)
    {
        if (this.blackManeye == null)
        {
            blackManeye = Resources.Load<GameObject>("Client/Images/BlackManEye").GetComponent<IconRef>();
        }
        return this.blackManeye.GetIcon(icon);
    }
    
    
    public Sprite GetMapTitle(string icon)
    {
        if (this.mapTitle == null)
        {
            mapTitle = Resources.Load<GameObject>("Client/Images/MapTitle").GetComponent<IconRef>();
        }
        return this.mapTitle.GetIcon(icon);
    }
    public Sprite GetPetSkillIcon(string icon)
    {
        if (this.petSkill == null)
        {
            petSkill = Resources.Load<GameObject>("Client/Images/PetSkill").GetComponent<IconRef>();
        }
        return this.petSkill.GetIcon(icon);
    }



    public Sprite GetRankBadge(string icon)
    {
        if (this.rankBadge == null)
        {
            rankBadge = Resources.Load<GameObject>("Client/Images/RankBadge").GetComponent<IconRef>();
        }
        return this.rankBadge.GetIcon(icon);
    }
    public Sprite GetEquipIcon(string icon)
    {
        if (this.equipRef == null)
        {
            equipRef = Resources.Load<GameObject>("Client/Images/EquipIcon").GetComponent<IconRef>();
        }
        return this.equipRef.GetIcon(icon);
    }
    public Sprite GetItemBoardIcon(string icon)
    {
        if (this.equipQuality == null)
        {
            equipQuality = Resources.Load<GameObject>("Client/Images/ItemBoard").GetComponent<IconRef>();
        }
        return this.equipQuality.GetIcon(icon);
    }
    public Sprite GetHeroFaceIcon(string icon)
    {
        if (this.heroFace == null)
        {
            heroFace = Resources.Load<GameObject>("Client/Images/HeroFace").GetComponent<IconRef>();
        }
        return this.heroFace.GetIcon(icon);
    }
    public Sprite GetHeroSkinIcon(string icon)
    {
        if (this.heroSkin == null)
        {
            heroSkin = Resources.Load<GameObject>("Client/Images/HeroSkin").GetComponent<IconRef>();
        }
        return this.heroSkin.GetIcon(icon);
    }
    /// <summary>
    /// Uses the HeroNormal cache, so small and normal hero icons come from the same prefab.
    /// </summary>
    public Sprite GetHeroSmallIcon(string icon)
    {
        return GetHeroNormalIcon(icon);
    }
    public Sprite GetHeroNormalIcon(string icon)
    {
        if (this.heroNromal == null)
        {
            heroNromal = Resources.Load<GameObject>("Client/Images/HeroNormal").GetComponent<IconRef>();
        }
        return this.heroNromal.GetIcon(icon);
    }
    public Sprite GetHeroRunProgIcon(string icon)
    {
        if (this.heroRunprog == null)
        {
            heroRunprog = Resources.Load<GameObject>("Client/Images/HeroRunProp").GetComponent<IconRef>();
        }
        return this.heroRunprog.GetIcon(icon);
    }
    public Sprite GetPetIcon(string icon)
    {
        if (this.petSmall == null)
        {
            petSmall = Resources.Load<GameObject>("Client/Images/PetImgSmall").GetComponent<IconRef>();
        }
        return this.petSmall.GetIcon(icon);
    }
    public Sprite GetPetSkinIcon(string icon)
    {
        if (this.petSkin == null)
        {
            petSkin = Resources.Load<GameObject>("Client/Images/PetSkin").GetComponent<IconRef>();
        }
        return this.petSkin.GetIcon(icon);
    }
    public Sprite GetPlayerFaceIcon(string icon)
    {
        if (this.playerFace == null)
        {
            playerFace = Resources.Load<GameObject>("Client/Images/PlayerFace").GetComponent<IconRef>();
        }
        return this.playerFace.GetIcon(icon);
    }
    public Sprite GetItemIcon(string icon)
    {
        if (this.all == null)
        {
            all = Resources.Load<GameObject>("Client/Images/all").GetComponent<IconRef>();
        }
        return this.all.GetIcon(icon);
    }

}
