/*
 * Stacks an attack bonus each time a type-1 debuff effect is added to the owner, up to three
 * stacks. Each stack adds 0.1 to attackValueAdd[0] and is removed by CancelBuff five seconds
 * later. On clients a burst effect plays per stack, and a lasting effect exists while any stack is
 * active.
 */
using UnityEngine;

public class Buff1001 : BattleBuffBase
{
    protected Hero owner;
    protected float addValuePer = 0.1f;
    protected int currentBuffLevel = 0;
    GameObject heroEffect;

    public override void addToHero(Hero hero)
    {
        owner = hero;
        SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
    }

    public override void initValues(float val)
    {
        addValuePer = 0.1f;
    }

    public void onEffectAdd(SparkEvent e)
    {
        DebuffEffectData debuff = (DebuffEffectData)e.arg;
        if(debuff.owner == owner && debuff.debuffType == 1 && currentBuffLevel < 3)
        {
            owner.heroAttr.attackValueAdd[0] += addValuePer;
            currentBuffLevel++;
            // Each stack schedules its own CancelBuff, so stacks expire one by one in the order
            // they were gained.
            Invoke("CancelBuff", 5);

            if (!SparkNetwork.isServer)
            {
                string imgpath = "Client/Character/Effect/fire_atkup";
                Transform parI = owner.currentView.ShieldHolder;
                GameObject go = Resources.Load<GameObject>(imgpath).Clone();
                go.setParent(parI, 1f);
                if (currentBuffLevel == 1)
                {
                    imgpath = "Client/Character/Effect/fire_atkup2";
                    heroEffect = Resources.Load<GameObject>(imgpath).Clone();
                    heroEffect.setParent(parI, 1f);
                }
            }
        }
    }

    protected void CancelBuff()
    {
        // Level 1 here means the last stack is being removed, so the lasting effect created with
        // the first stack is destroyed.
        if (currentBuffLevel == 1)
        {
            Destroy(heroEffect);
        }
        currentBuffLevel--;
        owner.heroAttr.attackValueAdd[0] -= addValuePer;
    }
}
