/*
 * Extends the missile mech with a charged skill that spawns a timed hit area under SkillHolder.
 * Init sets the owner's PetEnergy and refills it every 0.1 s. UsePetSkill spawns the skill and
 * empties PetEnergy, and PetDestroy empties it as well.
 */
using Spark;
using UnityEngine;

public class Machine2 : Machine1
{
	public Transform SkillHolder;

	/// <summary>
	/// Seconds to refill from empty: each 0.1 s tick adds MAX_ENERGY * 0.1 / 4, a fortieth of
	/// MAX_ENERGY, so 40 ticks or 4 s.
	/// </summary>
	private float skillCoolDownTime = 4f;

	public override void init(Hero owner, float speedRatio)
	{
		base.init(owner, speedRatio);
		owner.PetEnergy = 100f;
		// Unity calls the method by its name string, so renaming AddPetSkillEnergy silently stops
		// the refill.
		InvokeRepeating("AddPetSkillEnergy", 0f, 0.1f);
	}

	private void AddPetSkillEnergy()
	{
		float energyPerTick = Hero.MAX_ENERGY * 0.1f / skillCoolDownTime;
		this.owner.PetEnergy += energyPerTick;
	}

	public override void UsePetSkill()
	{
		if (anim != null)
		{
			anim.Play("attack");
		}
		string skillPrefab = "Client/Pet/skill/mecha2skill";
		string serverPrefab = "Server/Pet/skill/mecha2skill";
		uLink.BitStream bitStream = new uLink.BitStream(true);
		// The owner's view ID is the only field; MechaSkill2.OnNetworkInst reads it back to find
		// skillOwner.
		bitStream.Write(this.owner.networkView.viewID);
		if (SparkNetwork.isServer && this.owner is AI)
		{
			// The server asks clients to create the client prefab and keeps the returned ID in
			// ServerGoID, so MechaSkill2 can later remove that copy through serverDestroyGO.
			int emitterId = this.owner.battleManager.serverBattleManger.ServerInstantiatePrefab(skillPrefab, Vector3.zero, this.owner.networkView.viewID, 8, bitStream);
			GameObject gameObject = Resources.Load<GameObject>(serverPrefab).Clone();
			gameObject.setParent(SkillHolder);
			MechaSkill2 component = gameObject.GetComponent<MechaSkill2>();
			component.ServerGoID = emitterId;
			component.skillOwner = this.owner;
		}
		else
		{
			GameObject gameObject2 = RMDEMO_Client.Instance.prefabInstantiate(skillPrefab, serverPrefab, Vector3.zero, this.owner.networkView.viewID, SkillHolder, 8, bitStream);
			gameObject2.GetComponent<MechaSkill2>().skillOwner = this.owner;
		}
		this.owner.PetEnergy = 0f;
	}

	protected override void PetDestroy()
	{
		base.PetDestroy();
		this.owner.PetEnergy = 0f;
	}
}
