/*
 * A trap object that rises at launch and schedules DestroyObject after 15 seconds. Touching ground
 * plays its "trap" animation. A hero other than the owner that touches it gets MonkeySkillEffect2,
 * at most once per hero, and the trap then bounces up and plays "fly". The server applies the
 * effect only to AI heroes, while a client applies it in PVE or to the hero it owns. The owner
 * arrives through the network instantiation stream.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonkeySkill2 : SparkBehaviour, INetworkInstantiatedCallback
{
    public Hero owner { get; set; }
	public Animator anim;
    /// <summary>
    /// Heroes already hit. It keeps one trap from applying its effect twice to the same hero.
    /// </summary>
    private List<Hero> colliderHeros = new List<Hero>();

	void Start () 
    {
        GetComponent<Rigidbody2D>().velocity = new Vector2(0, 6);
        Invoke("DestroyObject",15f);
	}

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Ground")
        {
            if(anim != null)
            {
                anim.Play("trap");
            }
            return;
        }
        Hero hero = other.GetComponent<Hero>();
        // Ground contacts return above, so only non-owner heroes not yet in the list reach this
        // point.
        if (hero != null && hero != owner && !colliderHeros.Contains(hero))
        {
            if (SparkNetwork.isServer)
            {
                //如果是Ai再冻结，因为玩家冻结会受免死状态影响
                if (hero is AI)
                {
                    hero.setPropEffect("MonkeySkillEffect2", owner);
                    colliderHeros.Add(hero);
                    BananaFly();
                }
            }
            else
            {
                if (SparkSingleton<ClientBattleManager>.Instance.IsPVE || hero.networkView.isOwner)
                {
                    hero.setPropEffect("MonkeySkillEffect2", owner);
                    colliderHeros.Add(hero);
                    BananaFly();
                }
            }
        }
    }

    void BananaFly()
    {
        cachedRigidBody2D.velocity = new Vector2(0, 5);
        if(anim != null)
        {
            anim.Play("fly");
        }
    }


    public void OnNetworkInst(uLink.BitStream ps)//被客户端实例化 之后 触发
    {
        initByStream(ps);
    }
    void initByStream(uLink.BitStream stream)
    {
        // The owner's view ID is the first value in the stream, so the instantiating side must
        // write it first.
        uLink.NetworkViewID ownerViewID = stream.Read<uLink.NetworkViewID>();
        owner = this.GetComponentByViewID<Hero>(ownerViewID);
    }
}
