/*
 * Listens for effect-add events and gives the owner energy with addEnergy(0.1, 1) for each event
 * that names it as owner, where the target did not die and carries MagnetEffect4.
 */
using UnityEngine;

/// <summary>
/// 磁铁4 的使用者: 每吸中一个对手 (对手身上加了 MagnetEffect4, 失去 10% 能量), 自己得到这些能量。
/// </summary>
public class propMagnetEffect4 : SparkBehaviour
{
	private const float STEAL_ENERGY = 0.1f;

	private Hero owner;

	void Awake()
	{
		owner = GetComponent<Hero>();
		SparkNotification.Instance.AddListener(this, Hero.EFFECT_ADD);
	}

	public void onEffectAdd(SparkEvent e)
	{
		DebuffEffectData data = (DebuffEffectData)e.arg;
		if (data.owner == owner && !data.isDie && data.target.GetComponent<MagnetEffect4>() != null)
		{
			owner.addEnergy(STEAL_ENERGY, 1);
		}
	}
}
