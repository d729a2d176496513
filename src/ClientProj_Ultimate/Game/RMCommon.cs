namespace RMCommon
{
    // Race modes as PVPPrepareMenu.selectedPVPType holds them; PVPBalck is the black-man race (6).
    public enum BattleMode
    {
        PVPBalck = 6,
    }
}
