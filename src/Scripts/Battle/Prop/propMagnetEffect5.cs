/*
 * Lasts three seconds from Awake, and Reset restarts that window from the moment it is called.
 * While the component exists, each prop-steal event sent by the owner passes the stolen prop id to
 * owner.trySetProp.
 */
using UnityEngine;

/// <summary>
/// 磁铁5 的使用者: 使用后一段时间里, 从对手那里吸走的道具 (MagnetEffect5 -> Hero.NetWorkNotifyPropSteeled) 归自己;
/// 持续中再用一次重新计时 (Reset)。
/// </summary>
public class propMagnetEffect5 : SparkBehaviour
{
	private const float DURATION = 3f;

	private Hero owner;

	void Awake()
	{
		owner = GetComponent<Hero>();
		SparkNotification.Instance.AddListener(this, Hero.EVENT_PROP_STEEL);
		Invoke("DestroyMe", DURATION);
	}

	public void Reset()
	{
		CancelInvoke("DestroyMe");
		Invoke("DestroyMe", DURATION);
	}

	public void onPropSteel(SparkEvent e)
	{
		// Events sent by other heroes are ignored; e.arg must hold a boxed int, or the cast
		// throws.
		if ((e.sender as Hero) == owner)
		{
			owner.trySetProp((int)e.arg);
		}
	}
}
