/*
 * Passes hero id, view name, battle info and script list from HeroInit to Hero.init.
 */
using System.Collections;

public class HeroInitData
{
    public uint heroId;
    public string heroName;
    public CurrentBattleInfo battleInfo;
    public ArrayList scriptName;
}
