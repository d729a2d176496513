/*
 * After trigger start, a Player or AI owner gets a repeating speed burst every addTime seconds.
 * SpeedUp multiplies max speed by 1.75, spawns a dash effect, notifies a Player owner, and
 * schedules SpeedClose 5 seconds later to reverse each of these steps. Other hero types never
 * start the cycle.
 */
using UnityEngine;

public class Buff108 : BattleBuffBase
{
    private float addTime = 0;

    private Hero owner;
    protected GameObject effect;

    private GameObject heroEffect;
	
	protected string serverPrefab = string.Empty;
    protected string clientPrefab = "Client/Props/dash1";
	
	private float speedAdd = 0.75f;
	
	private int effectId = -1;

    public override void addToHero(Hero hero)
    {
        owner = hero;
        SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
    }

    public override void initValues(float val)
    {
        addTime = val;
        // The 5-second minimum matches the 5-second burst, so a new burst does not start before
        // the previous close is due; val 3 becomes 5.
        if (addTime <= 5)
        {
            addTime = 5;
        }
    }

    public void onPlayerTriggerStart()
    {
        if (owner is Player || owner is AI)
        {
            InvokeRepeating("SpeedUp", addTime, addTime);

        }
    }

    private void SpeedUp()
    {
        owner.changeMaxSpeed(1 + speedAdd);
        if (SparkNetwork.isServer)
        {
           // The server keeps only the returned id and the client keeps the GameObject, and
           // SpeedClose destroys whichever one matches the side.
           effectId= owner.battleManager.serverBattleManger.ServerInstantiatePrefab(clientPrefab, Vector3.zero, networkView.viewID, 2);
        }
        else
        {
            effect= RMDEMO_Client.Instance.prefabInstantiate(clientPrefab, serverPrefab, Vector3.zero, networkView.viewID, owner.currentView.SpeedHolder, 2);
        }

        if (owner is Player)
        {
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnSpeedUpEffectAdded],true);
        }
        Invoke("SpeedClose", 5);
    }

    private void SpeedClose()
    {
        // Restores using the same 1.75 factor applied in SpeedUp.
        owner.restoreMaxSpeed(1 + speedAdd);
        if (SparkNetwork.isServer)
        {
            owner.battleManager.serverBattleManger.serverDestroyGO(effectId);
        }
        else
        {
            RMDEMO_Client.Instance.destroyNetworkGO(effect);
        }
        if (owner is Player)
        {
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnSpeedUpEffectAdded],false);
        }
    }
}
