/*
 * Base for all mounts: it boosts the owner's speed, drains owner Energy over time and dismounts
 * when Energy reaches zero. Init records the owner, scales speed, starts the drain and announces
 * the pet. When the drain ends, DestroyPet runs the crash box, dismounts, restores speed and
 * destroys this object. OnDestroy then calls PetDestroy, which subclasses extend to undo their own
 * changes.
 */
using System.Collections;
using System.Collections.Generic;
using Spark;
using UnityEngine;

public class Mount : SparkBehaviour
{
	public const float LEAST_MOUNT_ENERGY = 0.5f;

	public const float COST_ENERGY_EACH_MOUNT = 0.25f;

	internal Hero owner;

	/// <summary>
	/// Seconds between one-point Energy drains, set in init.
	/// </summary>
	private float repeatTime;

	/// <summary>
	/// Kept so DestroyPet can undo exactly the speed ratio that init applied.
	/// </summary>
	private float speedRation;

	protected Animator anim;

	public BreakCrashBox breakCrashBox;

	public virtual void init(Hero owner, float speedRatio)
	{
		this.owner = owner;
		speedRation = speedRatio;
		breakCrashBox.cachedGameObject.SetActive(true);
		// Example: COST_ENERGY_EACH_MOUNT 0.25 and reduceMountEnergy 0 give num 0.25; with
		// maxEnergy 100 and petDurationTime 15, repeatTime is 15 / 75 = 0.2 s, so 75 points drain
		// in 15 s.
		float num = COST_ENERGY_EACH_MOUNT * (1f - owner.heroAttr.reduceMountEnergy);
		repeatTime = owner.heroAttr.petDurationTime / (owner.maxEnergy * (1f - num));
		StartCoroutine(HPTick());
		owner.changeBasePower(speedRatio);
		// The current velocity is scaled as well, so the boost applies at once instead of waiting
		// for the next velocity change.
		owner.cachedRigidBody2D.velocity *= speedRatio;
		anim = GetComponentInChildren<Animator>();
		// owner.mountCom is set here, so subclasses that call base.init first can rely on it.
		owner.mountCom = this;
		this.postNotification(ClientBattleManager.Evt2String[EvtType.OnPetAdded], owner.heroAttr.GetPetView());
		owner.SetPropEffectIcon(0, true, true);
		// Only a Player owner with extra mount time sees the text, which shows the added seconds.
		if (owner.heroAttr.petTiemAddAbs > 0f && owner is Player)
		{
			string text = string.Format("坐骑时间  +{0}秒", owner.heroAttr.petTiemAddAbs);
			this.PostEvent(EvtType.OnBuffEffectAddText, ClientBattleManager.Evt2String[EvtType.OnBuffEffectAddText], text);
		}
	}

	private IEnumerator HPTick()
	{
		while (owner.Energy > 0f)
		{
			owner.Energy -= 1f;
			yield return new WaitForSeconds(repeatTime);
		}
		// Only the client that owns the hero plays the run animation; the server and remote copies
		// skip it.
		if (this.owner.networkView.isOwner && !SparkNetwork.isServer)
		{
			this.owner.animationBroadcaster.playAnimation("ViewHolder", this.owner.playerAnimator, "run");
		}
		yield return StartCoroutine(DestroyPet());
	}

	public virtual void UsePetSkill()
	{
	}

	public virtual void EnablePetAttack()
	{
	}

	public IEnumerator DestroyPet()
	{
		breakCrashBox.beginDestroy();
		yield return new WaitForSeconds(0.2f);
		// Speed is restored only after the dismount coroutine finishes.
		yield return owner.StartCoroutine(owner.dismount());
		owner.restoreBasePower(speedRation);
		owner.SetPropEffectIcon(0, true, false);
		DestroyObject();
	}

	private void OnDestroy()
	{
		try
		{
			// An owner of null means init never ran, so there is nothing to undo.
			if (owner != null)
			{
				PetDestroy();
			}
		}
		catch (System.Exception ex)
		{
			// Errors from PetDestroy are logged here rather than thrown, and the rest of that
			// subclass's cleanup is skipped.
			Spark.SparkLog.Log(ex.Message);
		}
	}

	protected virtual void PetDestroy()
	{
		this.postNotification(ClientBattleManager.Evt2String[EvtType.OnPetRemoved], owner.heroAttr.GetPetView());
	}
}
