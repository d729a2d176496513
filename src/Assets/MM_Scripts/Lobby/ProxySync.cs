/*
 * Sets up SmoothPositionSync on this object. Through its callback, it switches RunMotor on or off
 * and, only when the rewarded PVP type is 6, reveals the hero.
 */
using UnityEngine;
using System.Collections;

public class ProxySync : SparkBehaviour
{
    protected SmoothPositionSync posSync;
    private bool played = false;

    void Start()
    {
        posSync = GetComponent<SmoothPositionSync>();
        // predictSmoothMove is passed in as the sync's callback. A missing SmoothPositionSync
        // component makes this line throw.
        posSync.init(cachedTransform, cachedRigidBody2D, predictSmoothMove);
    }

    void predictSmoothMove(bool isPredict)
    {
        GetComponent<RunMotor>().enabled = isPredict;
        // Starts a new coroutine on every callback. Only the played flag stops repeats.
        StartCoroutine(playAppearEffect());
    }

    IEnumerator playAppearEffect()
    {
        // For every other PVP type the hero is left as it is.
        if (PVPPrepareMenu.rewardPVPType != 6) yield break;

        Hero hero = GetComponent<Hero>();
        if (hero.IsBlackMan)
        {
            // Heroes that are black men are shown immediately on every call, with no effect and
            // without setting the played flag.
            hero.ShowView();
        }
        else
        {
            // The appear effect plays at most once per object. The flag is set only after the 0.3
            // second wait, so a call during that wait starts a second effect.
            if (played) yield break;
            GameObject effect = Resources.Load<GameObject>("Client/Character/Effect/appearEffect").Clone();
            effect.transform.position = cachedTransform.position;
            effect.transform.localScale = Vector3.one;
            yield return new WaitForSeconds(0.3f);
            hero.ShowView();
            played = true;
            // The effect object lives three more seconds after the hero appears, and is then
            // destroyed.
            yield return new WaitForSeconds(3f);
            Destroy(effect);
        }
    }
}
