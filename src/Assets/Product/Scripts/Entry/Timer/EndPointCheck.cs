/*
 * Detects heroes entering the finish trigger and calls onGameFinish at most once for each hero.
 * Only heroes tagged Player on the Character layer count. On the server or in PVE every such hero
 * is reported. On a PVP client only Player instances are reported, and nothing at all once
 * ClientBattleManager marks the local player finished. Each hero goes into _colliderPlayer right
 * after its callback, so later entries by that hero are skipped.
 */
using Spark;
using System;
using System.Collections.Generic;
using UnityEngine;

//终点检查碰撞
public class EndPointCheck : SparkSingleton<EndPointCheck>
{
    public struct EndPointColInfo
    {
        public Hero hero;
        public int order;
		public int level;
    }

    public delegate void FinishGameCallback(Hero player);

    /// <summary>
    /// Heroes already reported. The list is never cleared here, so a hero can finish only once
    /// while this object lives.
    /// </summary>
    List<Hero> _colliderPlayer = new List<Hero>();

    public FinishGameCallback onGameFinish = null;

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero == null)
        {
            return;
        }
        // Rejects child colliders or props that carry a Hero component but are not player
        // characters.
        if (hero.tag != "Player" || hero.cachedGameObject.layer != LayerMask.NameToLayer("Character"))
        {
            return;
        }
        if (!SparkNetwork.isServer && ClientBattleManager.Instance.isPlayerFinished)
        {    
            return;
		}
        SparkLog.Log("Endpoint collide player=" + hero);
        
        if (SparkNetwork.isServer || ClientBattleManager.Instance.IsPVE)
        {
            if (_colliderPlayer.Contains(hero) == false)
            {
                if (onGameFinish != null)
                {
                    onGameFinish(hero);
                }
                _colliderPlayer.Add(hero);
            }
        }
        else
        {
            //本地客户端
            if (_colliderPlayer.Contains(hero) == false && hero is Player)
            {
                if (onGameFinish != null)
                {
                    onGameFinish(hero);
                }

                _colliderPlayer.Add(hero);
            }
           
        }

    }
}
