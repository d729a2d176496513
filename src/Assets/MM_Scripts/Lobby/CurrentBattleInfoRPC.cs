/*
 * A reduced copy of CurrentBattleInfo that toRPC fills in. Its startProp and buffs are narrowed to
 * ushort.
 */
using UnityEngine;
using RestSharp;
using RalbeTia.Models;

public class CurrentBattleInfoRPC
{
    public string Name { get; set; }
    public HeroData CurrentHeroData { get; set; }
    public PetData CurrentPetData { get; set; }
    public int AccLevel { get; set; }
    public bool shouldApplyAccLv { get; set; }
    public ushort startProp { get; set; }
    public ushort[] buffs { get; set; }
}
