/*
 * Super missile explosion that applies a hit effect with no direct damage to the struck hero. It
 * then spawns an energy pickup that carries the hero's current Energy to the missile owner. The
 * server creates the pickup through the battle manager and also clones the prefab locally, while a
 * client uses its own instantiate call. In both cases owner and energy are written to a stream and
 * also set directly on the StealEnergyTrack. The missile hides its view and is destroyed one frame
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using uLink;
 
public class ExplodeEffectSuperMissile : ExplodeEffect1
{
    private GameObject stealEnegyGo;
    private int stealEnegyGoID = -1;
    protected override AudioManager.SoundType explodeSound
    {
        get
        {
            return base.explodeSound;
        }
    }
    protected override void explodeEffect(Hero hero)
    {
        if (track.missileTarget is Player)
        {
            (track.missileTarget as Player).RemoveMissileAim();
 
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.space);
        }
        if (hero != null && hero.networkView.isOwner)
        {
            track.TargetHit();
        }
        StartCoroutine(explode());
        if (hero != null)
        {
            String strEffectName = "MissileSuperHitEffect";
            float defence = hero.heroAttr.GetPropDefenceByAddtion(missileAttackValue, PropType.Unique);
            // An attack value and ratio of 0 carry only the owner; the effect's strength comes
            // from the defence value derived from missileAttackValue.
            AttackSt attackSt = new AttackSt(0, 0, track.missileOwner);
            PropEffect propEffect = hero.setPropEffect(strEffectName, new object[] { attackSt, defence });
            PlaySound(hero);
            
            //吸取战斗鸟生物能
            if (propEffect != null)
            {
                String thingName = "Client/Props/PropEffect/StealEnegy";
                String thingNameServer = "Server/Props/StealEnegy";
                BitStream stream = new BitStream(true);
                // Written in the order StealEnergyTrack.OnNetworkInst reads it: owner view ID,
                // then energy.
                stream.Write(track.missileOwner.networkView.viewID);
                stream.Write(hero.Energy);
                if (SparkNetwork.isServer)
                {
                    // The pickup spawns 2 units above the hit hero.
                    Vector3 pos = new Vector3(hero.transform.localPosition.x, hero.transform.localPosition.y+2, 0);
                    stealEnegyGo = Resources.Load<GameObject>(thingName).Clone();
                    stealEnegyGoID = hero.battleManager.serverBattleManger.ServerInstantiatePrefab(thingName, pos, this.networkView.viewID, 10, stream);
                    StealEnergyTrack energyTrack = stealEnegyGo.GetComponent<StealEnergyTrack>();
                    energyTrack.owner = this.track.missileOwner;
                    energyTrack.maxEnegy = hero.Energy;
                }
                else //Client
                {
                    Vector3 pos = new Vector3(hero.transform.localPosition.x, hero.transform.localPosition.y + 2, 0);
                    stealEnegyGo = RMDEMO_Client.Instance.prefabInstantiate(thingName, thingNameServer, pos, this.networkView.viewID, null, 10, stream);
                    StealEnergyTrack energyTrack = stealEnegyGo.GetComponent<StealEnergyTrack>();
                    energyTrack.owner = this.track.missileOwner;
                    energyTrack.maxEnegy = hero.Energy;
                }
            }
        }
    }
    protected override IEnumerator explode()
    {
        cachedRigidBody2D.velocity = Vector3.zero;
        GameObject view = cachedGameObject.FindChild("view");
        if (view != null)
        {
            view.SetActive(false);
        }
        yield return null;
        DestroyMissile();
    }
}
