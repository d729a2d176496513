/*
 * Coroutines that yield once per frame until target reports the event finished. A null target ends
 * the wait at once, and the one-argument form passes null as the event.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EventWaiter : System.Object
{
    static public IEnumerator Wait(IWaitEvent target, object evt)
    {
        while (target != null && !target.IsEventFinished(evt))
            yield return null;
    }

    static public IEnumerator Wait(IWaitEvent target)
    {
        while (target != null && !target.IsEventFinished(null))
            yield return null;
    }
}
