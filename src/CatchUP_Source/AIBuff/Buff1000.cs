/*
 * Ties a max-speed boost to holding a pick-type prop. It observes prop pick-up and prop-use
 * notifications from its owner. Picking up prop 1000 while CurrentProp holds no pick prop spawns a
 * speed effect, multiplies max speed by 1 + addValuePer and scales the current velocity. Using the
 * last held pick prop restores max speed by the same factor. addValuePer stays 0.1 whatever value
 * initValues receives.
 */
using UnityEngine;

public class Buff1000 : BattleBuffBase
{
    protected Hero owner;
    protected float addValuePer = 0.1f;

    public override void addToHero(Hero hero)
    {
        owner = hero;
        NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerPickUpPropEvt");
        NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerUsePropEvt");
    }

    public override void initValues(float val)
    {
        addValuePer = 0.1f;
    }

    private void OnPlayerUsePropEvt(Notification e)
    {
        int index = (int) e.data;

        // index is the slot being used; the scan below skips it so that only other pick-type props
        // keep the boost alive.
        if (e.sender == owner && owner.CurrentProp[index].propType == EffectSourceType.pick)
        {
            bool flag = false;
            for (int i = 0; i < owner.CurrentProp.Length; i++)
            {
                if (i == index)
                {
                    continue;
                }
                if(owner.CurrentProp[i] != null && owner.CurrentProp[i].propType == EffectSourceType.pick)
                {
                    flag = true;
                }
            }
            if(!flag)
            {
                owner.restoreMaxSpeed(1+addValuePer);
            }
        }
    }

    private void OnPlayerPickUpPropEvt(Notification e)
    {
        SetPropData data = (SetPropData) e.data;

        if(e.sender == owner && data.propId == 1000)
        {
            bool flag = false;
            for (int i = 0; i < owner.CurrentProp.Length; i++)
            {
                if (owner.CurrentProp[i] != null && owner.CurrentProp[i].propType == EffectSourceType.pick)
                {
                    flag = true;
                }
            }

            if(!flag)
            {
                string imgpath = "Client/Character/Effect/fire_speedup";
                Transform parI = owner.currentView.ShieldHolder;
                // The server spawns the effect through the server battle manager, while a client
                // instantiates it itself under the owner's ShieldHolder.
                if(SparkNetwork.isServer)
                {
                    owner.battleManager.serverBattleManger.ServerInstantiatePrefab(imgpath, Vector3.zero, networkView.viewID, 1);
                }
                else
                {                
                    RMDEMO_Client.Instance.prefabInstantiate(imgpath, string.Empty, Vector3.zero, networkView.viewID, parI, 1);
                }

                owner.changeMaxSpeed(1+addValuePer);
                // Velocity is scaled as well so the boost takes effect at once, for example a
                // speed of 10 becomes 11.
                owner.cachedRigidBody2D.velocity *= (1 + addValuePer);
            }
        }
    }
}
