/*
 * Magnet effect that, after the base magnet init, drains 0.1 energy from the hero. On clients it
 * shows a lostEnergy prefab under ShieldHolder, which is destroyed on removal.
 */
using UnityEngine;

/// <summary>
/// 磁铁效果四，消耗一定能量
/// </summary>
public class MagnetEffect4 : MagnetEffect1
{
    private GameObject lostEnergy;
    public override void init(params object[] ps)
    {
        base.init(ps);
        Hero hero = this.GetComponent<Hero>();
        // Runs even when the base init returned early for a black-man target.
        hero.reduceEnergy(0.1f);
        if (!SparkNetwork.isServer)
        {
            lostEnergy = RMDEMO_Client.Instance.prefabInstantiate("Client/Props/Magnet/lostEnergy", string.Empty, Vector3.zero, hero.networkView.viewID, hero.currentView.ShieldHolder,1);

        }
    }
    protected override void onRemoveEffect()
    {
        base.onRemoveEffect();
        if (!SparkNetwork.isServer)
        {
            RMDEMO_Client.Instance.destroyNetworkGO(lostEnergy);
        }
    }
}
