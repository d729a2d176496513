// Stand-in for the pet menu's REST requests (PetMenuLogic): api/pet (upgrade, evolve, toBattle); a pet is bought in the
// store (api/heroShop, ApiShop.cs).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using RalbeTia.Models;

namespace GameServer
{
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
                        : Refuse("还未解锁");
                case "evolve":
                    return pet != null && pet.unlocked ? EvolvePet(call.Player.Data, pet)
                        : Refuse("还未解锁");
                case "toBattle":
                    if (pet == null || !(pet.unlocked || pet.expireUnlocked))
                    {
                        return Refuse("没有这个宠物");
                    }
                    call.Player.Data.currentPetCfg = (ushort)petId;
                    return new CommonResult { Success = true };
            }
            return null;
        }

        // upgradePet: the next level's cost of the petUpgrade table (gold 10000, else items) is taken; the pet's level
        // stays below the player's (level + 1, as the menu shows it) and the table's last level
        private object UpgradePet(UserData user, PetData pet)
        {
            JsonNode next = tables.Table("petUpgrade")[pet.configId.ToString()][(pet.level + 1).ToString()];
            if (next == null)
            {
                return Refuse("已升至顶级");
            }
            if (user.level + 1 <= pet.level)
            {
                return Refuse("坐骑等级不能超过队伍等级哦");
            }
            List<BagItem> cost = Price(next);
            if (cost.Any(c => Owned(user, c.id) < c.quantity))
            {
                return Refuse("资源不足");
            }
            List<BagItem> paid = cost.Select(c => Pay(user, c.id, c.quantity)).Where(c => c.id != 10000).ToList();
            pet.level++;
            return Resources(user, new PetUpgradeResult { Success = true, currentLevel = pet.level, costItems = paid });
        }

        // evolvePet: one star more for the pet's fragments, as many as PetConfigData.GetEvoFragment(star) asks, up to
        // the pet's limitStar
        private object EvolvePet(UserData user, PetData pet)
        {
            JsonNode spec = tables.Table("pet")[pet.configId.ToString()];
            int fragment = (int)spec["fragment"];
            if (pet.star >= (int)spec["limitStar"] || pet.star >= EvoFragments.Length)
            {
                return Refuse("星级已满");
            }
            int need = EvoFragments[pet.star];
            if (Owned(user, fragment) < need)
            {
                return Refuse("碎片不足");
            }
            BagItem paid = Pay(user, fragment, need);
            pet.star++;
            return Resources(user, new PetEvoResult { Success = true, costSoul = paid, NewConfigId = pet.configId });
        }
    }
}
