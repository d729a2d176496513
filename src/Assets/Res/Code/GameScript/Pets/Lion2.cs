/*
 * Golden lion that adds a 5-second energy skill to the base lion. Energy refills by 2 every 0.1 s
 * tick. Using the skill plays the "skill" animation, spawns a networked effect under SkillHolder
 * and empties the energy. For a local player it also plays a roar. PetDestroy also zeroes the
 * energy.
 */
using UnityEngine;

// 金狮坐骑
public class Lion2 : Lion1
{
    public Transform SkillHolder;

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
        // 100 * 0.1 / 5 = 2 energy per tick, so a full refill takes about 5 s.
        float cur = maxEngergy * 0.1f / skillCoolDownTime;
        owner.PetEnergy += cur;
    }

    public override void UsePetSkill()
    {
        if (anim != null)
        {
            anim.Play("skill");
        }

        string effectPath = "Client/Pet/skill/lion2skill";
        string serverEffectPath = "Server/Pet/skill/lion2skill";

        uLink.BitStream stream = new uLink.BitStream(true);
        stream.Write(owner.networkView.viewID);

        // A server-run AI spawns the networked effect and also a local server copy, giving that
        // copy the returned network ID. Every other case instantiates through the client helper.
        if (SparkNetwork.isServer && owner is AI)
        {
            int serverGoId = owner.battleManager.serverBattleManger.ServerInstantiatePrefab(effectPath, Vector3.zero, owner.networkView.viewID, (int)OptType.PET_SKILL, stream);
            var goo = Resources.Load<GameObject>(serverEffectPath).Clone();
            goo.setParent(SkillHolder);
            var sk = goo.GetComponent<LionSkill2>();
            sk.skillOwner = owner;
            sk.ServerGoID = serverGoId;
        }
        else
        {
            var effectGo = RMDEMO_Client.Instance.prefabInstantiate(effectPath, serverEffectPath, Vector3.zero, owner.networkView.viewID, SkillHolder, (int)OptType.PET_SKILL, stream);
            effectGo.GetComponent<LionSkill2>().skillOwner = owner;
        }

        owner.PetEnergy = 0;

        if (owner is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.lionroar);
        }
    }

    protected override void PetDestroy()
    {
        base.PetDestroy();
        owner.PetEnergy = 0;
    }
}
