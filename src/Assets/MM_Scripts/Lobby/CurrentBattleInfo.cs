/*
 * Keeps the player's chosen battle setup as plain properties. It can cache itself as a JSON string
 * and can build a narrower CurrentBattleInfoRPC copy.
 */
using UnityEngine;
using RestSharp;
using RalbeTia.Models;
using System.Collections.Generic;
using System.Linq;

public class CurrentBattleInfo
{
    /// <summary>
    /// Changes only when updateJSON runs, so it goes stale after any later property change.
    /// </summary>
    internal string cachedJSON;

    public int id { get; set; }
    public string Name { get; set; }
    public HeroData CurrentHeroData { get; set; }
    public PetData CurrentPetData { get; set; }
    public int AccLevel { get; set; }
    public bool shouldApplyAccLv { get; set; }
    public int startProp { get; set; }
    public List<int> buffs { get; set; }
    public bool isBlackMan { get; set; }
    public int spwanIndex { get; set; }

    public List<int> battleProps { get; set; }
    public int tail { get; set; }
	public int Token{ get;set; }
    internal void updateJSON()
    {
        cachedJSON = SimpleJson.SerializeObject(this);
    }

    /// <summary>
    /// Copies seven members and leaves out id, isBlackMan, spwanIndex, battleProps, tail and Token.
    /// startProp and each buff are cast to ushort without a check, so 70000 becomes 4464. A null
    /// buffs list makes Select throw.
    /// </summary>
    public CurrentBattleInfoRPC toRPC()
    {
        CurrentBattleInfoRPC info = new CurrentBattleInfoRPC()
        {
            AccLevel = AccLevel,
            startProp = (ushort)startProp,
            CurrentHeroData = CurrentHeroData,
            CurrentPetData = CurrentPetData,
            Name = Name,
            shouldApplyAccLv = shouldApplyAccLv,
            buffs = buffs.Select((b) => ((ushort)b)).ToArray()
        };
        return info;
    }
}
