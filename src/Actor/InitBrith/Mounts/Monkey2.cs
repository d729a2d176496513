/*
 * Gives the owner a monkey mount whose charged skill throws a banana object from the Banana
 * position. PetEnergy is set on init and refills every 0.1 s. UseSkill waits for the skill
 * animation to end before spawning and empties PetEnergy only after the spawn. PetDestroy also
 * empties it.
 */
using System.Collections;
using Spark;
using UnityEngine;

public class Monkey2 : Mount
{
	public GameObject Banana;

	/// <summary>
	/// Refill period: each 0.1 s tick adds a fiftieth of MAX_ENERGY, so going from empty to full
	/// takes 50 ticks or 5 s.
	/// </summary>
	private float skillCoolDownTime = 5f;

	public override void init(Hero owner, float speedRatio)
	{
		base.init(owner, speedRatio);
		owner.PetEnergy = 100f;
		InvokeRepeating("AddPetSkillEnergy", 0f, 0.1f);
	}

	private void AddPetSkillEnergy()
	{
		float energyPerTick = Hero.MAX_ENERGY * 0.1f / skillCoolDownTime;
		this.owner.PetEnergy += energyPerTick;
	}

	public override void UsePetSkill()
	{
		StartCoroutine(UseSkill());
	}

	private IEnumerator UseSkill()
	{
		string skillPrefab = "Client/Pet/skill/banana";
		string serverPrefab = "Server/Pet/skill/banana";
		if (anim != null)
		{
			anim.Play("skill");
			// Without an animator the spawn happens at once.
			yield return new WaitForAnimation(anim);
		}
		uLink.BitStream stream = null;
		// A stream with the owner's view ID is built only on the server or in PVP; in PVE it stays
		// null and is passed as null.
		if (SparkNetwork.isServer || !SparkSingleton<ClientBattleManager>.Instance.IsPVE)
		{
			stream = new uLink.BitStream(true);
			stream.Write(this.owner.networkView.viewID);
		}
		GameObject skillGo;
		if (SparkNetwork.isServer)
		{
			// The server keeps its own copy from the server prefab and tells clients to create the
			// client prefab at the same position.
			skillGo = Resources.Load<GameObject>(serverPrefab).Clone(Banana.transform.position, Quaternion.identity);
			this.owner.battleManager.serverBattleManger.ServerInstantiatePrefab(skillPrefab, Banana.transform.position, this.owner.networkView.viewID, 10, stream);
		}
		else
		{
			skillGo = RMDEMO_Client.Instance.prefabInstantiate(skillPrefab, serverPrefab, Banana.transform.position, this.owner.networkView.viewID, null, 10, stream);
		}
		skillGo.GetComponent<MonkeySkill2>().owner = this.owner;
		this.owner.PetEnergy = 0f;
	}

	protected override void PetDestroy()
	{
		base.PetDestroy();
		this.owner.PetEnergy = 0f;
	}
}
