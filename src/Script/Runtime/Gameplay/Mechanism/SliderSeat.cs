/*
 * Seat shown on a sliding hero. Once SeatBreak is called, it stays pinned at its world position
 * from that moment, plays its break animation and destroys itself half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using SparkGen = Spark;
using UnityEngine;

public class SliderSeat : SparkBehaviour
{
    public Animator anim;
    bool isBreak;
    Vector3 breakPos;

    public void SeatBreak()
    {
        isBreak = true;
        breakPos = cachedTransform.position;
        // The coroutine only starts on an active, enabled object; otherwise the seat stays pinned
        // but is not destroyed here.
        if (isActiveAndEnabled)
        {
            StartCoroutine(Break());
        }
    }

    IEnumerator Break()
    {
        if (anim != null)
        {
            anim.Play("break");
        }

        yield return new WaitForSeconds(0.5f);

        DestroyObject();
    }

    void Update()
    {
        if (isBreak)
        {
            // Setting the position each frame holds the seat still even if its parent keeps
            // moving.
            cachedTransform.position = breakPos;
        }
    }
}
