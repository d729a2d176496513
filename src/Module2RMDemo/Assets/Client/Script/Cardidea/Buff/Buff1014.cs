/*
 * When the owner uses a prop, grants a percentage of stamina through addStaPercent. On clients
 * only, it also shows a recovery effect for one second. Prop-use notifications sent by other
 * heroes are ignored.
 */
using UnityEngine;
using System.Collections;

public class Buff1014 : BattleBuffBase
{
    protected Hero owner;
    private float addPercent = 0;

    private GameObject recoverEffet;



    public override void addToHero(Hero hero)
    {
        owner = hero;
        NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerUsePropEvt");

    }


    private void OnPlayerUsePropEvt(Notification e)
    {
        Hero player = (Hero)e.sender;
        if (player == owner)
        {
            if (!SparkNetwork.isServer)
            {
                StartCoroutine(PlayeEffect());
            }
            owner.addStaPercent(addPercent);
        }
    }

    public override void initValues(float val)
    {
        // val 15 becomes 0.15 and replaces any earlier value.
        addPercent = val * 0.01f;
    }


    private IEnumerator PlayeEffect()
    {
        // The effect is cloned and parented under ShieldHolder the first time only, then reused by
        // toggling it active.
        if (recoverEffet == null)
        {
            recoverEffet = Resources.Load<GameObject>("Client/Character/Effect/HeroNWaterRecover").Clone();
            recoverEffet.setParent(owner.currentView.ShieldHolder, 1);
        }
        recoverEffet.SetActive(true);
        yield return new WaitForSeconds(1);
        recoverEffet.SetActive(false);
    }
}
