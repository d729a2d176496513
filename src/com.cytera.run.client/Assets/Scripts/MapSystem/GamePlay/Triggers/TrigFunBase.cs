/*
 * Reacts to the first Player collider entering this 2D trigger while it is active: waits an
 * optional delay, executes the chained NextAction, then calls an overridable finish hook.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrigFunBase : MonoBehaviour
{
    public bool IsTrigActive = true;
    public float ExeNextTrigDelay = 0f;
    public EventDelegate NextAction;

    protected bool isExecuted = false;

    /// <summary>
    /// Set by the first Player to enter and never cleared, so every later entry is ignored.
    /// </summary>
    Hero trigHero;
    void OnTriggerEnter2D(Collider2D other)
    {
        if (IsTrigActive == false)
        {
            return;
        }

        var hero = other.GetComponent<Player>();
        if (hero == null)
        {
            return;
        }

        if (trigHero != null)
        {
            return;
        }

        trigHero = hero;

        DoTrigFun();

    }

    IEnumerator doTrig()
    {
        if (ExeNextTrigDelay > 0f)
        {
            yield return StartCoroutine(this.WaitForRealSeconds(ExeNextTrigDelay));
        }
        if (NextAction != null)
            NextAction.Execute();

        // Runs after NextAction, so subclass finish logic follows the chained event.
        DoTrigFinish();
    }

    public virtual void DoTrigFun()
    {
        // Blocks repeat runs, including direct calls that skip the collider checks.
        if (isExecuted)
        {
            return;
        }

        isExecuted = true;

        StartCoroutine(doTrig());
    }

    protected virtual void DoTrigFinish()
    {

    }
}
