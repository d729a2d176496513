/*
 * Magnet effect that may steal a prop. After the base init it finds the target's first held prop.
 * On a successful roll it removes the prop from the target and notifies the attacker with the prop
 * id. Clients then show a getProp or lostProp prefab under WandHolder, destroyed on removal.
 */
using UnityEngine;
/// <summary>
/// 磁铁吸走道具
/// </summary>
public class MagnetEffect5 : MagnetEffect1
{
    private const int STEEL_RATION = 10; //百分之十概率偷道具
    GameObject steelEffect;
    public override void init(params object[] ps)
    {
        base.init(ps);
        AttackSt attackSt = (AttackSt)ps[0];
        Hero attacker = attackSt.owner;
        Hero target = this.GetComponent<Hero>();
        bool IsSteelSuc = false;
        int beStealedPropIndex = -1;
        int beStealedPropId = -1;
        // Takes the lowest non-null slot. With no props the index stays -1 and no steal happens.
        for (int i = 0; i < target.CurrentProp.Length; i++)
        {
            if (target.CurrentProp[i] != null)
            {
                beStealedPropIndex = i;
                beStealedPropId = target.CurrentPropId[i];
                break;
            }
        }

        // Random.Range on ints excludes 100, so the roll is 0 to 99. Values 0 to 10 succeed: 11
        // chances in 100.
        if (beStealedPropIndex != -1 && Random.Range(0, 100) <= STEEL_RATION)
        {
            target.RemoveProp(beStealedPropIndex);
            attacker.NetWorkNotifyPropSteeled(beStealedPropId);
            IsSteelSuc = true;
        }
        if (!SparkNetwork.isServer)
        {
            if (IsSteelSuc)
            {
                steelEffect = RMDEMO_Client.Instance.prefabInstantiate("Client/Props/Magnet/getProp", string.Empty, Vector3.zero, target.networkView.viewID, target.WandHolder, 6);
            }
            else
            {
                steelEffect = RMDEMO_Client.Instance.prefabInstantiate("Client/Props/Magnet/lostProp", string.Empty, Vector3.zero, target.networkView.viewID, target.WandHolder, 6);
            }
        }
    }

    protected override void onRemoveEffect()
    {
        base.onRemoveEffect();
        if (!SparkNetwork.isServer)
        {
            RMDEMO_Client.Instance.destroyNetworkGO(steelEffect);
        }

    }
}
