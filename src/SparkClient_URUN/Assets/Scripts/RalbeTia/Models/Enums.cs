namespace RalbeTia.Models
{
    // state of a day of the first-week sign-in (LoginPackageLogic, UIShowSignAwardItem)
    public enum ItemState
    {
        S_NUll,
        S_TodayNULL,
        S_TodayPushed,
        S_TodayRecevice,
        S_Recevice,
        S_Timeout,
    }

    // state of a day of the week check-in (UserConfig, MiniActivityMenuLogic)
    public enum WeekCheckBtnType
    {
        None,
        CanGet,
        Got,
        Miss,
        TomGet,
    }

    // TaskStatus.type of the activities (types 2..4 are UserData.ActiveTaskStatuses)
    public enum ActiveType
    {
        LoginedCollect = 2,
        SerialLogined = 3,
        Charge = 4,
        // val is the start time of the first-day activity
        First24Reward = 5,
    }

    // UnlockEventConfig ids of the new functions RMDEMO_Manager announces (NewFunctionManager.FunId)
    public enum NewFunState
    {
        FUNID5 = 5,
        FUNID9 = 9,
    }

    // guide ids (GuideManager2) of the ultimate-game mode
    public enum UnlockedFunction
    {
        UL_ULTIMA = 2400,
        UL_3Star = 2401,
        UL_NewFunc_3 = 2402,
        UL_ContinueTrainTask = 2403,
    }

    // item ids of the store currencies
    public enum RftItem
    {
        BOUNTY_COIN = 10004,
        HERO_TOKEN = 10010,
    }

    // random attribute of an equip (EquipData.attr1/attr2: a BuffPropertyConfig id)
    public enum ERandomAttr
    {
        EPA_ADD_ALL_ATTACK = 1,
    }

    // key of three ints (EquipReconConfig): compared by value
    public struct ThreeInts
    {
        public int int0;
        public int int1;
        public int int2;
    }
}

namespace RalbeTia.GameConfig
{
    // box kinds of the lottery (LotteryBoxConfig, api/lottery BoxType 0/1/2)
    public enum LotteryBOX
    {
        GOLDBOX,
        DIAMONDBOX,
        MYSTERYBOX,
    }

    // OneItem.type of the items that last some days (VIP cards and plates, items 13000-13999)
    public static class ITEMSTYPES
    {
        public const int VIP_CARD = 39;
        public const int POWERUP_VIP_CARD = 40;
        public const int Energy_Plates = 41;
        public const int DungeonVIP_CARD = 42;
        public const int Plates = 43;
    }
}

namespace RalbeTia
{
    public static class ItemIds
    {
        public const int GoldId = 10000;
        public const int ExpId = 10007;
    }
}

// race kinds as PVPPrepareMenu.selectedPVPType holds them: 0 ladder, 1-4 bounty, 5 brawl, 6 black-man
public static class PVPType
{
    public const int Bounty = 1;
    public const int BlackManFind = 6;
}

public enum EnumPVPType
{
    BlackManFight = 6,
}

// the same race kinds as the game server's ServerBattleManager.RaceType holds them (the black-man race, 6, is played
// on the trap maps: TrigForBlackTransformation, HeroInit)
public enum RaceType
{
    trapMap = 6,
}

public static class RaceMode
{
    public const int GrabBox = 6;
}
