/*
 * Gives the hero on this GameObject a timed speed boost and a shield prefab. The shield is spawned
 * by the server battle manager on the server, or by the client instantiator otherwise. init scales
 * speed by 1.5 and schedules DestroyMe. onRemoveEffect undoes the max-speed change, drops this
 * effect from the hero's list and destroys whichever shield was created. Finish and transfer-door
 * effects block it, and it does not stack with itself.
 */
using UnityEngine;

/// <summary>
/// 紫色护盾效果，碰到角色时可加速
/// </summary>
public class Shield2SpeedUp : PropEffect
{
    private GameObject effect;
    /// <summary>
    /// -1 means no server-side shield exists, so onRemoveEffect skips the server destroy.
    /// </summary>
    private int effectId = -1;

    public Shield2SpeedUp()
        : base()
    { }

    public override void init(params object[] ps)
    {
        //加速
        float speedScale = 1.5f;
        Hero hero = GetComponent<Hero>();
        Vector2 vel = hero.cachedRigidBody2D.velocity;
        // Only x is scaled, so (4, 2) becomes (6, 2).
        hero.cachedRigidBody2D.velocity = new Vector2(vel.x * speedScale, vel.y);
        hero.changeMaxSpeed(speedScale);

        //生成护盾预制件
        Transform holder = GetComponent<Hero>().currentView.ShieldHolder;
        string path = "Client/Props/PropEffect/ShieldEffect2";
        if (SparkNetwork.isServer)
        {
            effectId = hero.battleManager.serverBattleManger.ServerInstantiatePrefab(path, Vector3.zero, networkView.viewID,
                                                               (int)PrefabTag.Collider);
        }
        else
        {
            effect = RMDEMO_Client.Instance.prefabInstantiate(path, string.Empty, Vector3.zero, networkView.viewID, holder, (int)PrefabTag.Collider);
        }

        //定时销毁时间
        float time = ps.Length > 0 ? (float)ps[0] : 1.0f;
        Invoke("DestroyMe", time);
    }

    protected override void onRemoveEffect()
    {
        //恢复速度
        Hero hero = GetComponent<Hero>();
        // Uses the same 1.5 factor as init so the two calls pair up.
        hero.restoreMaxSpeed(1.5f);

        //移除护盾
        hero.CurrentPropEffect.Remove(this);
        if (effect != null)
        {
            RMDEMO_Client.Instance.destroyNetworkGO(effect);
        }
        if (effectId != -1)
        {
            hero.battleManager.serverBattleManger.serverDestroyGO(effectId);
        }
    }

    //该效果不与实体对象效果同时作用，例如终点标志
    public override bool canApplyWith(PropEffect otherEffect)
    {
        if (otherEffect is FinishEffect)
        {
            return false;
        }
        if (otherEffect is ChansferDoorEffect)
        {
            return false;
        }
        return true;
    }

    //同时只有一个生效
    public override bool canStackWith(PropEffect otherEffect)
    {
        if (otherEffect is Shield2SpeedUp)
        {
            return false;
        }
        return true;
    }

    public override PropEffectType EffectType
    {
        get
        {
            return PropEffectType.Buff;
        }
    }
}
