using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The heroes and network objects of one race on the game server (ServerBattleManager holds one per slot; the server
/// heroes and props reach it through Hero.battleManager). Heros are the heroes still racing (a finished or dropped
/// one is removed); HerosNotRemoved keeps every hero of the race. A black man joins Heros only when it starts
/// chasing (addBlackMan), as ClientBattleManager does on the clients.
/// </summary>
public class BattleManager
{
    public int id;
    public ServerBattleManager serverBattleManger;
    public List<Hero> Heros = new List<Hero>();
    public List<Hero> HerosNotRemoved = new List<Hero>();

    private Hero blackMan;
    private List<GameObject> objs = new List<GameObject>();

    public void addHero(Hero hero, bool isBlackMan)
    {
        if (isBlackMan)
        {
            blackMan = hero;
            return;
        }
        if (!HerosNotRemoved.Contains(hero))
        {
            Heros.Add(hero);
            HerosNotRemoved.Add(hero);
        }
    }

    public void addBlackMan()
    {
        if (blackMan == null)
        {
            return;
        }
        addHero(blackMan, false);
        blackMan = null;
    }

    public void removeHero(Hero hero)
    {
        Heros.Remove(hero);
    }

    public void addObj(GameObject go)
    {
        objs.Add(go);
    }

    public void clearAllObj()
    {
        for (int i = 0; i < objs.Count; i++)
        {
            if (objs[i] != null)
            {
                uLink.Network.Destroy(objs[i]);
            }
        }
        objs.Clear();
        blackMan = null;
    }
}
