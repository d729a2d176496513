/*
 * Holds the equipment table keyed by equipment id string, loaded from ConfigTool on the server and
 * from the player-prefs store on the client, and answers upgrade and display questions about it.
 * Several methods join this table with UserData (owned equips and items), EquipEvoConfig
 * (evolution materials) and BuffPropertyConfig (buff values and text). Equipments that share a
 * series value form an evolution chain ordered by key. Buff values scale with a level that indexes
 * buff.upVal: they are multiplied when upType is 0 and added when upType is 1. Display strings are
 * built with NGUI color tags closed by [-].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalbeTia.Models;
using RestSharp.Deserializers;

namespace RalbeTia.GameConfig
{
    public class EquipConfig : Dictionary<string, OneEquipConfig>
    {
        static EquipConfig instance;

        public static EquipConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("equipment_new", Reload);
                }
                return instance;
            }
        }

        static void Reload()
        {
            var deserializer = new JsonDeserializer();
            string text;

            // Server and client read the same config name from different sources, and both feed
            // the same deserializer.
            if (SparkNetwork.isServer)
            {
                text = ConfigTool.GetConfigText("equipment_new");

            }
            else
            {
                text = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("equipment_new");

            }
            instance = deserializer.Deserialize<EquipConfig>(text);
        }

        // 装备品质
        public enum EqQaulity
        {
            White,
            Green,
            Bule,
            Purple
        }

        public enum EquipPart
        {
            Head,
            Clothes,
            SmallPart,
            Luck
        }

        /// <summary>
        /// An unknown equipId returns null.
        /// </summary>
        public OneEquipConfig get(int equipId)
        {
            if (this.ContainsKey(equipId.ToString()))
            {
                return this[equipId.ToString()];
            }
            return null;
        }

        /// <summary>
        /// Maps part values 0 to 3 to a fixed text label in the same order as EquipPart; any other
        /// part value yields null.
        /// </summary>
        public string GetEquipType(int equipId)
        {
            switch (get(equipId).part)
            {
                case 0:
                    return "头饰";
                case 1:
                    return "衣服";
                case 2:
                    return "饰品";
                case 3:
                    return "幸运物";
            }
            return null;
        }

        //库存装备数量
        public int GetEquipCount(int equipID)
        {
            // Counts every owned equipment with this config id, whether or not a hero wears it.
            int count = 0;
            var equips = UserData.Instance.Equips;
            for (int i = 0; i < equips.Count; i++)
            {
                if (equips[i].equip == equipID)
                {
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// 获取初始强化阶段
        /// </summary>
        /// <param name="equipId"></param>
        /// <returns></returns>
        public int GetInitEnchant(int equipId  = -1)
        {
            // Always 0 whatever equipId is, so in GetBuffValue the upVal index works out to
            // equipData.enchant - 1.
            return 0;
        }
        /// <summary>
        /// 当前最大强化阶数
        /// </summary>
        /// <returns></returns>
        public int GetMaxEnchant(int equipId)
        {
            
                string key = equipId.ToString();
                // -1 marks an id missing from the table; otherwise the entry's limit field is the
                // cap.
                if (!ContainsKey(key))
                {
                    return -1;
                }
                else
                {
                    return this[key].limit;
                }
        }
        public int GetEquipCurrentEnchant(EquipData equip, int enchantNum = -1)
        {
            // Reads the enchant stored on the owned equipment.
            return equip.enchant;
            
        }
        /// <summary>
        /// 可进化返回1,否则返回-1
        /// </summary>
        /// <param name="equipId"></param>
        /// <returns></returns>
        public int CanEvo(int equipId, int enchant = -1, int evoCount = -1)
        {
            // Returns 1 only when the id exists, is not the top of its series, has an evolution
            // entry, and the player holds enough of every material; every failing check returns
            // -1.
            string key = equipId.ToString();
            if (!ContainsKey(key))
            {
                return -1;
            }
            OneEquipConfig oneEquip = Instance[key];
            // Series members are sorted by key as strings, descending, and the first is taken as
            // the top stage; for keys "301", "302" and "303", "303" comes first.
            List<KeyValuePair<string, OneEquipConfig>> oneSeries = Instance.Where(e =>
            {
                return e.Value.series == oneEquip.series;
            }).OrderByDescending(e =>
            {
                return e.Key;
            }).ToList();

            //是最高等级
            if (oneSeries[0].Key == key)
            {
                return -1;
            }
            // evoInfo[0] holds the material ids and evoInfo[1] the matching counts, index for
            // index.
            List<List<int>> evoInfo = EquipEvoConfig.Instance.GetEvoMat(equipId);
            if (evoInfo == null)
            {
                return -1;
            }

            for (int i = 0; i < evoInfo[0].Count; i++)
            {
                int matItemId = evoInfo[0][i];
                int needCount = evoInfo[1][i];

                // Ids strictly between 31000 and 40000 take this branch: the id is matched against
                // equipment itemId, and only copies with hero == 0 count toward needCount.
                if (matItemId > 31000 && matItemId < 40000)
                {
                    //装备材料
                    KeyValuePair<string, OneEquipConfig> oneEquip2 =
                        (from e in Instance where e.Value.itemId == matItemId select e).FirstOrDefault();
                    if (oneEquip2.Value == null)
                    {
                        // A material id with no matching equipment entry is skipped, so it never
                        // blocks evolution.
                        continue;
                    }
                    // ushort.Parse throws for a key outside 0 to 65535.
                    List<EquipData> equips = (from e in UserData.Instance.Equips where e.equip == ushort.Parse(oneEquip2.Key) && e.hero == 0 select e).ToList();
                    if (equips.Count < needCount)
                    {
                        return -1;
                    }
                }
                else
                {
                    //道具材料
                    ItemData item =
                        (from store in UserData.Instance.Items where store.itemId == matItemId select store).
                            FirstOrDefault();
                    // A missing item counts as zero held, so any positive requirement fails.
                    if (item == null || item.count < needCount)
                    {
                        return -1;
                    }
                }

            }

            return 1;
        }

        /// <summary>
        /// limitBuff 的显示文本
        /// </summary>
        /// <param name="buffId"></param>
        /// <param name="userEq"></param>
        /// <param name="isAct">用来判断当前显示文本是否处于激活状态 有的返回灰色 有的返回亮色</param>
        /// <param name="attrIndex"></param>
        /// <returns></returns>
        public string GetLimitEqBuffDes(int buffId, OneEquipConfig data, EquipData userEq, bool isAct, int attrIndex)
        {
            BuffProperty buff = BuffPropertyConfig.Instance.get(buffId);

            // Stored enchantAttr values are offset by 2: a stored 2 selects upVal[0], and anything
            // below 2 makes quality negative, which falls back to the base buff.val.
            int quality = attrIndex == 1 ? userEq.enchantAttr1 - 2 : userEq.enchantAttr2 - 2; //在实际激活状态时 每个limit对应的品质值都是在0-100之间的 超过100只是用来 显示最大值的
            float val = 0;

            if (buff.upType == 0)
            {
                val = quality < 0 ? buff.val : buff.val * buff.upVal[quality];
            }
            else if (buff.upType == 1)
            {
                val = quality < 0 ? buff.val : buff.val + buff.upVal[quality];
            }

            string value;
            // Decimal places depend on the value: 1.25 gives 125 % 10 = 5 and prints "1.25"; 1.5
            // gives 150 % 10 = 0, then 15 % 10 = 5, and prints "1.5"; 2.0 fails both tests and
            // prints "2".
            if ((int)(val * 100) % 10 > 0)
            {
                value = val.ToString("f2");
            }
            else if ((int)(val * 10) % 10 > 0)
            {
                value = val.ToString("f1");
            }
            else
            {
                value = val.ToString();
            }

            string des = buff.GetLimitDes();
            if (des.Length > 0)
            {
                // A non-empty limit text is appended in its own color inside full-width
                // parentheses.
                des = "[027EDE]（" + des + "）[-]";
            }

            string buffDescColor = "[17852FFF]";
            string descColor = "[17852FFF]";
            // Inactive buffs switch both the value color and the symbol color to grey.
            if (!isAct)
            {
                buffDescColor = "[626262]";
                descColor = "[626262]";
            }
            string descRet = string.Copy(buff.desc);
            // '-' is colored before the value is formatted in, because every closing tag [-]
            // contains a '-' that a later replace would wrap again; '+' and '%' are safe to color
            // afterwards.
            descRet = descRet.Replace("-", descColor + "-[-]");
            // buff.desc acts as a format string whose {0} receives the already colored value.
            descRet = string.Format(buffDescColor + descRet, descColor + value + "[-]");
            descRet = descRet.Replace("+", descColor + "+[-]");
            descRet = descRet.Replace("%", descColor + "%[-]");
            descRet += des;
            return descRet;
        }

        public bool IsLimitBuffActive(int buffId, EquipData userEq)
        {
            BuffProperty buff = BuffPropertyConfig.Instance.get(buffId);
            HeroData hero = UserDataExt.GetEquipHero(UserData.Instance, userEq);
            bool isAct = true;
            // With limit 0 the buff is always active. With 1 it needs an equipping hero that
            // HeroConfigData.IsGirl rejects, and with 2 one it accepts. Any other limit is treated
            // as a hero configID that must match. With no equipping hero, every nonzero limit is
            // inactive.
            if (buff.limit == 0)
            {
                isAct = true;
            }
            else if (buff.limit == 1)
            {
                if(hero==null) { isAct = false;}
                else
                if (HeroConfigData.IsGirl(hero.configID))
                {
                    isAct = false;
                }
            }
            else if (buff.limit == 2)
            {
                if (hero == null) { isAct = false; }else
                if (!HeroConfigData.IsGirl(hero.configID))
                {
                    isAct = false;
                }

            }
            else
            {
                if (hero == null)
                { isAct = false; }
                else if (hero.configID != buff.limit)
                {
                    isAct = false;
                }
            }
            return isAct;
        }

        public bool IsEvoResEnough(int equipId,int enchant)
        {
            // Checks every material against the item inventory only, with no split into an
            // equipment id range as CanEvo has; enchant is not read.
            List<List<int>> evoInfo = EquipEvoConfig.Instance.GetEvoMat(equipId);
            if (evoInfo == null)
            {
                return false;
            }

            for (int i = 0; i < evoInfo[0].Count; i++)
            {
                int matId = evoInfo[0][i];
                int needCount = evoInfo[1][i];
                ItemData item =
                         (from store in UserData.Instance.Items where store.itemId == matId select store).
                             FirstOrDefault();
                if (item == null || item.count < needCount)
                {
                    return false;
                }
            }
            return true;

        }

        public string GetBuffDesc(EquipData equipData, int buffId, out string descWithoutColor, float value = 0)
        {
            BuffProperty buff = BuffPropertyConfig.Instance.get(buffId);
            OneEquipConfig equipConfig = get(equipData.equip);
            // A value of 0 means none was passed, so it is computed from the equipment's enchant;
            // an explicit zero is recomputed the same way.
            if (value == 0)
            {
                value = GetBuffValue(equipData, buffId);
            }
            string valueStr = GetBuffValueText(value);

            string desc = string.Copy(buff.desc);
            // descWithoutColor is formatted from buff.desc before any color tags are inserted.
            descWithoutColor = string.Format(desc, valueStr);
            desc = desc.Replace("-", "[27EA47]-[-]");
            desc = string.Format("[4B545F]" + desc, "[27EA47]" + valueStr + "[-]");
            desc = desc.Replace("+", "[27EA47]+[-]");
            desc = desc.Replace("%", "[27EA47]%[-]");


            return descWithoutColor;
        }

        /// <summary>
        /// 得到当前buff值   v3版本主要用于装备背包显示buff
        /// </summary>
        /// <returns></returns>
        public float GetBuffValue(EquipData equipData, int buffId)
        {
            OneEquipConfig equipConfig = get(equipData.equip);
            if (equipConfig == null)
            {
                return 0;
            }
            int initEnchant = EquipConfig.Instance.GetInitEnchant(-1);
            // Enchant 1 maps to upVal[0]; for example enchant 3 gives 0 - 1 + 3 = 2 and uses
            // upVal[2], while enchant 0 gives -1 and keeps the base buff.val.
            int curEnchant = initEnchant - 1;
            if (equipData != null)
            {
                curEnchant = curEnchant + equipData.enchant;
            }
            BuffProperty buff = BuffPropertyConfig.Instance.get(buffId);
            float value = buff.val;
            // An enchant beyond the length of upVal also keeps the base value.
            if (curEnchant >= 0 && buff.upVal.Count > curEnchant)
            {
                if (buff.upType == 0)
                {
                    value = buff.val * (buff.upVal[curEnchant]);
                }
                else if (buff.upType == 1)
                {
                    value = buff.val + (buff.upVal[curEnchant]);
                }
            }
            return value;
        }

        public string GetBuffValueText(float value)
        {
            string valueStr;
            // Uses the same decimal-place rule as GetLimitEqBuffDes: two places when the
            // hundredths digit is nonzero, one when only the tenths digit is, and default
            // formatting otherwise.
            if ((int)(value * 100) % 10 > 0)
            {
                valueStr = value.ToString("f2");
            }
            else if ((int)(value * 10) % 10 > 0)
            {
                valueStr = value.ToString("f1");
            }
            else
            {
                valueStr = value.ToString();
            }
            return valueStr;
        }

        public string SetEquipNameColor(string name, int quality)
        {
            if (name == null)
            {
                return string.Empty;
            }
            string color = "[FFFFFF]";
            // Qualities 0 to 3 follow the order of EqQaulity; any other value keeps the white tag.
            switch (quality)
            {
                case 0:
                    color = "[FFFFFF]";
                    break;
                case 1:
                    color = "[27EA47]";
                    break;
                case 2:
                    color = "[00B0FE]";
                    break;
                case 3:
                    color = "[EE0CE5]";
                    break;
            }
            name = color + name;
            return name;
        }

        /// <summary>
        /// 获取所有极限属性，只有进阶过的才能返回进阶后的极限属性
        /// </summary>
        /// <returns></returns>
        public List<int> GetAllUltraBuff(int equipId)
        {
            // Starts from this equipment's own ultAttrs; a list that already holds two entries is
            // returned unchanged.
            List<int> ultraBuffs = new List<int>();
            OneEquipConfig equipConfig = get(equipId);
            ultraBuffs.AddRange(equipConfig.ultAttrs);
            if (equipConfig.ultAttrs.Count == 2)
            {
                return ultraBuffs;
            }
            // Unlike CanEvo, this sorts the series by numeric key, ascending.
            List<KeyValuePair<string, OneEquipConfig>> oneSeries = Instance.Where(kv =>
            {
                return kv.Value.series == equipConfig.series;
            }).OrderBy(kv =>
            {
                return int.Parse(kv.Key);
            }).ToList();
            // Each series member with more ultAttrs than collected so far adds the one at the next
            // position. For example, own [a] plus stages [a,b] and [a,b,c] yields [a,b,c].
            for (int i = 0; i < oneSeries.Count; i++)
            {
                if (oneSeries[i].Value.ultAttrs.Count > ultraBuffs.Count)
                {
                    ultraBuffs.Add(oneSeries[i].Value.ultAttrs[ultraBuffs.Count]);
                }
            }
            return ultraBuffs;
        }

    }

    public class OneEquipConfig
    {
        public string name { get; set; }
        public int part { get; set; }
        public string icon { get; set; }
        public int quality { get; set; }
        public int star { get; set; }
        public int series { get; set; }
        public int limit { get; set; }
        public List<int> attrs { get; set; }
        public List<int> ultAttrs { get; set; }
        public int itemId { get; set; }
        public int lv {get;set;}
    }
}
