// The battle tips of new players (PVEBattleInit adds it while bestLevel < 15; the tip panel is BattleTipMenuLogic,
// and BattleTipConfig keeps which tips were shown). Nothing of it is called by name, so it holds no members.
public class BattleTipManager : SparkSingleton<BattleTipManager>
{
}
