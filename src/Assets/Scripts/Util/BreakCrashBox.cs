/*
 * Drives a breakable box attached to some holder. beginDestroy triples the collider size and shows
 * the break effect. BreakBoxBegin and BreakBoxEnd switch the holder's animation between "attack"
 * and "run". GetOwner finds the hero behind the box through a parent component chosen by
 * breakHolder.
 */
using UnityEngine;
using System.Collections;

public class BreakCrashBox : SparkBehaviour 
{
    public BreakHolder breakHolder;
	public Animator holderAnim;
    public Transform breakEffect;

    private bool isBeginBoxBreak = false;

	public void beginDestroy()
	{
		BoxCollider2D bc = GetComponent<BoxCollider2D> ();
		// Each call triples again. Example: a 1 by 1 box becomes 3 by 3, then 9 by 9.
		bc.size = bc.size * 3;
        if(breakEffect != null)
        {
            breakEffect.gameObject.SetActive(true);
        }
	}

	public void BreakBoxBegin()
	{
		if (holderAnim != null)
		{
            holderAnim.Play("attack");
            // The flag is set only when an animator exists, as is the reset in BreakBoxEnd.
            isBeginBoxBreak = true;
		}
	}

	public void BreakBoxEnd()
	{
        if (holderAnim != null)
        {
            isBeginBoxBreak = false;
            StartCoroutine(DelayPlayRun());
        }
	}

    IEnumerator DelayPlayRun()
    {
        yield return new WaitForSeconds(0.3f);
        // If BreakBoxBegin ran again within the 0.3 second wait, the flag is true again and "run"
        // is skipped, so the new "attack" is not cut off.
        if (!isBeginBoxBreak)
        {
            holderAnim.Play("run");
        }
    }

    public Hero GetOwner()
    {
        // Each case looks upward from this object. BlackMan returns the parent Hero itself, not an
        // owner field, and an unlisted value returns null.
        switch (breakHolder)
        {
            case BreakHolder.Robot:
                return cachedGameObject.GetComponentInParent<Robot>().owner;
            case BreakHolder.Pet:
                return cachedGameObject.GetComponentInParent<Mount>().owner;
            case BreakHolder.SnowBall:
                return cachedGameObject.GetComponentInParent<UniqueWater>().owner;
            case BreakHolder.BlackMan:
                return cachedGameObject.GetComponentInParent<Hero>();
            case BreakHolder.SnowBall_Queen:
                return cachedGameObject.GetComponentInParent<SnowBallQueen>().owner;
            default:
                return null;
        }
    }

    public enum BreakHolder
    {
        /// <summary>
        /// Values start at 1, so a default of 0 matches no case and GetOwner returns null.
        /// </summary>
        Pet = 1, Robot = 2, SnowBall = 3, BlackMan = 4, SnowBall_Queen = 5
    }
}

/// <summary>
/// Data for a box crash: the hero involved and the kind of break.
/// </summary>
public class EvtCrashData
{
    public Hero owner;
	//0图标全不碎(玩家以外的人撞) 1破碎第一层图标 2第一层图标全部破碎 3第二层图标全部破碎
	public int crashType;
}
