using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using RalbeTia.Models;

namespace GameServer
{
    // The pet menu's requests (PetMenuLogic): api/pet (upgrade, evolve, toBattle); a pet is bought in the store
    // (api/heroShop, ApiShop.cs).
    public partial class Server
    {
        // api/pet: upgradePet / evolvePet / toBattlePet (action, petId); the pet must be the player's
        private object Pet(Call call)
        {
            int petId;
            int.TryParse(call.Args["petId"], out petId);
            PetData pet = call.Player.Data.Pets.FirstOrDefault(p => p.configId == petId);
            switch (call.Args["action"])
            {
                case "upgrade":
                    return pet != null && pet.unlocked ? UpgradePet(call.Player.Data, pet)
                        : new PetUpgradeResult { Success = false, Message = "还未解锁" };
                case "evolve":
                    return pet != null && pet.unlocked ? EvolvePet(call.Player.Data, pet)
                        : new PetEvoResult { Success = false, Message = "还未解锁" };
                case "toBattle":
                    if (pet == null || !(pet.unlocked || pet.expireUnlocked))
                    {
                        return new CommonResult { Success = false, Message = "没有这个宠物" };
                    }
                    call.Player.Data.currentPetCfg = (ushort)petId;
                    return new CommonResult { Success = true };
            }
            return null;
        }

        // upgradePet: the next level's cost of the petUpgrade table (gold 10000, else items) is taken; the pet's level
        // stays below the player's (level + 1, as the menu shows it) and the table's last level
        private PetUpgradeResult UpgradePet(UserData user, PetData pet)
        {
            JsonNode next = tables.Table("petUpgrade")[pet.configId.ToString()][(pet.level + 1).ToString()];
            if (next == null)
            {
                return new PetUpgradeResult { Success = false, Message = "已升至顶级" };
            }
            if (user.level + 1 <= pet.level)
            {
                return new PetUpgradeResult { Success = false, Message = "坐骑等级不能超过队伍等级哦" };
            }
            List<BagItem> cost = next["cost"].AsArray().Zip(next["costValue"].AsArray(),
                (id, value) => new BagItem { id = (int)id, quantity = (int)value }).ToList();
            if (!cost.All(c => c.id == 10000 ? user.gold >= c.quantity : OwnedCount(user, c.id) >= c.quantity))
            {
                return new PetUpgradeResult { Success = false, Message = "资源不足" };
            }
            foreach (BagItem c in cost)
            {
                if (c.id == 10000)
                {
                    user.gold -= c.quantity;
                }
                else
                {
                    user.Items.First(i => i.itemId == c.id).count -= c.quantity;
                }
            }
            pet.level++;
            return ResourcesAfter(user, new PetUpgradeResult
            {
                Success = true,
                currentLevel = pet.level,
                costItems = cost.Where(c => c.id != 10000).Select(c => new BagItem { id = c.id, quantity = -c.quantity }).ToList(),
            });
        }

        // evolvePet: one star more for the pet's fragments, as many as PetConfigData.GetEvoFragment(star) asks, up to
        // the pet's limitStar
        private PetEvoResult EvolvePet(UserData user, PetData pet)
        {
            JsonNode spec = tables.Table("pet")[pet.configId.ToString()];
            int fragment = (int)spec["fragment"];
            int[] evoFragments = { 0, 20, 25, 30, 40 };
            if (pet.star >= (int)spec["limitStar"] || pet.star >= evoFragments.Length)
            {
                return new PetEvoResult { Success = false, Message = "星级已满" };
            }
            int need = evoFragments[pet.star];
            if (OwnedCount(user, fragment) < need)
            {
                return new PetEvoResult { Success = false, Message = "碎片不足" };
            }
            user.Items.First(i => i.itemId == fragment).count -= need;
            pet.star++;
            return ResourcesAfter(user, new PetEvoResult
            {
                Success = true,
                costSoul = new BagItem { id = fragment, quantity = -need },
                NewConfigId = pet.configId,
            });
        }

        private static int OwnedCount(UserData user, int itemId)
        {
            ItemData item = user.Items.FirstOrDefault(i => i.itemId == itemId);
            return item != null ? item.count : 0;
        }

        // the player's resources after the request, as the client's processUpperbarItems takes them
        private static T ResourcesAfter<T>(UserData user, T result) where T : ResourceResult
        {
            result.Gold = user.gold;
            result.Diamond = user.diamond;
            result.Energy = user.energy;
            result.Stamia = user.hp;
            return result;
        }
    }
}
