using UnityEngine;
using RalbeTia;
using RalbeTia.GameConfig;
using RalbeTia.Models;

// One player of the ladder group list (MainMenuLogic2's group rank): the RankItem row filled from the player's
// PVPGroupPlayerInfo at rankIndex (0 = first).
public class ladderRankItem : RankItem
{
    public void setRankInfo(PVPGroupPlayerInfo info, int rankIndex)
    {
        bool isSelf = info.id == UserData.Instance.id;
        FriendRelation relation = isSelf ? null : info.id.GetFriendRelation();
        string heroImg = HeroConfigData.Instance.GetHeroViewName(info.heroCfg, 1);
        string petImg = PetConfigData.Instance.GetOnePetSpecData(info.petCfg) == null ? string.Empty : PetConfigData.Instance.GetPetViewName(info.petCfg, 1);

        setValue(rankIndex + 1, (int)info.id, info.level, rankIndex + 1, info.pvpRank, info.name, ((int)info.id).ToString(),
            info.heroLv + 1, info.petLv + 1, info.pvpPoint, info.pvpGoldTotal, info.pvpDiamondTotal, heroImg, petImg,
            isSelf, relation != null && relation.relation == 1);
    }
}
