using System.Collections.Generic;

namespace RalbeTia.Models
{
    // What the game's REST server answers (URRestClient), read by RestSharp's JsonDeserializer: properties matched by name.
    // The callers read every result through CommonResult, and a reward through EnergyResult and StaminaResult
    // (LoginPackageLogic, PropUnlockMenuLogic): the results that carry resources derive from one another in that order.

    public class CommonResult
    {
        public bool Success { get; set; }
        // the error text; some requests carry a JSON text or a time in it (api/config, api/dailycheckin, api/lottery)
        public string Message { get; set; }
    }

    // api/stamina
    public class StaminaResult : CommonResult
    {
        public int Stamia { get; set; }
        public int lastRestore { get; set; }
    }

    public class EnergyResult : StaminaResult
    {
        public int Energy { get; set; }
    }

    // the player's resources after the request
    public class ResourceResult : EnergyResult
    {
        public int Gold { get; set; }
        public int Diamond { get; set; }
    }

    public class RewardResult : ResourceResult
    {
        public List<BagItem> Rewards { get; set; }
        public List<EquipData> Equips { get; set; }
    }

    // api/login
    public class LoginResult : CommonResult
    {
        public string Token { get; set; }
        // server time, unix seconds (ClientTime.setTime)
        public long time { get; set; }
    }

    // api/gamelevel (enterLevel)
    public class LevelStartResult : EnergyResult
    {
        public string Token { get; set; }
    }

    // api/gamelevel (reportLevelResult, reportTeachLevelResult)
    public class LevelCompleteResult : RewardResult
    {
        // one value per level task, 1 = done
        public List<int> TaskCompleteStatus { get; set; }
        public bool IsHard { get; set; }
        public int easyStar { get; set; }
        public int BestLevel { get; set; }
        public int StarBestLevel { get; set; }
    }

    // api/gamelevel/unlockPVELevel
    public class PVELevelUnlockResult : ResourceResult
    {
    }

    // api/pvefarm
    public class FarmResult : RewardResult
    {
    }

    public class FarmResttimes : ResourceResult
    {
        public LevelFarm levelFarm { get; set; }
    }

    // api/hero, api/pet
    public class HeroUpgradeResult : ResourceResult
    {
        public int currentLevel { get; set; }
        public List<BagItem> costItems { get; set; }
    }

    public class HeroEvoResult : ResourceResult
    {
        public BagItem costSoul { get; set; }
    }

    public class PetUpgradeResult : ResourceResult
    {
        public int currentLevel { get; set; }
        public List<BagItem> costItems { get; set; }
    }

    public class PetEvoResult : ResourceResult
    {
        public BagItem costSoul { get; set; }
        public int NewConfigId { get; set; }
    }

    // api/equip
    public class EquipResult : ResourceResult
    {
        public EquipData equip { get; set; }
        public List<BagItem> costItems { get; set; }
    }

    public class DustResult : ResourceResult
    {
    }

    // api/lottery
    public class LotteryRewardResult : RewardResult
    {
        public int DiamondLotteryCount { get; set; }
    }

    // api/dailytask, api/growthtask
    public class DailyTaskPurchaseResult : ResourceResult
    {
    }

    public class GrowthTaskCompleteResult : RewardResult
    {
    }

    // api/mistgame (reportMistResult)
    public class MistReward : RewardResult
    {
        public int rank { get; set; }
        // one per mist task: done or not
        public List<bool> tasks { get; set; }
    }

    // api/userdata/update
    public class PVPResourceResult : ResourceResult
    {
        public int ticket { get; set; }
        public int pvp_3_ticket { get; set; }
        public int pvp_4_ticket { get; set; }
    }

    // api/rewardlog: rewards logged by the server, e.g. a PVP result (content is the JSON of a RankPVPResult/BountyPVPResult)
    public class LogRewardResult : CommonResult
    {
        public List<LogReward> logs { get; set; }
    }

    public class LogReward
    {
        public int type { get; set; }
        public string content { get; set; }
    }

    // a PVP race's result. A ladder result is read as a bounty one too (LadderUpgradeMenuLogic).
    public class BountyPVPResult
    {
        public List<MatchDataExtra> matchDatas { get; set; }

        public BountyPVPResult()
        {
            matchDatas = new List<MatchDataExtra>();
        }
    }

    public class RankPVPResult : BountyPVPResult
    {
    }

    // one player's line of a PVP result
    public class MatchDataExtra
    {
        public int id { get; set; }
        public bool finished { get; set; }
        public bool dropped { get; set; }
        public int finishOrder { get; set; }
        public int point { get; set; }
        public int pointAdd { get; set; }
        public List<BagItem> Rewards { get; set; }
    }

    // api/ultimategame: open times, unix seconds
    public class UltimateGameOpenTime
    {
        public List<long> WholeGame { get; set; }
        public List<long> UltimateGame { get; set; }
    }

    // the center's answer to "sdk" (SparkSDKManager.getOrderData)
    public class OrderData
    {
    }
}
