/*
 * Loads the item-related JSON configs (buffs, items, initial props and the ladder shop) into
 * string-keyed dictionaries. Each one sits behind a lazily created static Instance that registers
 * its Reload with ConfigTool, and where an entry has an itemId, Reload copies the numeric key into
 * it. Most of the code is in ItemConfig, which maps an item id to its type and detail and builds
 * its UI. That means sprites found through PreLoadManager by trying several icon sets in turn, a
 * quality background, a coloured name and a cloned icon prefab. The equipment, hero and pet
 * branches reach EquipConfig, HeroConfigData and PetConfigData through the item's detail value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RestSharp.Deserializers;
using UnityEngine;
using RalbeTia.Models;

namespace RalbeTia.GameConfig
{
    public class ItemBuffConfig : Dictionary<string, OneBuff>
    {
        private static ItemBuffConfig instance;

        public ItemBuffConfig()
        {
        }

        public static ItemBuffConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("buff", Reload);
                }
                return instance;
            }
        }
        /// <summary>
        /// Server builds read through ConfigTool and clients through PlayerPrefsManager. Each key
        /// is then parsed into itemId, so a non-numeric key throws FormatException and stops the
        /// loop.
        /// </summary>
        private static void Reload()
        {
            JsonDeserializer deserial = new JsonDeserializer();
            string configtext;
            if (SparkNetwork.isServer)
            {
                configtext = ConfigTool.GetConfigText("buff");
            }
            else
            {
                configtext = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("buff");
            }
            instance = deserial.Deserialize<ItemBuffConfig>(configtext);
            foreach (KeyValuePair<string, OneBuff> item in instance)
                item.Value.itemId = int.Parse(item.Key);
        }

        /// <summary>
        /// Returns null instead of throwing when the id has no entry.
        /// </summary>
        public OneBuff get(int id)
        {
            if (ContainsKey(id.ToString()))
                return this[id.ToString()];
            return null;
        }
    }

    public class OneBuff
    {
        #region 序列化属性
        public int priceType { get; set; }
        public int priceValue { get; set; }
        public int token { get; set; }
        public int buffId { get; set; }
        public int lv { get; set; }
        #endregion

        #region 客户端数据
        /// <summary>
        /// Not in the JSON; Reload fills it from the dictionary key.
        /// </summary>
        public int itemId = 0;
        #endregion
    }


    /// <summary>
    /// 配置表中的道具数据,包括将道具ID对应到名字和类型
    /// </summary>
    public class ItemConfig : Dictionary<string, OneItem>
    {
        /// <summary>
        /// The values are not contiguous, and the trailing members are aliases: Equip and Equit,
        /// Chest and Box and the other pairs compare equal and hit the same switch case. Several
        /// methods compare raw numbers instead: 6 is PropCore, 9 Equit, 14 Buff, 15 BuffPropNormal,
        /// 26 SoulHero, 27 SoulPet, 28 EquipUpMat, 29 EquipEvoMat, and 33 to 36 are Hero, HeroTmp,
        /// Pet and PetTmp.
        /// </summary>
        public enum ItemType
        {
            None = 0,
            Gold = 1,
            Diamond = 2,
            Key = 3,
            PVEImprint = 4,
            PVPImprint = 5,
            PropCore = 6,
            energy = 7,
            PowerStone = 8,
            Equit = 9,
            Hero = 33,
            HeroTmp = 34,
            Pet = 35,
            PetTmp = 36,
            HeroLock = 11,
            Exp = 12,
            Energy = 13,
            Buff = 14,
            BuffPropNormal = 15,
            HeroBuy = 16,
            UnqiueTail = 17,
            NormalTail = 18,
            BuffPropUnique = 22,
            Box = 23,
            LoginBox = 24,
            FriendBox = 25,
            SoulHero = 26,
            SoulPet = 27,
            EquipUpMat = 28,
            EquipEvoMat = 29,
            FarmTicket = 30,
            StoneHero = 31,
            StonePet = 32,
            ProbTemp = 38,
            // the names the item tooltips use
            Equip = Equit,
            Power = energy,
            Chest = Box,
            HeroFragment = SoulHero,
            HeroShieldFragment = SoulPet,
            Compose = PropCore
        }
        private static ItemConfig instance;
        /// <summary>
        /// Colour tags that SetNameColor puts in front of names, chosen by material list position
        /// or by star minus one, so only indices 0 to 4 exist.
        /// </summary>
        private List<string> _colors = new List<string> { "[27ea47]", "[50d4ff]", "[f647df]", "[f6eb47]", "[F6F907]" };
        public ItemConfig()
        {
        }
        /// <summary>
        /// The first access loads the table and registers Reload under "item"; a later reload
        /// replaces instance, so code that keeps the old object does not see new data.
        /// </summary>
        public static ItemConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("item", Reload);
                }
                return instance;
            }
        }

        private static void Reload()
        {
            JsonDeserializer deserial = new JsonDeserializer();
            string configtext;
            if (SparkNetwork.isServer)
            {
                configtext = ConfigTool.GetConfigText("item");
            }
            else
            {
                configtext = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("item");
            }
            instance = deserial.Deserialize<ItemConfig>(configtext);
            foreach (KeyValuePair<string, OneItem> item in instance)
                item.Value.itemId = int.Parse(item.Key);
        }

        /// <summary>
        /// Walks the loaded instance and returns the detail of each Equit item, which the equipment
        /// branches use as the EquipConfig id. The result follows table order and can repeat a
        /// detail shared by two items.
        /// </summary>
        public List<int> allEquipId()
        {
            List<int> result = new List<int>();
            foreach (OneItem item in instance.Values)
            {
                if (item.type == (int)ItemType.Equit)
                    result.Add(item.detail);
            }

            return result;
        }

        /// <summary>
        /// 根据道具ID获得它指向的物品ID
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public int GetItemDetail(int itemId)
        {
            // An unknown id gives 0 rather than throwing.
            if (ContainsKey(itemId.ToString()))
            {
                int result = instance.GetItemData(itemId).detail;
                return result;
            }
            return 0;
        }

        /// <summary>
        /// 根据道具ID获得它对应的类型
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public int GetItemType(string itemId)
        {
            if (ContainsKey(itemId))
                return this[itemId].type;
            else
                return 0;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown id; the item's ani is used as the buff sprite
        /// name.
        /// </summary>
        public Sprite GetBuffIcon(string itemId)
        {
            OneItem oneItem = this[itemId];
            return SparkSingleton<PreLoadManager>.Instance.GetBuffIcon(oneItem.ani);
        }

        /// <summary>
        /// Only the listed types have a label; every other type, including None, gives an empty
        /// string.
        /// </summary>
        public string GetItemTypeChinese(ItemType _itemType)
        {
            switch (_itemType)
            {
                case ItemType.None: return string.Empty;
                case ItemType.Gold: return "货币";
                case ItemType.Diamond: return "高级货币";
                
                case ItemType.PropCore: return "核心材料";
                case ItemType.energy: return "能量水晶";
                case ItemType.Equit: return "装备";
                case ItemType.Exp: return "经验";
                case ItemType.Buff: return "神圣祝福";
                case ItemType.EquipUpMat: return "装备强化材料";
                case ItemType.EquipEvoMat: return "装备进化材料";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Clones the item prefab and fills its icon, background and extras according to item type;
        /// the indexer throws for an unknown id. Equipment and the two equipment material types get
        /// a board from GetItemBoardIndex. Hero and pet soul items and types 33 to 36 get a masked
        /// portrait with a background from GetItemBoard. Everything else gets the common
        /// background.
        /// </summary>
        public GameObject GetItemIconPrefab(string itemId)
        {

            OneItem oneItem = this[itemId];
            // Each call clones a fresh prefab from Resources, and the caller receives that new
            // object.
            GameObject itemGo = Resources.Load<GameObject>("Client/Images/Props/ItemPerfarb").Clone();
            UI2DSprite itemSprite = itemGo.FindChild("icon").GetComponent<UI2DSprite>();
            UI2DSprite iconBgSprite = itemGo.FindChild("itemBg").GetComponent<UI2DSprite>();
             // 9 is Equit, 28 EquipUpMat and 29 EquipEvoMat.
             if (oneItem.type == 9 || oneItem.type == 28 || oneItem.type == 29)
             {
                 if (oneItem.type == 9)
                 {
                     itemSprite.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetEquipIcon(oneItem.ani);
                     OneEquipConfig equipDetailConfig = EquipConfig.Instance.get(oneItem.detail);
                     int starNum = equipDetailConfig.star;
                     Transform starsObj = itemGo.transform.FindChild("stars");
                     int StarObjCount = starsObj.childCount;
                     // Turns on the children star0, star1 and so on up to the equipment's star
                     // count, capped by how many children exist; with 5 stars and 3 children,
                     // star0 to star2 are shown.
                     for (int i = 0; i < starNum; i++)
                     {
                         if (i < StarObjCount)
                         {
                             starsObj.transform.FindChild("star" + i).gameObject.SetActive(true);
                         }
                     }
                 }
                 else
                 {
                     itemSprite.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetItemIcon(oneItem.ani);
                 }
                 UI2DSprite itemBoardSprite = itemGo.transform.FindChild("itemBoard").GetComponent<UI2DSprite>();
                 itemBoardSprite.gameObject.SetActive(true);
                 // The board sprite is named by the number from GetItemBoardIndex: the equipment's
                 // quality or the material's rank.
                 itemBoardSprite.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon(GetItemBoardIndex(oneItem).ToString());
             }
            else if (oneItem.type == 26)
             {
                 // Type 26 is SoulHero: detail is the hero id, drawn with the soul mask, and the
                 // itemSoul marker is shown.
                 string viewName = HeroConfigData.Instance.GetHeroViewName(oneItem.detail, 1);
                 itemSprite.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetHeroNormalIcon(viewName);
                 itemSprite.material = Resources.Load<Material>("Client/FragmentMask/MaskSoul");
                 itemSprite.MakePixelPerfect();
                 iconBgSprite.sprite2D = GetItemBoard(int.Parse(itemId));
                 iconBgSprite.MakePixelPerfect();
                 Transform itemSoul = itemGo.transform.FindChild("itemSoul");
                 itemSoul.gameObject.SetActive(true);

             }
             else if (oneItem.type == 27)
             {
                 // Type 27 (SoulPet) follows the hero case but uses the pet's icon.
                 string viewName = PetConfigData.Instance.GetPetViewName(oneItem.detail, 1);
                 itemSprite.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetPetIcon(viewName);
                 itemSprite.material = Resources.Load<Material>("Client/FragmentMask/MaskSoul");
                 itemSprite.MakePixelPerfect();
                 iconBgSprite.sprite2D = GetItemBoard(int.Parse(itemId));
                 iconBgSprite.MakePixelPerfect();
                 Transform itemSoul = itemGo.transform.FindChild("itemSoul");
                 itemSoul.gameObject.SetActive(true);
             }
             else if (oneItem.type == 33 || oneItem.type == 34)///hero fragment or temp frag
             {
                 // Types 33 and 34 use the block mask and leave itemSoul hidden.
                 string viewName = HeroConfigData.Instance.GetHeroViewName(oneItem.detail, 1);
                 itemSprite.sprite2D = itemSprite.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetHeroNormalIcon(viewName);
                 itemSprite.material = Resources.Load<Material>("Client/FragmentMask/MaskBlock");
                 itemSprite.MakePixelPerfect();
                 iconBgSprite.sprite2D = GetItemBoard(int.Parse(itemId));
                 iconBgSprite.MakePixelPerfect();
             }
             else if (oneItem.type == 35 || oneItem.type == 36) ////pet fragment or temp frag
             {
                 // Unlike the hero branch, the pet view name is built with the pet's own star from
                 // its spec data.
                 int spec = oneItem.detail;
                 string viewName = PetConfigData.Instance.GetPetViewName(spec, PetConfigData.Instance.GetOnePetSpecData(spec).star);
                 itemSprite.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetPetIcon(viewName);
                 itemSprite.material = Resources.Load<Material>("Client/FragmentMask/MaskBlock");
                 itemSprite.MakePixelPerfect();
                 iconBgSprite.sprite2D = GetItemBoard(int.Parse(itemId));
                 iconBgSprite.MakePixelPerfect();
             }
            else
            {
                // 14 is Buff. Other types go through GetItemSprite's fallback chain, and the core
                // flag it sets is not used here.
                if (oneItem.type == 14)//buff
                {
                    itemSprite.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetBuffIcon(oneItem.ani);
                }
                else
                {
                    bool isCoreItem = false;
                    itemSprite.sprite2D = GetItemSprite(itemId,ref isCoreItem);
                }
                iconBgSprite.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon("commonItemBg");
            }
            
            return itemGo;
        }

        /// <summary>
        /// Gives the equipment's EquipConfig quality for type 9, the item's rank for types 28 and
        /// 29, and 0 for every other type.
        /// </summary>
        private int GetItemBoardIndex(OneItem item)
        {
            int result = 0;
            switch (item.type)
            {
                case 9:
                    OneEquipConfig equipDetailConfig = EquipConfig.Instance.get(item.detail);
                    result = equipDetailConfig.quality;
                    break;
                case 29:
                    result = item.rank;
                    break;
                case 28:
                    result = item.rank;
                    break;
                default:
                    break;
            }
            return result;
        }
        /// <summary>
        /// Loads the prefab named by the item's ani from the Mat prefab folder and returns a clone;
        /// throws for an unknown id.
        /// </summary>
        public GameObject GetItemMatPrefab(string itemId)
        {
            OneItem oneItem = this[itemId];
            return Resources.Load<GameObject>("Client/Images/Mat/Prefarb/" + oneItem.ani).Clone();
        }

         ////判断是否是核心道具，是返回true
         public bool determinIsCoreItem(string itemId)
         {
             // True only for type 6 (PropCore); throws KeyNotFoundException for an unknown id.
             OneItem oneItem = this[itemId];
             if (oneItem.type == 6)
             {
                 return true;
             }
             else
             {
                 return false;
             }
         }

         public Sprite GetGrowthTaskIcon(string iconname)
         {
             Sprite sprite = SparkSingleton<PreLoadManager>.Instance.GetGrowthTaskIcon(iconname);
             return sprite;
         }

        /// <summary>
        /// 根据拿到道具图片
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public Sprite GetItemSprite(string itemId,ref bool isCoreItem)
        {
            // Tries the item, hero, pet, equipment and tail icon sets with the item's ani, in that
            // order, and falls back to the buff icon, so the first set holding that name wins.
            // isCoreItem is set from type 6 whatever value the caller passed in.
            OneItem oneItem = this[itemId];
            if (oneItem.type == 6)//核心道具
            {
                isCoreItem = true;
            }
            else
            {
                isCoreItem = false;
            }
            Sprite sprite = SparkSingleton<PreLoadManager>.Instance.GetItemIcon(oneItem.ani);
            if (sprite == null)
            {
              sprite  = SparkSingleton<PreLoadManager>.Instance.GetHeroNormalIcon(oneItem.ani);
            }
            if (sprite == null)
            {
               sprite  = SparkSingleton<PreLoadManager>.Instance.GetPetIcon(oneItem.ani);
            }
            if (sprite == null)
            {
               sprite  = SparkSingleton<PreLoadManager>.Instance.GetEquipIcon(oneItem.ani);
            }
            if (sprite == null)
            {
               sprite  = SparkSingleton<PreLoadManager>.Instance.GetTailIcon(oneItem.ani);
            }
            if (sprite == null)
            {
                //buff图标
               sprite  = GetBuffIcon(itemId);
            }
           return sprite;
        }


        /// <summary>
        /// Same order as GetItemSprite but keyed by a sprite name with no config lookup, and it
        /// ends with growth task icons instead of buff icons; returns null when no set has the
        /// name.
        /// </summary>
        public Sprite GetItemSpriteByName(string itemName)
        {
            Sprite sprite = SparkSingleton<PreLoadManager>.Instance.GetItemIcon(itemName);
            if (sprite == null)
            {
                sprite = SparkSingleton<PreLoadManager>.Instance.GetHeroNormalIcon(itemName);
            }
            if (sprite == null)
            {
                sprite = SparkSingleton<PreLoadManager>.Instance.GetPetIcon(itemName);
            }
            if (sprite == null)
            {
                sprite = SparkSingleton<PreLoadManager>.Instance.GetEquipIcon(itemName);
            }
            if (sprite == null)
            {
                sprite = SparkSingleton<PreLoadManager>.Instance.GetTailIcon(itemName);
            }
            if (sprite == null)
            {
                sprite = SparkSingleton<PreLoadManager>.Instance.GetGrowthTaskIcon(itemName);
            }
            return sprite;
        }

        /// <summary>
        /// 拿到消耗的
        /// </summary>
        /// <param name="Item"></param>
        /// <returns></returns>
        public Sprite GetCostSprite(string Item)
        {
            // Searches only the item icon set, with no fallback.
            return SparkSingleton<PreLoadManager>.Instance.GetItemIcon(this[Item].ani); 
        }

        /// <summary>
        /// 根据道具ID获得它的图片和信息
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="name"></param>
        /// <param name="isCoreItem"></param>
        /// <returns></returns>
        public Sprite GetItemSpriteAndName(string itemId, out bool isCoreItem, out string name)
        {
            // name comes from the config; isCoreItem is set here and then set again to the same
            // value by GetItemSprite.
            OneItem oneItem = this[itemId];
            if (oneItem.type == 6)//核心道具
            {
                isCoreItem = true;
            }
            else
            {
                isCoreItem = false;
            }
            name = oneItem.name;
            return GetItemSprite(itemId,ref isCoreItem);
        }

        /// <summary>
        /// 给定道具道具的ID，如果是开局道具，则返回prop的ID,否则返回0
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public int GetStartProp(int itemId)
        {
            // Type 15 is BuffPropNormal, whose detail holds the prop id; unknown ids and other
            // types give 0.
            if (ContainsKey(itemId.ToString()))
            {
                OneItem oneItem = this[itemId.ToString()];
                if (oneItem.type == 15)
                {
                    return oneItem.detail;
                }
            }
            return 0;
        }

        /// <summary>
        /// 根据道具ID拿到道具配置表中对应的物品数据
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public OneItem GetItemData(int itemId)
        {
            // Returns null for an unknown id, whereas the indexer-based methods in this class
            // throw.
            if (ContainsKey(itemId.ToString()))
                return this[itemId.ToString()];
            return null;
        }

        /// <summary>
        /// 根据道具类型获得所有的道具数据
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<OneItem> GetItemByType(int type)
        {
            // Scans every entry on each call; gives an empty list when no item has the type.
            return this.Values.ToList<OneItem>().FindAll(s => s.type == type);
        }

        /// <summary>
        /// 根据道具ID获取道具配置中的描边颜色，如果没有该Key，则返回原名称
        /// </summary>
        public string SetNameColor(string name,int itemId)
        {
            // The checks run in order and the first match decides. Item ids 31001 to 39999 take
            // the equipment quality colour; evolution and upgrade materials take the colour at
            // their list position. Ids 14000 to 14009 and 14500 to 14509 look up the hero or pet
            // whose fragment is that id, and other ids fall through to the item type. A hero of
            // star 3 gets _colors[2].
            try
            {
                if (itemId > 31000 && itemId < 40000)
                {
                    // A null from GetItemData or EquipConfig.get throws here and is caught below,
                    // leaving the name uncoloured.
                    return EquipConfig.Instance.SetEquipNameColor(name, EquipConfig.Instance.get(GetItemData(itemId).detail).quality);
                }
                else if (EquipEvoConfig.EvoMaterail.Contains(itemId))
                {
                    return _colors[EquipEvoConfig.EvoMaterail.IndexOf(itemId)] + name;
                }
                else if (EquipUpConfig.ExpMaterail.Contains(itemId))
                {
                    return _colors[EquipUpConfig.ExpMaterail.IndexOf(itemId)] + name;
                }
                else if (itemId >= 14000 && itemId < 14010)
                {
                    // FirstOrDefault gives null when no hero owns that fragment, and reading star
                    // then throws into the catch.
                    OneHeroSpecData oneHeroConfig = HeroConfigData.Instance.Values.FirstOrDefault(v => v.fragment == itemId);
                    return _colors[oneHeroConfig.star - 1] + name;
                }
                else if (itemId >= 14500 && itemId < 14510)
                {
                    OnePetSpecData onePetConfig = PetConfigData.Instance.Values.FirstOrDefault(v => v.fragment == itemId);
                    return _colors[onePetConfig.star - 1] + name;
                }
                else
                {
                    OneItem oneItemConfig = GetItemData(itemId);
                    // Types 33 to 36 find the hero or pet whose spec table key equals the item's
                    // detail.
                    if (oneItemConfig.type == 33 || oneItemConfig.type == 34)
                    {
                        OneHeroSpecData oneHeroConfig = HeroConfigData.Instance.FirstOrDefault(v => v.Key == oneItemConfig.detail.ToString()).Value;
                        return _colors[oneHeroConfig.star - 1] + name;
                    }
                    else if (oneItemConfig.type == 35 || oneItemConfig.type == 36)
                    {
                        OnePetSpecData onePetConfig = PetConfigData.Instance.FirstOrDefault(v => v.Key == oneItemConfig.detail.ToString()).Value;
                        return _colors[onePetConfig.star - 1] + name;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached after a swallowed exception, such as a missing entry or a star above 5, or
            // when no branch matched.
            return name;
        }

        /// <summary>
        /// 根据道具ID拿到对应品质的物品ICon背景图片
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public Sprite GetItemBoard(int itemId)
        {
            string itemIdStr = itemId.ToString();
            // Unknown ids get board "0" before any other lookup.
            if (!Instance.ContainsKey(itemIdStr))
            {
                return SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon("0");
            }
            try
            {
                OneItem oneItemConfig = GetItemData(itemId);
                // Follows the same order as SetNameColor but produces a board name. Equipment uses
                // its quality and materials use list position plus one, so the first material
                // gives "1". Fragments use star plus three, so a 2-star hero fragment gives "5".
                // Types 33 to 36 use the plain star.
                if (itemId > 31000 && itemId < 40000)
                {
                    return SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon(EquipConfig.Instance.get(oneItemConfig.detail).quality.ToString());
                }
                else if (EquipEvoConfig.EvoMaterail.Contains(itemId))
                {
                    return SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon((EquipEvoConfig.EvoMaterail.IndexOf(itemId) + 1).ToString());
                }
                else if (EquipUpConfig.ExpMaterail.Contains(itemId))
                {
                    return SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon((EquipUpConfig.ExpMaterail.IndexOf(itemId) + 1).ToString());
                }
                else if (itemId >= 14000 && itemId < 14010)
                {
                    OneHeroSpecData oneHeroConfig = HeroConfigData.Instance.Values.FirstOrDefault(v => v.fragment == itemId);
                    return SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon((oneHeroConfig.star + 3).ToString());
                }
                else if (itemId >= 14500 && itemId < 14510)
                {
                    OnePetSpecData onePetConfig = PetConfigData.Instance.Values.FirstOrDefault(v => v.fragment == itemId);
                    return SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon((onePetConfig.star + 3).ToString());
                }
                else if (oneItemConfig.type == 33 || oneItemConfig.type == 34)
                {
                    OneHeroSpecData oneHeroConfig = HeroConfigData.Instance.FirstOrDefault(v => v.Key == oneItemConfig.detail.ToString()).Value;
                    return SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon(oneHeroConfig.star.ToString());
                }
                else if (oneItemConfig.type == 35 || oneItemConfig.type == 36)
                {
                    OnePetSpecData onePetConfig = PetConfigData.Instance.FirstOrDefault(v => v.Key == oneItemConfig.detail.ToString()).Value;
                    return SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon(onePetConfig.star.ToString());
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and fall through to the common background.
                Debug.Log(ex);
            }
            // Also reached when the id matches no branch.
            return SparkSingleton<PreLoadManager>.Instance.GetItemBoardIcon("commonItemBg");
        }

        public Sprite GetItemIcon(int itemId)
        {
            // Unknown ids return null. Equipment ids 31001 to 39999 go straight to the equipment
            // icons with no fallback; all other ids use GetItemSprite's chain.
            string itemIdStr = itemId.ToString();
            if (!Instance.ContainsKey(itemIdStr))
            {
                return null;
            }
            OneItem oneItemConfig = GetItemData(itemId);
            if (itemId > 31000 && itemId < 40000)
            {
                return SparkSingleton<PreLoadManager>.Instance.GetEquipIcon(oneItemConfig.ani);
            }
            bool isCoreItem = false;
            Sprite sprite = GetItemSprite(itemIdStr,ref isCoreItem);

            return sprite;
        }
    }

    public class OneItem
    {
        #region 序列化属性
        /// <summary>
        /// 道具使用图片名称
        /// </summary>
        public string ani { get; set; }
        /// <summary>
        /// 道具显示(配表后面kvp)
        /// </summary>
        public int rank { get; set; }
        /// <summary>
        /// 道具名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 道具类型
        /// </summary>
        public int type { get; set; }
        /// <summary>
        /// 额外值(表示一种对应中间映射信息,具体意义由type决定)
        /// </summary>
        public int detail { get; set; }
        /// <summary>
        /// 道具描述
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// 获取途径的关卡
        /// </summary>
        public List<int> gain { get; set; }
        #endregion
        #region 其他操作属性
        /// <summary>
        /// Filled from the dictionary key by Reload, not from the JSON.
        /// </summary>
        public int itemId = 0;
        #endregion
    }


    /// <summary>
    /// 初始道具
    /// </summary>
    public class ItemPropConfig : Dictionary<string, OneProp>
    {
        private static ItemPropConfig instance;
        public ItemPropConfig()
        {
        }

        public static ItemPropConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("initialProp", Reload);
                }
                return instance;
            }
        }

        /// <summary>
        /// Unlike the item and buff tables, this reads the PlayerPrefsManager copy on server and
        /// client alike.
        /// </summary>
        private static void Reload()
        {
            JsonDeserializer deserial = new JsonDeserializer();
            string configtext = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("initialProp");
            instance = deserial.Deserialize<ItemPropConfig>(configtext);
            foreach (KeyValuePair<string, OneProp> item in instance)
                item.Value.itemId = int.Parse(item.Key);
        }

        private static Predicate<OneProp> bks = null;

        /// <summary>
        /// Builds a new list of the props the player owns at least one of, checked through
        /// UserData.Instance.GetItemNum with each prop's itemId.
        /// </summary>
        public List<OneProp> GetPropItemInPack()
        {
            List<OneProp> propList = new List<OneProp>(this.Values);
            return propList.FindAll(
                delegate(OneProp s)
                {
                    return UserData.Instance.GetItemNum(s.itemId) > 0;
                }
                );
        }
    }

    public class OneProp
    {
        #region 序列化属性
        public int priceType { get; set; }
        public int priceValue { get; set; }
        public int token { get; set; }
        public int type { get; set; }
        #endregion

        #region 客户端属性
        public int itemId = 0;
        #endregion 
    }

    /// <summary>
    /// 天梯商店整体配置结构,包括商店物品列表,以及商店的显示时间范围Start和End
    /// </summary>
    public class LadderShopConfig : Dictionary<string, LadderItemData>
    {
        private static LadderShopConfig instance;
        private Dictionary<string, object> store2 = new Dictionary<string, object>();
        public LadderShopConfig()
        {
        }

        public static LadderShopConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("ladderStore", Reload);
                }
                return instance;
            }
        }

        /// <summary>
        /// Reads only the PlayerPrefsManager copy, with no server branch.
        /// </summary>
        private static void Reload()
        {
            JsonDeserializer deserial = new JsonDeserializer();
            string configtext = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("ladderStore");
            instance = deserial.Deserialize<LadderShopConfig>(configtext);
        }
        public DateTime start { get; set; }
        public DateTime end { get; set; }
        /// <summary>
        /// Returns 1 up to the number of entries in store2: three entries give [1, 2, 3], and none
        /// give an empty list.
        /// </summary>
        public List<int> matCount()
        {
            List<int> result = new List<int>();
            for (int i = 1; i <= store2.Count ; i++)
            {
                result.Add(i);
            }

            return result;
        }
    }

    public class LadderItemData
    {
        public LadderItemData()
        {
        }
        public int id { get; set; }

        public int item { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int quantity { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public int price { get; set; }
    }
    /// <summary>
    /// 配置表中天梯阶段对应数据
    /// </summary>
    public class LadderStageConfig
    {
        public LadderStageConfig()
        {
        }
    }
}
