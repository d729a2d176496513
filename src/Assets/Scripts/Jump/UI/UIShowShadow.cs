/*
 * Builds three faded, frozen copies of a character that sit behind it, one per frame, and lets the
 * caller move them together with AdjustPos. SetShadow stores the character and the parent for the
 * copies, then starts the coroutine that spawns them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 显示3个跟随的角色影子
public class UIShowShadow : SparkBehaviour
{
    private const int SHADOW_MAX_COUNT = 3;
    private const float SHADOW_DISTANCE = 2.5f;

    private GameObject shadow;
    private Transform shadowParent;
    /// <summary>
    /// Alpha of each shadow, nearest first; the array needs one entry per shadow up to
    /// SHADOW_MAX_COUNT.
    /// </summary>
    private float[] shadowAlpha = new float[] { .6f , .4f, .2f};
    
    private Queue<Transform> shadows = new Queue<Transform>();

    public void AdjustPos(Vector3 offset)
    {
        // Moves each shadow spawned so far by the same local offset.
        foreach (var item in shadows)
        {
            item.localPosition += offset;
        }
    }

    public void SetShadow(GameObject shadowOwner, Transform shadowHolder)
    {
        shadow = shadowOwner;
        shadowParent = shadowHolder;
        StartCoroutine(ShowShadow());
    }

    private IEnumerator ShowShadow()
    {
        for (int i = 0; i < SHADOW_MAX_COUNT; i++)
        {
            GameObject shadowClone = shadow.Clone();
            // The clone is first placed under the owner's parent, so the offset of 2.5, 5 or 7.5
            // units to the left is in the owner's local space. SetParent keeps the world position,
            // so the clone stays in place when it moves under shadowParent.
            shadowClone.transform.SetParent(shadow.transform.parent);
            shadowClone.transform.localPosition = shadow.transform.localPosition + (i + 1) * SHADOW_DISTANCE * Vector3.left;
            shadowClone.transform.localScale = shadow.transform.localScale;
            shadowClone.transform.SetParent(shadowParent);
            // The animator is turned off so the shadow holds a still pose.
            shadowClone.GetComponentInChildren<Animator>().enabled = false;
            SetSpriteAlpha(shadowClone, shadowAlpha[i]);
            shadows.Enqueue(shadowClone.transform);
            yield return null;
        }
    }

    private void SetSpriteAlpha(GameObject shadow, float alpha)
    {
        var sprites = shadow.GetComponentsInChildren<SpriteRenderer>();
        Color c;
        for (int i = 0; i < sprites.Length; i++)
        {
            c = sprites[i].color;
            c.a = alpha;
            sprites[i].color = c;
        }
    }

    private void AnimClone(Animator from, Animator to)
    {
        var nowinfo = from.GetCurrentAnimatorStateInfo(0);
        to.Play(nowinfo.nameHash, 0, nowinfo.normalizedTime);
    }
}
