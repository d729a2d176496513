// Stand-in for the equipment menus' REST requests (EquipmentMenuLogic, EquipMenuItemLogic): api/equip wears, enhances,
// evolves and decomposes the player's equipment, from the tables equipment_new, equipUp_new and equipEvo_new. The
// requests share the path and are told apart by their parameters.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using RalbeTia.GameConfig;
using RalbeTia.Models;

namespace GameServer
{
    public partial class Server
    {
        // the gold an enhancing exp point costs and a decomposed one gives back (EquipmentMenuLogic.MONEYFACTOR)
        private const int GoldPerExp = 10;
        // the material any decomposed equipment gives, by its quality (DecomposeResultMenuLogic)
        private static readonly int[] EquipGuarantee = { 10012, 10016, 10017, 10018 };

        private void AddEquipHandlers()
        {
            api["api/equip"] = Equip;
        }

        private object Equip(Call call)
        {
            UserData user = call.Player.Data;
            if (call.Body != null)
            {
                // the ids' JSON list, sent as a JSON string (breakEquip2 serializes it, AddJsonBody again)
                string ids = JsonSerializer.Deserialize<string>(call.Body);
                return BreakEquip(user, JsonSerializer.Deserialize<List<int>>(ids));
            }
            int id;
            int.TryParse(call.Args["id"], out id);
            EquipData equip = user.Equips.FirstOrDefault(e => e.id == id);
            if (equip == null)
            {
                return Refuse("没有这件装备");
            }
            if (call.Args.Count == 2 && call.Args["hero"] != null)
            {
                return WearEquip(user, equip, int.Parse(call.Args["hero"]));
            }
            if (call.Args.Count == 3 && call.Args["itemId"] != null && call.Args["itemCount"] != null)
            {
                return UpgradeEquip(user, equip, JsonSerializer.Deserialize<List<int>>(call.Args["itemId"]),
                    JsonSerializer.Deserialize<List<int>>(call.Args["itemCount"]));
            }
            return call.Args.Count == 1 ? EvoEquip(user, equip) : null;
        }

        private JsonNode EquipConfigOf(int equip)
        {
            return tables.Table("equipment_new")[equip.ToString()];
        }

        // the materials (negative counts) taken from the player's items
        private static EquipResult EquipDone(UserData user, EquipData equip, List<BagItem> cost)
        {
            return Resources(user, new EquipResult
            {
                Success = true, equip = equip, costItems = cost.Select(item => Pay(user, item.id, -item.quantity)).ToList(),
            });
        }

        // wearEquip (id, hero): puts the equipment on the hero in its part's slot (equip0..3), off its former hero;
        // what the hero wore there comes off. Hero 0 takes it off. The hero's level must reach the equipment's.
        private object WearEquip(UserData user, EquipData equip, int heroCfg)
        {
            HeroData hero = user.Heroes.FirstOrDefault(h => h.configID == heroCfg && (h.unlocked || h.expireUnlocked));
            if (heroCfg != 0 && hero == null)
            {
                return Refuse("没有这个英雄");
            }
            if (hero != null && hero.level < (int)EquipConfigOf(equip.equip)["lv"])
            {
                return Refuse("等级不足");
            }
            PropertyInfo slot = typeof(HeroData).GetProperty("equip" + (int)EquipConfigOf(equip.equip)["part"]);
            foreach (HeroData wearer in user.Heroes.Where(h => (int)slot.GetValue(h) == equip.id))
            {
                slot.SetValue(wearer, -1);
            }
            equip.hero = 0;
            if (hero != null)
            {
                EquipData worn = user.Equips.FirstOrDefault(e => e.id == (int)slot.GetValue(hero));
                if (worn != null)
                {
                    worn.hero = 0;
                }
                slot.SetValue(hero, equip.id);
                equip.hero = (uint)heroCfg;
            }
            return new CommonResult { Success = true };
        }

        // upgradeEquip (id, itemId, itemCount: JSON lists): the materials' exp (EquipUpConfig.ExpMaterialDic) raises
        // the enchant by the equipUp_new steps of its quality, up to the equipment's limit; the exp used costs
        // GoldPerExp gold a point. The materials and the gold must be there.
        private object UpgradeEquip(UserData user, EquipData equip, List<int> itemIds, List<int> counts)
        {
            JsonNode config = EquipConfigOf(equip.equip);
            int exp = 0;
            List<BagItem> cost = new List<BagItem>();
            for (int i = 0; i < itemIds.Count && i < counts.Count; i++)
            {
                if (counts[i] <= 0)
                {
                    continue;
                }
                if (!EquipUpConfig.ExpMaterialDic.ContainsKey(itemIds[i]) || Owned(user, itemIds[i]) < counts[i])
                {
                    return Refuse("强化材料不足");
                }
                exp += EquipUpConfig.ExpMaterialDic[itemIds[i]] * counts[i];
                cost.Add(new BagItem { id = itemIds[i], quantity = -counts[i] });
            }
            int limit = (int)config["limit"];
            if (exp == 0 || equip.enchant >= limit)
            {
                return Refuse(exp == 0 ? "请选择强化材料" : "等级已满");
            }

            JsonNode steps = tables.Table("equipUp_new")[config["quality"].ToString()];
            int enchant = equip.enchant, left = (int)equip.exp + exp, unused = 0;
            while (steps[(enchant + 1).ToString()] != null && left >= (int)steps[(enchant + 1).ToString()])
            {
                left -= (int)steps[(enchant + 1).ToString()];
                if (++enchant >= limit)
                {
                    unused = left;
                    left = 0;
                    break;
                }
            }
            int gold = (exp - unused) * GoldPerExp;
            if (user.gold < gold)
            {
                return Refuse("金币不足");
            }
            Pay(user, 10000, gold);
            equip.enchant = (byte)enchant;
            equip.exp = (uint)left;
            return EquipDone(user, equip, cost);
        }

        // evoEquip (id): the equipment becomes the next of its series (equipment_new, by id) for the materials of its
        // equipEvo_new row: items, or unworn equipments of that item id (31xxx; the most enhanced go, as the menu
        // takes them); its enchant and exp stay.
        private object EvoEquip(UserData user, EquipData equip)
        {
            JsonNode evo = tables.Table("equipEvo_new")[equip.equip.ToString()];
            int series = (int)EquipConfigOf(equip.equip)["series"];
            string next = tables.Table("equipment_new").Select(e => e.Key).OrderBy(int.Parse)
                .FirstOrDefault(e => int.Parse(e) > equip.equip && (int)EquipConfigOf(int.Parse(e))["series"] == series);
            if (evo == null || next == null)
            {
                return Refuse("已是最高星级");
            }
            List<BagItem> cost = new List<BagItem>();
            List<EquipData> spent = new List<EquipData>();
            for (int i = 0; i < evo["item"].AsArray().Count; i++)
            {
                int itemId = (int)evo["item"][i], count = (int)evo["quantity"][i];
                List<EquipData> spare = user.Equips
                    .Where(e => e.hero == 0 && e != equip && (int)EquipConfigOf(e.equip)["itemId"] == itemId)
                    .OrderByDescending(e => e.enchant).Take(count).ToList();
                bool isEquip = itemId > 31000 && itemId < 40000;
                if (isEquip ? spare.Count < count : Owned(user, itemId) < count)
                {
                    return Refuse("进化材料不足");
                }
                if (isEquip)
                {
                    spent.AddRange(spare);
                }
                else
                {
                    cost.Add(new BagItem { id = itemId, quantity = -count });
                }
            }
            user.Equips.RemoveAll(spent.Contains);
            equip.equip = ushort.Parse(next);
            return EquipDone(user, equip, cost);
        }

        // breakEquip2 (JSON body: the equipments' ids): each unworn equipment goes for GoldPerExp gold per exp put into
        // it, the enhancing materials for that exp (largest first), the material of its quality and the star stones
        // its series took to evolve up to it, as DecomposeResultMenuLogic shows them.
        private object BreakEquip(UserData user, List<int> ids)
        {
            List<EquipData> equips = user.Equips.Where(e => ids.Contains(e.id)).ToList();
            if (equips.Count == 0 || equips.Count != ids.Count || equips.Any(e => e.hero != 0))
            {
                return Refuse("装备中或没有的装备不能分解");
            }
            Dictionary<int, int> rewards = new Dictionary<int, int>();
            foreach (EquipData equip in equips)
            {
                JsonNode config = EquipConfigOf(equip.equip);
                JsonNode steps = tables.Table("equipUp_new")[config["quality"].ToString()];
                int exp = (int)equip.exp;
                for (int enchant = 1; enchant <= equip.enchant; enchant++)
                {
                    exp += (int)steps[enchant.ToString()];
                }
                user.gold += exp * GoldPerExp;
                int guarantee = EquipGuarantee[(int)config["quality"]];
                rewards[guarantee] = rewards.GetValueOrDefault(guarantee) + 1;
                Dictionary<int, int> perExp = EquipUpConfig.ExpMaterialDic;
                foreach (int material in EquipUpConfig.ExpMaterail.OrderByDescending(m => perExp[m]))
                {
                    rewards[material] = rewards.GetValueOrDefault(material) + exp / perExp[material];
                    exp %= perExp[material];
                }
                foreach (KeyValuePair<string, JsonNode> evo in tables.Table("equipEvo_new").Where(e =>
                    int.Parse(e.Key) < equip.equip && (int)EquipConfigOf(int.Parse(e.Key))["series"] == (int)config["series"]))
                {
                    for (int i = 0; i < evo.Value["item"].AsArray().Count; i++)
                    {
                        int itemId = (int)evo.Value["item"][i];
                        if (EquipEvoConfig.EvoMaterail.Contains(itemId))
                        {
                            rewards[itemId] = rewards.GetValueOrDefault(itemId) + (int)evo.Value["quantity"][i];
                        }
                    }
                }
                user.Equips.Remove(equip);
            }
            return Rewarded(user, rewards.Where(r => r.Value > 0).Select(r => new BagItem { id = r.Key, quantity = r.Value }));
        }
    }
}
