/*
 * Extension and helper methods that read and update the client-side player model, UserData, and
 * derive game-rule answers from it and the config singletons. The central path is
 * processSpecialItems, which applies a reward list item by item to the hero, pet, prop, equip and
 * bag collections, and rewrites some entries in place so the caller can show them afterwards.
 * Other helpers look up heroes, pets, props, equips, PvP records, mail and friends, or decide
 * whether an upgrade, evolution, equip or bag addition is possible. Many methods read
 * UserData.Instance directly rather than their data argument, so both must refer to the same live
 * model. Timed unlocks store expiry as seconds counted from startTime.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Cower;
using UnityEngine;

using SharedException = RalbeTia.Models.SharedException;
using Constants       = RalbeTia.Models.Constants;

using uLink;
using Spark;
using RalbeTia.GameConfig;

using URPBase;
namespace RalbeTia.Models
{
    public static class UserDataExt
    {
        /// <summary>
        /// Event key posted to GuideManager when a reward creates a new bag entry.
        /// </summary>
        public static object EVT_ON_ITEM_CHANGE = new object();
        public static int MAX_HP = 8;
        /// <summary>
        /// Reference point for every expiry value in this file: hero, pet and prop expire fields
        /// and timed bag item counts are seconds added to this UTC instant.
        /// </summary>
        public static DateTime startTime = new DateTime(2015, 7, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Overwrites the four header resources with server values and then asks the upper bar to
        /// redraw, so it must run after the values are set.
        /// </summary>
        internal static void processUpperbarItems(this UserData data, int gold, int diamond, int energy, int hp)
        {
            data.gold = gold;
            data.diamond = diamond;
            data.energy = energy;
            data.hp = hp;

            // Zero is logged but still stored, so a zero from the server is shown as is.
            if (gold == 0 || diamond == 0 || energy == 0 || hp == 0)
            {
                SparkLog.LogWarningFormat(" resouce is zero,gold={0},diamond={1},energy={2},hp={3}", gold, diamond, energy, hp);
            }

            // The upper bar may not exist yet, for example before its scene is loaded, so the
            // refresh is skipped rather than failing.
            if (UpperBarLogic.Instance != null)
            {
                UpperBarLogic.Instance.updateValues();
            }
        }

        //the item is about hero or equip or pet
        internal static void processSpecialItems(this UserData data,List<BagItem> items, List<EquipData> equipsdata = null)
        {
            // New equips go into the singleton's Equips list, not into data's, before the reward
            // items are walked.
            if (equipsdata != null && equipsdata.Count > 0)
            {
                UserData.Instance.Equips.AddRange(equipsdata);
            }
            // The loop branches on the item id range, and some branches replace items[i] and step
            // i back, so the list is both read and rewritten here.
            for (int i = 0; i < items.Count; i++)
            {
                BagItem item = items[i];
                // An id of -1 marks an empty reward slot and is ignored.
                if (item.id == -1)
                    continue;
                // Ids in this range grant a hero permanently; itemCfg.detail is the hero config
                // id, and its base star comes from the hero spec.
                if (item.id >= 15000 && item.id < 15500)
                {
                    ItemConfig itemConfigData = ItemConfig.Instance;
                    var itemCfg = itemConfigData[item.id.ToString()];
                    var hero = data.Heroes.SingleOrDefault(h => h.configID == itemCfg.detail);
                    int star = HeroConfigData.Instance.GetOneHeroSpecData(itemCfg.detail).star;
                    // First grant of an unknown hero adds it unlocked at level 1 with all four
                    // equip slots empty (-1).
                    if (hero == null)
                    {
                        HeroData h = new HeroData
                        {
                            configID = itemCfg.detail,
                            level = 1,
                            unlocked = true,
                            star = star,
                            equip0 = -1,
                            equip1 = -1,
                            equip2 = -1,
                            equip3 = -1,
                        };
                        data.Heroes.Add(h);
                    }
                    else
                    {
                        // A hero that exists but is locked (for example one added by a timed
                        // grant) is unlocked and reset to level 1 and base star.
                        if (!hero.unlocked)
                        {
                            hero.unlocked = true;
                            hero.level = 1;
                            hero.star = star;
                        }
                        else
                        {
                            // A duplicate of an owned, unlocked hero turns into fragments: the
                            // count comes from the hero's star and the id from its spec's fragment
                            // field.
                            int fragmentNum = HeroConfigData.Instance.GetFragmentByStar(star);
                            OneHeroSpecData oneData = HeroConfigData.Instance.GetOneHeroSpecData(hero.configID);
                            BagItem fragment = new BagItem
                            {
                                id = oneData.fragment,
                                quantity = fragmentNum,
                            };
                            // Replacing the slot and stepping i back makes the next pass handle
                            // the fragment item under whichever branch its id matches, and the
                            // caller sees fragments instead of the hero.
                            items[i] = fragment;
                            i--;
                        }
                    }

                }
                else if (item.id >= 15500 && item.id < 16500)
                {
                    //about hero expire
                    ItemConfig itemConfigData = ItemConfig.Instance;
                    // Timed hero grant: item.quantity is the new expiry in seconds since
                    // startTime, and a missing hero is added locked with expireUnlocked set below.
                    var itemCfg = itemConfigData[item.id.ToString()];
                    int star = HeroConfigData.Instance.GetOneHeroSpecData(itemCfg.detail).star;
                    var hero = data.Heroes.SingleOrDefault(s => s.configID == itemCfg.detail);
                    if (hero == null)
                    {
                        hero = new HeroData
                        {
                            configID = itemCfg.detail,
                            level = 1,
                            unlocked = false,
                            star = star,
                            equip0 = -1,
                            equip1 = -1,
                            equip2 = -1,
                            equip3 = -1,
                        };
                        data.Heroes.Add(hero);
                    }

                    int newExpire = 0;
                    // If the current expiry is still in the future, the reward shows the days
                    // added; otherwise it shows days from now until the new expiry. Example: old
                    // expiry 864000 s (10 days), new 1728000 s (20 days), still active, gives 10.
                    if (startTime.AddSeconds(hero.expire) > ClientTime.Now)
                    {
                        newExpire = (startTime.AddSeconds(item.quantity) - startTime.AddSeconds(hero.expire)).Days;
                    }
                    else
                    {
                        // When the old expiry has passed, 100 seconds are added to the new expiry
                        // before the day count is taken.
                        newExpire = (startTime.AddSeconds(item.quantity + 100) - ClientTime.Now).Days;
                    }
                    hero.expireUnlocked = true;
                    // The hero's stored expiry is replaced, not extended, so the server value must
                    // already include any remaining time.
                    hero.expire = item.quantity;
                    // A timed hero is set to the player's current level.
                    hero.level = data.level;
                    // The reward entry is rewritten to a day count so the caller displays days
                    // instead of raw seconds.
                    item.quantity = newExpire;
                }
                else if (item.id >= 16500 && item.id < 17000)
                {
                    // Pet grant, handled like the permanent hero grant: add new, unlock a locked
                    // one, or turn a duplicate into fragments.
                    ItemConfig itemConfigData = ItemConfig.Instance;
                    var itemCfg = itemConfigData[item.id.ToString()];
                    var pet = data.Pets.SingleOrDefault(h => h.configId == itemCfg.detail);
                    int star = PetConfigData.Instance.GetOnePetSpecData(itemCfg.detail).star;

                    if (pet == null)
                    {
                        PetData h = new PetData
                        {
                            configId = itemCfg.detail,
                            star = star,
                            unlocked = true,
                            level = 1,
                        };
                        data.Pets.Add(h);

                        // The first pet ever gained becomes the current pet, and PlayerConfig's
                        // old-pet view, level and star are seeded with it when that singleton
                        // exists.
                        if (data.currentPetCfg == 0)
                        {
                            // The config id is narrowed to ushort to fit currentPetCfg.
                            data.currentPetCfg = (ushort)h.configId;

                            if (SparkSingleton<PlayerConfig>.Instance != null)
                            {
                                SparkSingleton<PlayerConfig>.Instance.oldPetView = (PetView)h.configId;
                                SparkSingleton<PlayerConfig>.Instance.oldPetLevel = h.level;
                                SparkSingleton<PlayerConfig>.Instance.oldPetStar = h.star;
                            }
                        }
                    }
                    else
                    {
                        if (!pet.unlocked)
                        {
                            pet.unlocked = true;
                            pet.level = 1;
                            pet.star = star;
                        }
                        else
                        {
                            // Duplicate unlocked pet: converted to its spec's fragment item with a
                            // star-based count, then reprocessed through i-- like heroes.
                            int fragmentNum = PetConfigData.Instance.GetFragmentByStar(star);
                            OnePetSpecData oneData = PetConfigData.Instance.GetOnePetSpecData(pet.configId);
                            BagItem fragment = new BagItem
                            {
                                id = oneData.fragment,
                                quantity = fragmentNum,
                            };
                            items[i] = fragment;
                            i--;
                        }
                    }
                }
                else if (item.id >= 17000 && item.id < 18000)
                {
                    // about pet expire
                    ItemConfig itemConfigData = ItemConfig.Instance;
                    // Timed pet grant; same expiry and day-count handling as the timed hero
                    // branch, including raising the pet to the player's level.
                    var itemCfg = itemConfigData[item.id.ToString()];
                    int star = PetConfigData.Instance.GetOnePetSpecData(itemCfg.detail).star;
                    var pet = data.Pets.SingleOrDefault(s => s.configId == itemCfg.detail);
                    if (pet == null)
                    {
                        pet = new PetData
                        {
                            configId = itemCfg.detail,
                            star = star,
                            unlocked = false,
                            level = 1,
                        };
                        data.Pets.Add(pet);
                    }

                    int newExpire = 0;
                    if (startTime.AddSeconds(pet.expire) > ClientTime.Now)
                    {
                        newExpire = (startTime.AddSeconds(item.quantity) - startTime.AddSeconds(pet.expire)).Days;
                    }
                    else
                    {
                        newExpire = (startTime.AddSeconds(item.quantity + 100) - ClientTime.Now).Days;
                    }
                    pet.expireUnlocked = true;
                    pet.expire = item.quantity;
                    pet.level = data.level;

                    item.quantity = newExpire;
                }
                else if (item.id == 10007)
                {
                    // This id adds its quantity as experience through ExpManager and never enters
                    // the bag.
                    ExpManager.Instance.ExpAdd(item.quantity);
                }
                else if (item.id == 10009)
                {
                    // This id adds its quantity to dust, not to the bag.
                    data.dust += item.quantity;
                }
                else if (item.quantity < 0)
                {
                    // A negative quantity takes items away from an existing entry; it is placed
                    // before the prop ranges, so any such id with negative quantity lands here.
                    // Single throws unless exactly one bag entry has the id.
                    data.Items.Single(s => s.itemId == item.id).count += item.quantity;
                }
                else if (item.id >= 30000 && item.id < 30100)
                {
                    // In this range item.quantity holds the prop config id to unlock, not an
                    // amount.
                    var prop = data.Props.FirstOrDefault(p => p.propCfg == item.quantity);
                    if (prop != null)
                    {
                        prop.unlocked = true;
                        // Props whose config id is a multiple of ten go into one of the seven
                        // equipped slots, chosen by the tens digit. Example: 230 gives (230 / 10)
                        // % 10 - 1 = 2, so slot prop2. The tens digit must be 1 to 7 to land in
                        // the seven slots.
                        if ((prop.propCfg % 10) == 0)
                        {
                            var props = getPropIds(data);
                            props[(prop.propCfg / 10) % 10 - 1] = prop.propCfg;
                            setPropIds(data, props);
                        }
                    }
                    // The display quantity is set to 1 after the unlock.
                    item.quantity = 1;
                }
                else if (item.id >= 30100 && item.id < 31000)
                {
                    //道具的id item.id为道具本身的详情，item.quantity为有效期
                    int propId = ItemConfig.Instance.GetItemData(item.id).detail;
                    // Timed prop grant; First throws if the player has no prop with that config
                    // id.
                    var prop = data.Props.First(s => s.propCfg == propId);
                    int newExpire = 0;
                    // A prop that is already unlocked is skipped, and its reward entry keeps its
                    // raw seconds value.
                    if (prop.unlocked) continue;
                    if (startTime.AddSeconds(prop.expire) > ClientTime.Now)
                    {
                        newExpire = (startTime.AddSeconds(item.quantity) - startTime.AddSeconds(prop.expire)).Days;
                    }
                    else
                    {
                        newExpire = (startTime.AddSeconds(item.quantity + 100) - ClientTime.Now).Days;
                    }
                    prop.expireUnlocked = true;
                    prop.expire = item.quantity;
                    // As with heroes and pets, the stored expiry is replaced and the entry is
                    // rewritten to days.
                    item.quantity = newExpire;
                }
                // vip limit time
                else if (item.id>= 13000 && item.id <= 13999)
                {
                    // Timed VIP items keep their expiry in seconds in the bag count, not an
                    // amount.
                    int newExpire = 0;
                    ItemData itemdata = data.Items.SingleOrDefault(s => s.itemId == item.id);
                    if (itemdata != null)
                    {
                        if (startTime.AddSeconds(itemdata.count) > ClientTime.Now)
                        {
                            newExpire = (startTime.AddSeconds(item.quantity) - startTime.AddSeconds(itemdata.count)).Days;
                        }
                        else
                        {
                            newExpire = (startTime.AddSeconds(item.quantity + 100) - ClientTime.Now).Days;
                        }

                        // An existing entry has its expiry overwritten with the new value.
                        itemdata.count = item.quantity;
                    }
                    else
                    {
                        itemdata = new ItemData { itemId = item.id, count = item.quantity };
                        data.Items.Add(itemdata);
                        // A new entry shows days from now to expiry, without the extra 100 seconds
                        // used above.
                        newExpire = (startTime.AddSeconds(item.quantity) - ClientTime.Now).Days;
                    }
                    item.quantity = newExpire;
                }
                else
                {
                    // Any other id is an ordinary stackable item: add to an existing count or
                    // create a new entry.
                    ItemData itemdata = data.Items.SingleOrDefault(s => s.itemId == item.id);

                    if (itemdata != null)
                        itemdata.count += item.quantity;
                    else
                    {
                        data.Items.Add(new ItemData()
                        {
                            itemId = item.id,
                            count = item.quantity,
                        });
                        // The guide event fires only when a new entry is created, not when an
                        // existing count grows.
                        GuideManager.Instance.PostEvent(EVT_ON_ITEM_CHANGE, "OnItemChange");
                    }
                }
            }
            // Red-dot conditions are refreshed once, after the whole list has been applied.
            GuideManager.Instance.UpdateRedIconCondtion();
        }
        /// <summary>
        /// Collects the current hero's empty slot numbers (0–3) and returns true when any given
        /// equip's config part matches one of them.
        /// </summary>
        private static bool isAnythingEquipable(List<EquipData> equipsdata)
        {
            HeroData currentHero = UserData.Instance.CurrentHero;
            List<int> emptypart = new List<int>();
            if (currentHero.equip0 == -1)
                emptypart.Add(0);
            if (currentHero.equip1 == -1)
                emptypart.Add(1);
            if (currentHero.equip2 == -1)
                emptypart.Add(2);
            if (currentHero.equip3 == -1)
                emptypart.Add(3);
            foreach (EquipData item in equipsdata)
            {
                OneEquipConfig cfg = EquipConfig.Instance.get(item.equip);
                if (emptypart.Contains(cfg.part))
                    return true;
            }
            return false;
        }
        //整装进阶的装备
        public static EquipData checkFirstEquipEvo(BagItem bagItem)
        {
            //计算可用材料的数量
            Dictionary<int, int> dic = new Dictionary<int, int>();
            // Tallies the player's owned count of each evolution material, plus the incoming bag
            // item if it is one; Dictionary.Add throws if EvoMaterail lists an id twice.
            foreach (int id in EquipEvoConfig.EvoMaterail)
            {
                ItemData itemData = UserData.Instance.Items.SingleOrDefault(item => item.itemId == id);
                dic.Add(id,itemData==null?0:itemData.count);
            }

            if (bagItem != null && EquipEvoConfig.EvoMaterail.Contains(bagItem.id))
            {
                dic[bagItem.id]+= bagItem.quantity;
            }


            // Returns the first equip, in list order, for which EquipConfig.CanEvo gives anything
            // other than -1, or null if none does.
            List<EquipData> equips = UserData.Instance.Equips;
            foreach (EquipData item in equips)
            {
                OneEquipConfig oneData = EquipConfig.Instance.get(item.equip);
                var max = EquipConfig.Instance.GetMaxEnchant(item.equip);
                var evo = EquipConfig.Instance.CanEvo(item.equip, item.enchant, item.evoCount);
                if (evo == -1)
                {
                    continue;
                }
                else
                {
                    return item;
                }
            }
            return null;
        }
        //整装可以升级的装备
        public static EquipData checkFirstEquipUpgrade(BagItem bagItem)
        {
            // Pools equip experience as one ExpMaterialDic value per owned material entry, not
            // multiplied by its count, plus one more if the incoming bag item is a material.
            int exp = UserData.Instance.Items
                .Where(i => EquipUpConfig.ExpMaterail.Contains(i.itemId))
                    .Sum(m => EquipUpConfig.ExpMaterialDic[m.itemId]);
            if (bagItem !=null && EquipUpConfig.ExpMaterail.Contains(bagItem.id) ){
                exp+= EquipUpConfig.ExpMaterialDic[bagItem.id];
            }

            List<EquipData> equips = UserData.Instance.Equips;
            foreach (EquipData item in equips)
            {
                OneEquipConfig data = EquipConfig.Instance.get(item.equip);
                int max = EquipConfig.Instance.GetMaxEnchant(item.equip);
                // Equips already at their max enchant are skipped.
                if (max<=item.enchant)
                {
                    continue;
                }
                int initEnchant = EquipConfig.Instance.GetInitEnchant(item.equip);
                // The equip's own exp plus the pooled exp is compared with the threshold for the
                // next level. Example: init enchant 2 and enchant 3 look up level 6 for the
                // equip's quality.
                int currentExp = (int)item.exp + exp;
				int getExp = EquipUpConfig.Instance.Get(data.quality, initEnchant + item.enchant + 1);
                if (currentExp >= getExp)
                {
                    return item;
                }
            }
            return null;
        }
        // fill the resource from serve response
        internal static void updateResource(this UserData data, ResourceResult result)
        {
            // Energy is not part of ResourceResult and is left unchanged; hp takes the Stamia
            // value.
            data.gold = result.Gold;
            data.diamond = result.Diamond;
            data.hp = result.Stamia;
        }
        /// <summary>
        /// Splits the raw task list into three views: type 0 daily, type 1 growth still without
        /// reward, and types 2 to 4 active. A null list leaves all three untouched.
        /// </summary>
        public static void initTaskStatus(this UserData data)
        {
            if (data.TaskStatuses != null)
            {
                // Each view gets new DailyTaskStatus objects, so later changes to them do not
                // write back to TaskStatuses.
                data.DailyTaskStatuses = data.TaskStatuses.Where(t => t.type == 0).Select(t => { return new DailyTaskStatus { id = (int)t.id, task = (int)t.task, val = t.val, rewardGot = t.rewardGot, type = t.type }; }).ToList();
                data.GrowthTaskStatuses = data.TaskStatuses.Where(t => t.type == 1 && t.rewardGot == false).Select(t => { return new DailyTaskStatus { id = (int)t.id, task = (int)t.task, val = t.val, rewardGot = t.rewardGot, type = t.type }; }).ToList();
                data.ActiveTaskStatuses = data.TaskStatuses.Where(t => t.type >= 2 && t.type <= 4).Select(t => { return new DailyTaskStatus { id = (int)t.id, task = (int)t.task, val = t.val, rewardGot = t.rewardGot, type = t.type }; }).ToList();
            }
        }
        /// <summary>
        /// The id is cast to ushort, so values above 65535 wrap.
        /// </summary>
        public static void setCurrentPetId(this UserData data, int id)
        {
            data.currentPetCfg = (ushort)id;
        }

        /// <summary>
        /// True once any owned hero is above level 1; the pet version below checks the same for
        /// pets.
        /// </summary>
        public static bool IsHeroHasUpgrade(this UserData data)
        {
            for (int i = 0; i < data.Heroes.Count; i++)
            {
                if (data.Heroes[i].level > 1)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsPetHasUpgrade(this UserData data)
        {
            for (int i = 0; i < data.Pets.Count; i++)
            {
                if (data.Pets[i].level > 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any unlocked prop has a config id that is not a multiple of ten, meaning a
        /// prop other than the slotted base ones that processSpecialItems writes into prop0–prop6.
        /// </summary>
        public static bool IsPropHasUpgrade(this UserData data)
        {
            for (int i = 0; i < data.Props.Count; i++)
            {
                if (data.Props[i].unlocked && data.Props[i].propCfg % 10 != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear search by prop config id; returns null when not owned.
        /// </summary>
        public static PropData GetPropData(this UserData data, int propId)
        {
            for (int i =0; i < data.Props.Count; i++)
            {
                if (propId == data.Props[i].propCfg)
                {
                    return data.Props[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first level record matching the level number, or null.
        /// </summary>
        public static LevelData GetLevelData(this UserData data, int level) {
            for (int i=0; i<data.Levels.Count; i++) {
                if(data.Levels[i].level==level) {
                    return data.Levels[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Missing items count as 0.
        /// </summary>
        public static int GetItemNum(this UserData data, int itemId)
        {
            var item = data.Items.FirstOrDefault(i => i.itemId == itemId);
            return item == null?0:item.count;
        }

        /// <summary>
        /// Decides whether a reward item may still go into the bag, by item type; an unknown item
        /// id returns false.
        /// </summary>
        public static bool CanAddToBage(this UserData data, int itemId)
        {
            OneItem item = ItemConfig.Instance.GetItemData(itemId);
            if (item == null)
            {
                return false;
            }
            switch (item.type)
            {
                case 16: //hero
                    HeroData heroData = data.GetHeroDataByCfgId(item.detail);
                    // A hero item is only worth adding while the hero is not owned or still
                    // locked.
                    return heroData == null || !heroData.unlocked;
                case 35: //宠物
                    PetData petData = data.GetPetDataByCfgId(item.detail);
                    int petCfg = item.detail;
                    // If the pet is not owned under this config id, the PetEvo chain is followed
                    // through each next id until an owned pet is found or the chain ends. Example:
                    // pet A evolves to B and the player owns B, so B's unlock state decides.
                    while(petData==null)
                    {
                        OnePetEvoData petEvo = PetEvo.Instance.GetOnePetEvoData(petCfg);
                        if(petEvo == null)
                        {
                            break;
                        }
                        petCfg = petEvo.next;
                        petData = data.GetPetDataByCfgId(petCfg);
                    }
                    if(petData != null)
                    {
                        return !petData.unlocked;
                    }
                    // No owned pet anywhere in the chain falls through to return true.
                    break;
                case 6: //属性道具
                    // An attribute prop item already held in the bag blocks adding another;
                    // otherwise the prop must be missing or locked.
                    if(data.GetItemNum(itemId) > 0)
                    {
                        return false;
                    }
                    PropData propData = data.GetPropData(item.detail);
                    return propData == null || !propData.unlocked;
                case 17:
                case 18: 
                    // Types 17 and 18 allow a single copy: addable only while the count is 0.
                    return data.GetItemNum(itemId) == 0;
            }
            // Types not listed above can always be added.
            return true;
        }

        /// <summary>
        /// An existing entry is changed by count even when count is negative; a new entry is only
        /// created for a real id and a non-negative count.
        /// </summary>
        public static void AddItem(this UserData data, int itemId, int count)
        {
            for (int i = 0; i < data.Items.Count; i++)
            {
                if (data.Items[i].itemId == itemId)
                {
                    data.Items[i].count += count;
                    return;
                }
            }
            if (itemId == -1)
            {
                return;
            }
            if (count < 0)
            {
                return;
            }
            ItemData item = new ItemData();
            item.itemId = itemId;
            item.count = count;
            data.Items.Add(item);
        }
        
        /// <summary>
        /// Unlike AddItem, this sets the value outright and creates the entry for any id and count.
        /// </summary>
        public static void SetItemNum(this UserData data, int itemId, int count)
        {
            var item = data.Items.FirstOrDefault(i => i.itemId == itemId);
            if (item != null)
            {
                item.count = count;
            }
            else
            {
                data.Items.Add(new ItemData() { itemId = itemId, count = count });
            }
        }

        /// <summary>
        /// SingleOrDefault throws if two heroes share a config id; GetHeroDataByCfgId below does
        /// the same lookup.
        /// </summary>
        public static HeroData GetHeroData(this UserData data, int heroId)
        {
            return data.Heroes.SingleOrDefault(h => h.configID == heroId);
        }

        /// <summary>
        /// Returns the first hero whose four slots hold this equip's instance id, or null if it is
        /// not worn.
        /// </summary>
        public static HeroData GetEquipHero(this UserData data, EquipData eq)
        {
            for (int i = 0; i < data.Heroes.Count; i++)
            {
                if (data.Heroes[i].equip0 == eq.id)
                {
                    return data.Heroes[i];
                }
                else if (data.Heroes[i].equip1 == eq.id)
                {
                    return data.Heroes[i];
                }
                else if (data.Heroes[i].equip2 == eq.id)
                {
                    return data.Heroes[i];
                }
                else if (data.Heroes[i].equip3 == eq.id)
                {
                    return data.Heroes[i];
                }
            }
            return null;
        }


        /// <summary>
        /// Lookup by equip instance id, with a null or empty list treated as not found.
        /// </summary>
        public static EquipData GetEquipData(this UserData data, int equipId)
        {
            if (data.Equips == null || data.Equips.Count == 0)
                return null;

            return data.Equips.SingleOrDefault(h => h.id == equipId);
        }

        /// <summary>
        /// Returns null when the hero is not owned; otherwise the equips whose ids come from
        /// getEquipIds, skipping ids with no matching equip.
        /// </summary>
        public static List<EquipData> GetEquipsData(this UserData data, int heroCfg)
        {
            HeroData heroData = data.Heroes.SingleOrDefault(s => s.configID == heroCfg);
            if (heroData == null)
                return null;

            List<EquipData> eqs = new List<EquipData>();
            int[] eqid = heroData.getEquipIds();

            for (int i = 0; i < eqid.Length; i++)
            {

                EquipData tempeqData = data.Equips.SingleOrDefault(s => s.id == eqid[i]);
                if (tempeqData != null)
                {
                    eqs.Add(tempeqData);
                }
            }
            return eqs;
        }
        /// <summary>
        /// Only the upper bound is checked, so the index must not be negative.
        /// </summary>
        public static HeroData GetHeroDataByIndex(this UserData data, int heroIdx)
        {
            if (heroIdx < data.Heroes.Count)
                return data.Heroes[heroIdx];
            else
                return null;
        }

        public static HeroData GetHeroDataByCfgId(this UserData data, int cfgId)
        {
            return data.Heroes.SingleOrDefault(h => h.configID == cfgId);
        }

        public static PetData GetPetDataByCfgId(this UserData data, int cfgId)
        {
            return data.Pets.SingleOrDefault(p => p.configId == cfgId);
        }

        public static PetData GetPetData(this UserData data, int petIdx)
        {
            return (petIdx < data.Pets.Count) ? data.Pets[petIdx] : null;
        }



        /// <summary>
        /// The current hero's spec must exist; its ani string is the view name.
        /// </summary>
        public static string GetCurrentHeroView(this UserData data)
        {
            OneHeroSpecData heroData = HeroConfigData.Instance.GetOneHeroSpecData(data.currentHeroCfg);
            return heroData.ani;
        }



        /// <summary>
        /// The view depends on the current pet's star, so the spec's GetPetView picks a look per
        /// star.
        /// </summary>
        public static string GetCurrentPetView(this UserData data)
        {
            if (data.CurrentPet == null)
            {
                return null;
            }

            OnePetSpecData petData = PetConfigData.Instance.GetOnePetSpecData(data.currentPetCfg);
            return petData.GetPetView(data.CurrentPet.star);
        }

        /// <summary>
        /// Evolution rewrites the config id in place on every pet record that has the old id,
        /// keeping level and other fields.
        /// </summary>
        public static void EvoPet(this UserData data, int oldCfgId, int newCfgId)
        {
            for (int i = 0; i < data.Pets.Count; i++)
            {
                if (oldCfgId == data.Pets[i].configId) //the pet has exist
                {
                    data.Pets[i].configId = newCfgId;
                }
            }
        }

        public static bool IsTreasureBoxOpened(this UserData data, int sence, int boxId)
        {
            // Box key is scene * 3 + box index. Example: scene 4, box 2 gives 14; keys are
            // distinct only while box index stays in 0 to 2.
            int id = sence * 3 + boxId;
            return data.OpenedTreasureBoxes.Contains(id);
        }

        public const int Pet_Open_Level      = 0;
        public const int PVPLabdder_Open_Level = 18;
        public const int PVPBounty_Open_Level = 13;
        public const int PVPChaos_Open_Level = 15;
        public const int Double_Prop_Open_Growth = 11;
        public const int SignIn_Open = 0;
        public const int Mist_Open_Growth = 6;
        public const int PVP_Prepare_Open = 5;
        public const int PVE_StarLevel_Open = 9;

        #region PVP

        /// <summary>
        /// Counts a finished PvP match for the current hero; the per-hero record is created at zero
        /// on first use.
        /// </summary>
        public static void AddPVPCount(this UserData data, int type, int order, bool isFinished)
        {
            PvPRecord pvpRecord = data.PvPRecords.SingleOrDefault(s => s.heroCfg == data.CurrentHero.configID);
            if (pvpRecord == null)
            {
                pvpRecord = new PvPRecord() { heroCfg = data.CurrentHero.configID, rank = 0, rankWin = 0, gold = 0, goldWin = 0, brawl = 0, brawlWin = 0 };
                data.PvPRecords.Add(pvpRecord);
            }
            // Type 0 updates the ladder counters (rank), 1 to 4 share the bounty counters (gold),
            // 5 the chaos counters (brawl), and 6 only a plain count (black); other types change
            // nothing but still create the record.
            switch (type)
            {
                case 0:
                    pvpRecord.rank++;
                    pvpRecord.MonthlyRank++;
                    // A win is counted only when order is 0 and the match finished.
                    if (order == 0 && isFinished)
                    {
                        pvpRecord.rankWin++;
                        pvpRecord.MonthlyRankWin++;
                    }
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                    pvpRecord.gold++;
                    if (order == 0 && isFinished)
                    {
                        pvpRecord.goldWin++;
                    }
                    break;
                case 5:
                    pvpRecord.brawl++;
                    if (order == 0 && isFinished)
                    {
                        pvpRecord.brawlWin++;
                    }
                    break;
                case 6:
                    pvpRecord.black++;
                    break;
            }
        }

        /// <summary>
        /// Extension on the record list rather than UserData; reads rank fields. With a hero id it
        /// reads one record (0 if absent), otherwise it sums across all heroes.
        /// </summary>
        public static int GetPVPLadderCount(this List<PvPRecord> PvPRecords, bool isWin, int heroCfgId = -1)
        {
            if (heroCfgId != -1)
            {
                PvPRecord pvp = PvPRecords.SingleOrDefault(s => s.heroCfg == heroCfgId);
                if (pvp == null)
                {
                    return 0;
                }
                else
                {
                    return isWin ? pvp.rankWin : pvp.rank;
                }
            }
            else
            {
                int count = 0;
                for (int i = 0; i < PvPRecords.Count; i++)
                {
                    if (isWin)
                    {
                        count += PvPRecords[i].rankWin;
                    }
                    else
                    {
                        count += PvPRecords[i].rank;
                    }
                }
                return count;
            }

        }

        /// <summary>
        /// Same shape as the ladder count but reads the monthly fields that AddPVPCount raises
        /// alongside rank.
        /// </summary>
        public static int GetPVPLadderCountMonthly(this UserData data, bool isWin, int heroCfgId = -1)
        {
            if (heroCfgId != -1)
            {
                PvPRecord pvp = data.PvPRecords.SingleOrDefault(s => s.heroCfg == heroCfgId);
                if (pvp == null)
                {
                    return 0;
                }
                else
                {
                    return isWin ? pvp.MonthlyRankWin : pvp.MonthlyRank;
                }
            }
            else
            {
                int count = 0;
                for (int i = 0; i < data.PvPRecords.Count; i++)
                {
                    if (isWin)
                    {
                        count += data.PvPRecords[i].MonthlyRankWin;
                    }
                    else
                    {
                        count += data.PvPRecords[i].MonthlyRank;
                    }
                }
                return count;
            }

        }
        /// <summary>
        /// Bounty totals are kept in the gold and goldWin fields.
        /// </summary>
        public static int GetPVPBountyCount(this UserData data, bool isWin = false, int heroCfgId = -1)
        {
            if (heroCfgId != -1)
            {
                PvPRecord pvp = data.PvPRecords.SingleOrDefault(s => s.heroCfg == heroCfgId);
                if (pvp == null)
                {
                    return 0;
                }
                else
                {
                    return isWin ? pvp.goldWin : pvp.gold;
                }
            }
            else
            {
                int count = 0;
                for (int i = 0; i < data.PvPRecords.Count; i++)
                {
                    if (isWin)
                    {
                        count += data.PvPRecords[i].goldWin;
                    }
                    else
                    {
                        count += data.PvPRecords[i].gold;
                    }
                }
                return count;
            }

        }

        /// <summary>
        /// Chaos totals are kept in the brawl and brawlWin fields.
        /// </summary>
        public static int GetPVPChaosCount(this UserData data, bool isWin, int heroCfgId = -1)
        {
            if (heroCfgId != -1)
            {
                PvPRecord pvp = data.PvPRecords.SingleOrDefault(s => s.heroCfg == heroCfgId);
                if (pvp == null)
                {
                    return 0;
                }
                else
                {
                    return isWin ? pvp.brawlWin : pvp.brawl;
                }
            }
            else
            {
                int count = 0;
                for (int i = 0; i < data.PvPRecords.Count; i++)
                {
                    if (isWin)
                    {
                        count += data.PvPRecords[i].brawlWin;
                    }
                    else
                    {
                        count += data.PvPRecords[i].brawl;
                    }
                }
                return count;
            }

        }

        /// <summary>
        /// The black count has no win variant.
        /// </summary>
        public static int GetPVPBlackCount(this UserData data, int heroCfgId = -1)
        {
            if (heroCfgId != -1)
            {
                PvPRecord pvp = data.PvPRecords.SingleOrDefault(s => s.heroCfg == heroCfgId);
                if (pvp == null)
                {
                    return 0;
                }
                else
                {
                    return pvp.black;
                }
            }
            else
            {
                int count = 0;
                for (int i = 0; i < data.PvPRecords.Count; i++)
                {
                    count += data.PvPRecords[i].black;
                }
                return count;
            }

        }

        #endregion
        #region mail

        /// <summary>
        /// Removes only the first mail with this id; an unknown id does nothing.
        /// </summary>
        public static void RemoveMail(int mailId)
        {
            int pos = -1;

            for (int i = 0; i < UserData.Instance.mailList.Count; i++)
            {
                if (mailId == UserData.Instance.mailList[i].id)
                {
                    pos = i;
                    break;
                }
            }
            if (pos != -1)
            {
                UserData.Instance.mailList.RemoveAt(pos);
            }
         }

        #endregion

        #region friend
        /// <summary>
        /// Flattens the singleton friend list into its FriendData entries; with no list loaded the
        /// result is empty.
        /// </summary>
        public static List<FriendData> OnlyFriendData()
        {
            List<FriendData> friends = new List<FriendData>();
            UserFriendList friendList = UserData.Instance.friendList;
            if (friendList != null)
            {
                for (int i = 0; i < friendList.list.Count; i++)
                {
                    friends.Add(friendList.list[i].data);
                }
            }
            return friends;
        }

        /// <summary>
        /// Builds the player's own friend card from UserData.Instance: current hero, all unlocked
        /// heroes and pets, current pet and PvP totals.
        /// </summary>
        public static FriendData myData()
        {
            

            UserData userData = UserData.Instance;
            FriendData myself = new FriendData();
            myself.id       = (uint)userData.id;
            myself.level    = userData.level;
            myself.name     = userData.name;
            myself.hero         = userData.GetHeroDataByCfgId(userData.CurrentHero.configID);
            myself.hero.configID= userData.CurrentHero.configID;
            myself.hero.level   = userData.GetHeroDataByCfgId(userData.CurrentHero.configID).level;

            // Only unlocked heroes and pets are listed, each as config id and level.
            List<FriendHeroPetInfo> tempHeroList = new List<FriendHeroPetInfo>();
            foreach (var item in UserData.Instance.Heroes)
            {
                if (item.unlocked)
                {
                    FriendHeroPetInfo tempHero = new FriendHeroPetInfo { configID = item.configID, level = item.level };
                    tempHeroList.Add(tempHero);
                }
            }
            myself.otherHeroes = tempHeroList;

            List<FriendHeroPetInfo> tempPetList = new List<FriendHeroPetInfo>();
            foreach (var item in UserData.Instance.Pets)
            {
                if (item.unlocked)
                {
                    FriendHeroPetInfo tempPet = new FriendHeroPetInfo { configID = item.configId, level = item.level };
                    tempPetList.Add(tempPet);
                }
            }
            myself.otherPets = tempPetList;


            // currentPetCfg 0 means no pet is selected.
            if (userData.currentPetCfg == 0)
            {
                myself.pet = null;
            }
            else
            {
                myself.pet          = userData.GetPetDataByCfgId(userData.currentPetCfg);
                myself.pet.configId = userData.CurrentPet.configId;
                myself.pet.level    = userData.GetPetDataByCfgId(userData.currentPetCfg).level;
            }
            myself.pvpDiamondTotal  = userData.pvpDiamondTotal;   
            myself.pvpGoldTotal     = userData.pvpGoldTotal;
            myself.pvpPoint         = userData.pvpPoint;         
            myself.pvpRank          = userData.pvpRank;
            return myself;
        }

        /// <summary>
        /// Extension on the friend id; returns null when the list or its entries are not loaded, or
        /// no relation matches.
        /// </summary>
        public static FriendRelation GetFriendRelation(this uint friendId)
        {
            if (UserData.Instance.friendList == null)
            {
                return null;
            }
            List<FriendRelation> friends = UserData.Instance.friendList.list;
            if (UserData.Instance.friendList.list != null)
            {
                return UserData.Instance.friendList.list.SingleOrDefault(s => s.friend == friendId);
                
            }
            else
                return null;
            
        }
        #endregion

        #region equip

        /// <summary>
        /// 装备排序.
        /// </summary>
        /// <param name="type">0为强化1为进阶2为洗炼 </param>
        /// <returns>The equip.</returns>
        public static List<EquipData> sortEquip(int type)
        {
            // Type 0 and 1 go through screenCanEnchat, type 2 through screenCanRecast; any other
            // type returns null.
            List<EquipData> equips = UserData.Instance.Equips;

            switch (type)
            {
                case 0:
                case 1:
                    //强化排序
                    return screenCanEnchat(equips, type);
                case 2:
                    //洗炼剔除未开启和无属性的
                    return screenCanRecast(equips);
                default:
                break;
            }
            return null;
        }

        /// <summary>
        /// Packs the seven equipped prop slots into an array indexed 0 to 6, which setPropIds
        /// writes back.
        /// </summary>
        public static int[] getPropIds(this UserData data)
        {
            int[] ids = new int[7];
            ids[0] = data.prop0;
            ids[1] = data.prop1;
            ids[2] = data.prop2;
            ids[3] = data.prop3;
            ids[4] = data.prop4;
            ids[5] = data.prop5;
            ids[6] = data.prop6;
            return ids;
        }

        public static void setPropIds(this UserData data, int[] props)
        {
            // Arrays of any other length are ignored, leaving the slots unchanged.
            if (props.Length != 7)
            {
                return;
            }

            data.prop0 = props[0];
            data.prop1 = props[1];
            data.prop2 = props[2];
            data.prop3 = props[3];
            data.prop4 = props[4];
            data.prop5 = props[5];
            data.prop6 = props[6];
        }

        /// <summary>
        /// Stable partition by whether EquipConfig.CanEvo returns -1. Type 0 returns all equips
        /// with the non-evolvable ones first; type 1 returns only the evolvable ones.
        /// </summary>
        public static List<EquipData> screenCanEnchat(List<EquipData> Tag, int type)
        {
            List<EquipData> cando = new List<EquipData>();
            List<EquipData> cantdo = new List<EquipData>();
            List<EquipData> res = new List<EquipData>();


            //如果当前排序是强化排序：cando_flag=-1;如果是进阶排序：cando_flag=1
            int cando_flag = type == 0 ? -1 : 1;

            for (int i = 0; i < Tag.Count; i++)
            {
                // Any CanEvo result other than -1 is folded to 1 so it can be compared with
                // cando_flag.
                int evoFlag = EquipConfig.Instance.CanEvo(Tag[i].equip, Tag[i].enchant, Tag[i].evoCount);

                evoFlag = evoFlag == -1 ? -1 : 1;//-1表示不可进阶，1表示可进阶

                //装备分为可进阶和不可进阶两类
                if (evoFlag == cando_flag)
                {
                    cando.Add(Tag[i]);
                }
                else
                {
                    cantdo.Add(Tag[i]);
                }
            }
            res.AddRange(cando);
            //强化排序时，需要包含所有装备
            if (type == 0)
            {
                res.AddRange(cantdo);
            }
            return res;

        }

        /// <summary>
        /// Keeps equips with at least one nonzero attr1 or attr2, in their original order; equips
        /// with both zero are left out.
        /// </summary>
        public static List<EquipData> screenCanRecast(List<EquipData> tag)
        {
            List<EquipData> opdando = new List<EquipData>();
            List<EquipData> sodando = new List<EquipData>();
            List<EquipData> res     = new List<EquipData>();
            for (int i = 0; i < tag.Count; i++)
            {
                if (tag[i].attr1 == 0 && tag[i].attr2 == 0)
                {
                    sodando.Add(tag[i]);
                }
                else
                {
                    opdando.Add(tag[i]);
                }
            }
            res.AddRange(opdando);
            return res;
        }

        /// <summary>
        /// Replaces the first equip with the same instance id; an equip not already in the list is
        /// not added.
        /// </summary>
        public static void updateEquip(EquipData equipdata)
        {
            for (int i = 0; i < UserData.Instance.Equips.Count; i++)
            {
                if (UserData.Instance.Equips[i].id == equipdata.id)
                {
                    UserData.Instance.Equips[i] = equipdata;
                    break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Hero upgrade check: below max level, hero level not above player level, and every
        /// configured cost covered.
        /// </summary>
        public static bool CanUpgrade(this HeroData hero)
        {
            int curLevel = hero.level;
            int maxLevel = HeroUpgradeConfig.Instance.getMaxLevel(hero.configID);
            UserData player = UserData.Instance;
            int playerLevel = player.level;
            if (curLevel >= maxLevel)
            {
                return false;
            }
            // Equivalent to curLevel > playerLevel. Example: player level 10 allows a level 10
            // hero to upgrade but not a level 11 one.
            if (playerLevel + 1 <= curLevel)
            {
                return false;
            }
            List<int> cost      = HeroUpgradeConfig.Instance.getUpgradeCostItem(hero.configID, curLevel);
            List<int> costValue = HeroUpgradeConfig.Instance.getUpgradeCostValue(hero.configID, curLevel);
            // Cost ids and amounts are paired by index, so mismatched lists reject the upgrade.
            if (cost.Count != costValue.Count)
            {
                return false;
            }
            bool enough = true;
            for (int i = 0; i < cost.Count; i++)
            {
                // Cost id 10000 is checked against gold; every other id against the bag count,
                // with a missing entry meaning not enough.
                if (cost[i] == 10000)
                {
                    if (player.gold < costValue[i])
                    {
                        enough = false;
                        break;
                    }
                }
                else
                {
                    ItemData itemData = player.Items.SingleOrDefault(s => s.itemId == cost[i]);
                    if (itemData == null)
                    {
                        enough = false;
                        break;
                    }
                    else
                    {
                        if (itemData.count < costValue[i])
                        {
                            enough = false;
                            break;
                        }
                    }
                }
            }

            return enough;
        }

        /// <summary>
        /// Same rules as the hero version, using pet upgrade config; the level test reads pet.level
        /// &gt; player.level directly.
        /// </summary>
        public static bool CanUpgrade(this PetData pet)
        {
            UserData player = UserData.Instance;
            int maxLevel = PetUpgradeConfigData.Instance.GetOneUpgradeData(pet.configId).maxLevel;
            if (pet.level >= maxLevel)
            {
                return false;
            }
            if (pet.level > player.level)
            {
                return false;
            }
            List<int> cost      = PetUpgradeConfigData.Instance.getUpgradeCostItem(pet.configId, pet.level);
            List<int> costValue = PetUpgradeConfigData.Instance.getUpgradeCostValue(pet.configId, pet.level);
            if (cost.Count != costValue.Count)
            {
                return false;
            }
            bool enough = true;
            for (int i = 0; i < cost.Count; i++)
            {
                if (cost[i] == 10000)
                {
                    if (player.gold < costValue[i])
                    {
                        enough = false;
                        break;
                    }
                }
                else
                {
                    ItemData itemData = player.Items.SingleOrDefault(s => s.itemId == cost[i]);
                    if (itemData == null)
                    {
                        enough = false;
                        break;
                    }
                    else
                    {
                        if (itemData.count < costValue[i])
                        {
                            enough = false;
                            break;
                        }
                    }
                }
            }

            return enough;
        }



        /// <summary>
        /// Hero star-up check: below the spec's star limit, a fragment cost defined for the current
        /// star (not -1), enough fragments in the bag, and the hero unlocked.
        /// </summary>
        public static bool CanEvo(this HeroData hero)
        {
            UserData player = UserData.Instance;
            int cfg               = hero.configID;
            OneHeroSpecData heroData = HeroConfigData.Instance.GetOneHeroSpecData(cfg);
            if (hero.star >= heroData.limitStar)
            {
                return false;
            }
            int evoFragment = HeroConfigData.Instance.GetEvoFragment(hero.star);
            if (evoFragment == -1)
            {
                return false;
            }
            ItemData itemData = player.Items.SingleOrDefault(s => s.itemId == heroData.fragment);
            int haveFragment = (itemData == null ? 0 : itemData.count);
            if (haveFragment < evoFragment)
            {
                return false;
            }

            if (!hero.unlocked)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pet star-up check with the same rules as the hero version, using the pet spec's fragment
        /// item.
        /// </summary>
        public static bool CanEvo(this PetData pet)
        {

            OnePetSpecData petData = PetConfigData.Instance.GetOnePetSpecData(pet.configId);
            if (pet.star >= petData.limitStar)
            {
                return false;
            }
            int evoFragment = PetConfigData.Instance.GetEvoFragment(pet.star);
            if (evoFragment == -1)
            {
                return false;
            }
            ItemData itemData = UserData.Instance.Items.SingleOrDefault(s => s.itemId == petData.fragment);
            int haveFragment = (itemData == null ? 0 : itemData.count);
            if (haveFragment < evoFragment)
            {
                return false;
            }


            if (!pet.unlocked)
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// True when the current hero has at least one empty slot and some equip has hero 0; it
        /// does not check whether that equip fits the empty slot's part.
        /// </summary>
        public static bool CanWearEquip(this UserData userdata)
        {
            HeroData hero = userdata.CurrentHero;
            if (hero.equip0 == -1 || hero.equip1 == -1 || hero.equip2 == -1 ||
                hero.equip3 == -1)
            {
                if (userdata.Equips.Any(e => e.hero == 0)) //excluding all the equip the player wear now
                {
                    return true;
                }
            }
            return false;
        }
    }
}
