/*
 * Two components for a robot prop that sits somewhere under a hero. SpeedUp walks up the parent
 * chain to the first Hero and watches that object's Rigidbody2D, showing a child named Head while
 * it runs fast. SpeedUpPush gives each hero it touches a single stumble effect, on clients only.
 */
using System;
 
using System.Collections.Generic;
 
 
using UnityEngine;
 
using uLink;
 
 
public class SpeedUp : SparkBehaviour
{
 
    Rigidbody2D monitorRB;
    GameObject head;
 
    protected void Start()
    {
        Transform tmpTran = cachedTransform.parent;
        while (tmpTran != null && tmpTran.GetComponent<Hero>() == null)
        {
            tmpTran = tmpTran.parent;
        }
 
        if (tmpTran != null)
        {
            monitorRB = tmpTran.GetComponent<Rigidbody2D>();
        }
 
        head = cachedGameObject.FindChild("Head");
    }
 
    protected void FixedUpdate()
    {
        // The gap between 9 and 8.5 keeps Head from flickering; at 8.8 it keeps whatever state it
        // already has.
        if (monitorRB.velocity.x > 9f && !head.activeSelf)
        {
            head.SetActive(true);
        }
        else if (monitorRB.velocity.x <= 8.5f && head.activeSelf)
        {
            head.SetActive(false);
        }
    }
}
 
public class SpeedUpPush : SparkBehaviour
{
    private List<Hero> pushedHeros = new List<Hero>();
 
    protected void Start()
    {
        Transform tmpTran = cachedTransform.parent;
        while (tmpTran != null && tmpTran.GetComponent<Hero>() == null)
        {
            tmpTran = tmpTran.parent;
        }
 
        if (tmpTran != null)
        {
        }
    }
 
    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = (other.GetComponent<Hero>() as Hero);
        // The server never applies the push; only clients do.
        if (hero == null || SparkNetwork.isServer)
        {
            return;
        }
 
 
        if (SparkSingleton<ClientBattleManager>.Instance.IsPVE)
        {
            // pushedHeros is never cleared, so each hero is pushed at most once for the life of
            // this component.
            if (!pushedHeros.Contains(hero))
            {
                SetStumbleEffect(hero);
            }
        }
        else if (hero.networkView.isOwner)
        {
            //PVP
            if (!pushedHeros.Contains(hero))
            {
                SetStumbleEffect(hero);
            }
        }
    }
 
    void SetStumbleEffect(Hero hero)
    {
        pushedHeros.Add(hero);
        hero.setPropEffect("SpeedUp2PushEffect", new object[] { null, 1f });
    }
}
