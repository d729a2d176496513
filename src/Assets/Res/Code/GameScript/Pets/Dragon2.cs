/*
 * Second dragon tier that adds an energy-charged skill on top of the inherited ground-pound.
 * Energy refills from 0 to 100 in about 5 seconds. Using the skill suspends the owner in the air
 * with no gravity and no control, spawns a networked effect under skillHolder and broadcasts a
 * "useSkill" animation. The skill ends after 2 s, or sooner once FixedUpdate sees the owner
 * climbing or grounded. SkillFinish then restores gravity and control, destroys the effect and
 * calls OnAirJump so the fall that follows ends in a ground-pound.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Dragon2 : Dragon1
{
    public Transform skillHolder;
    bool checkClimb = false;

    /// <summary>
    /// skillId is the server-side handle and skillGo the client object; DestroyEffect uses
    /// whichever one matches the side it runs on.
    /// </summary>
    int skillId;
    GameObject skillGo;

    float skillCoolDownTime = 5;

    public override void init(Hero owner,float speedRatio)
    {
    	base.init(owner, speedRatio);
        owner.PetEnergy = 100;
        InvokeRepeating("AddPetSkillEnergy", 0, 0.1f);
    }

    void AddPetSkillEnergy()
    {
        float maxEngergy = 100;
        // Each 0.1 s tick adds 100 * 0.1 / 5 = 2 energy, so an empty bar fills in 50 ticks, about
        // 5 s.
        float cur = maxEngergy * 0.1f / skillCoolDownTime;
        owner.PetEnergy += cur;
    }

    public override void UsePetSkill()
    {
        StartCoroutine(UseSkill());
    }

    IEnumerator UseSkill()
    {
        // A grounded non-AI owner cannot start the skill. A grounded AI jumps first and waits 0.2
        // s so the skill begins in the air.
        if (owner.IsOnGround)
        {
            if (!(owner is AI))
                yield break;

            owner.doJump();
            yield return new WaitForSeconds(0.2f);
        }

        // Gravity is turned off and vertical velocity is dropped while horizontal speed is kept,
        // so the owner hovers at its current height.
        owner.cachedRigidBody2D.gravityScale = 0;
        owner.cachedRigidBody2D.velocity = owner.cachedRigidBody2D.velocity.x * Vector2.right;
        owner.Controllable = false;

        owner.animationBroadcaster.SetAnimationBool(cachedGameObject.name, anim, "useSkill", true);

        // Timed fallback end; FixedUpdate cancels this and ends the skill early on a climb or
        // landing.
        Invoke("SkillFinish", 2);

        SpawnEffect();

        checkClimb = true;

        owner.PetEnergy = 0;
    }

    void SkillFinish()
    {
        checkClimb = false;
        owner.cachedRigidBody2D.gravityScale = owner.InitGravityScale;
        owner.Controllable = true;
        owner.animationBroadcaster.SetAnimationBool(cachedGameObject.name, anim, "useSkill", false);

        DestroyEffect();

        // Re-arms the landing check so the drop after the skill triggers a ground-pound.
        OnAirJump();
    }

    void SpawnEffect()
    {
        string effectPath = "Client/Pet/skill/Dragon2Skill";
        string serverEffectPath = "Server/Pet/skill/Dragon2Skill";

        uLink.BitStream stream = new uLink.BitStream(true);
        stream.Write(owner.networkView.viewID);

        // A server-run AI spawns the effect for clients and also keeps a local server copy under
        // skillHolder. Every other case goes through the client instantiation helper.
        if (SparkNetwork.isServer && owner is AI)
        {
            skillId = owner.battleManager.serverBattleManger.ServerInstantiatePrefab(effectPath, Vector3.zero, owner.networkView.viewID, (int)OptType.PET_SKILL, stream);
            var goo = Resources.Load<GameObject>(serverEffectPath).Clone();
            goo.setParent(skillHolder);
            DragonSkill2 sk = goo.GetComponent<DragonSkill2>();
            sk.skillOwner = owner;
        }
        else
        {
            skillGo = RMDEMO_Client.Instance.prefabInstantiate(effectPath, serverEffectPath, Vector3.zero, owner.networkView.viewID, skillHolder, (int)OptType.PET_SKILL, stream);
            DragonSkill2 sk = skillGo.GetComponent<DragonSkill2>();
            sk.skillOwner = owner;
        }
    }

    void DestroyEffect()
    {
        if (SparkNetwork.isServer)
        {
            owner.battleManager.serverBattleManger.serverDestroyGO(skillId);
        }
        else
        {
            RMDEMO_Client.Instance.destroyNetworkGO(skillGo);
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (checkClimb)
        {
            if (owner.Climbing || owner.IsOnGround)
            {
                // Cancelling the pending timed call keeps SkillFinish from running a second time.
                CancelInvoke("SkillFinish");
                SkillFinish();
                checkClimb = false;
            }
        }
    }

    protected override void PetDestroy()
    {
        base.PetDestroy();
        owner.PetEnergy = 0;
        owner.cachedRigidBody2D.gravityScale = owner.InitGravityScale;
        owner.Controllable = true;
    }
}
