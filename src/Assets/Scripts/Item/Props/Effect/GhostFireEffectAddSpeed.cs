/*
 * Temporary max-speed boost for an attacker that grows with each addSpeed call. Every call keeps
 * the first attacker, resets a three-second idle timer and adds 0.1 to the ratio. It also shows
 * NewRankRecordEffect for one second and restarts AddSpeedUp, which applies 1 + ratio after 1.1
 * seconds. EndOfAddSpeed, started in Start, polls each frame. Once three seconds pass without a
 * call, it restores speed with the current 1 + ratio and removes this component.
 */
using System.Collections;
using UnityEngine;
/// <summary>
/// 死灵术加速效果
/// </summary>
public class GhostFireEffectAddSpeed :SparkBehaviour
{
    private const float addSpeedPercent = 0.1f;
    private float addSpeedRatio ;
    private Hero attacker;
    private GameObject effect;

    private float resetDestroyTime;

    void Start()
    {
        StartCoroutine("EndOfAddSpeed");
    }
    public void addSpeed(Hero _attcker)
    {
        if (attacker == null)
        {
            attacker = _attcker;
        }

        resetDestroyTime = Time.time;
        // Example: three calls make the ratio 0.3, so AddSpeedUp applies a factor of 1.3.
        addSpeedRatio += addSpeedPercent;
        attacker.setPropEffect("NewRankRecordEffect", 1f);
        // Stopping by name first keeps only the newest delayed speed change pending.
        StopCoroutine("AddSpeedUp");
        StartCoroutine("AddSpeedUp");
    }

    /// <summary>
    /// 攻击者增加速度
    /// </summary>
    /// <returns></returns>
    IEnumerator AddSpeedUp()
    {
        yield return new WaitForSeconds(1.1f);
        attacker.changeMaxSpeed(1+addSpeedRatio);

    }
    /// <summary>
    /// 攻击者取消增加速度
    /// </summary>
    /// <returns></returns>
    IEnumerator DisSpeedEffecct()
    {
        if (effect == null)
        {
            effect = attacker.gameObject.FindDescendant("HeroSpecailTerr(Clone)");
        }
        effect.SetActive(true);
        yield return new WaitForSeconds(1f);
        effect.SetActive(false);
    }
    /// <summary>
    /// 加速结束
    /// </summary>
    /// <returns></returns>
    IEnumerator EndOfAddSpeed()
    {
        bool destroy = false;
        while (!destroy)
        {
            // Measured from the last addSpeed call, so each call extends the boost by another
            // three seconds.
            if (Time.time - resetDestroyTime > 3f)
            {
                attacker.restoreMaxSpeed(1+addSpeedRatio);
                Destroy(this);
                yield return null;
                destroy = true;
            }

            yield return null;

        }
    }

}
