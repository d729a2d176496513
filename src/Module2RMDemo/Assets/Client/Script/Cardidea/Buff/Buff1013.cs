/*
 * Gives the owner a temporary shield when stamina falls below 30% of maximum. It spawns a shield
 * effect through the server or client path, lowers hitValueAdd[0] by 0.3 for 6 seconds, then waits
 * a 20-second cooldown. isCanTrigger blocks new triggers while a shield or cooldown is pending.
 * After the cooldown, FinishCooldown checks live stamina and re-arms at once if it is still low,
 * so the CancelShield and FinishCooldown cycle can repeat without a new notification.
 */
using UnityEngine;

public class Buff1013 : BattleBuffBase
{
    protected Hero owner;
    protected float addValuePer=-0.3f;
    protected bool isCanTrigger = true;
    public override void addToHero(Hero hero)
    {
        owner = hero;
         NotificationCenter.DefaultCenter().AddObserver(this, "OnStaValueChange");
    }

    public override void initValues(float val)
    {
        // Always reset to -0.3, whatever val is.
        addValuePer=-0.3f;
    }

    private void OnStaValueChange(Notification e)
    {
        StaChangeData data = (StaChangeData)e.data;
        // Example: 25 of 100 gives 0.25, which is below 0.3, so the shield fires unless a shield
        // or cooldown is pending.
        float per = data.currentSta / data.maxSta;
        
        if (per < 0.3f&&isCanTrigger==true)
        {
            string path = "Client/Character/Effect/dun_stone";
            Transform holder = owner.currentView.ShieldHolder;
            if (SparkNetwork.isServer)
            {
                owner.battleManager.serverBattleManger.ServerInstantiatePrefab(path, Vector3.zero, networkView.viewID, 1);
            }
            else
            {
                RMDEMO_Client.Instance.prefabInstantiate(path, string.Empty, Vector3.zero, networkView.viewID, holder, 1);
            }           
            owner.heroAttr.hitValueAdd[0] += addValuePer;
            Invoke("CancelShield", 6);
            isCanTrigger = false;
        }
    }

    private void CancelShield()
    {
        // Subtracting the same addValuePer undoes the earlier addition exactly, then the 20-second
        // cooldown begins.
        owner.heroAttr.hitValueAdd[0] -= addValuePer;
        Invoke("FinishCooldown", 20);
    }


    private void FinishCooldown()
    {
        isCanTrigger = true;

        // Uses current stamina here because no notification is needed to start the next shield.
        if (owner.Stamina < 0.3 * owner.maxStamina)
        {
            string path = "Client/Character/Effect/dun_stone";
            Transform holder = owner.currentView.ShieldHolder;
            if (SparkNetwork.isServer)
            {
                owner.battleManager.serverBattleManger.ServerInstantiatePrefab(path, Vector3.zero, networkView.viewID, 1);
            }
            else
            {
                RMDEMO_Client.Instance.prefabInstantiate(path, string.Empty, Vector3.zero, networkView.viewID, holder, 1);
            }
            owner.heroAttr.hitValueAdd[0] += addValuePer;
            Invoke("CancelShield", 6);
            isCanTrigger = false;
        }
    }
}
