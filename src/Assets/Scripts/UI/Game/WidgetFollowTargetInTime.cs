using System;
using System.Collections;
using UnityEngine;

// A widget that flies to where a world object (a hero) shows on the UI, reaching it in the given time, and then
// calls back (UIShowStartBuff's start buffs fly to the player's hero).
public class WidgetFollowTargetInTime : SparkBehaviour
{
    public void StartMove(float time, Transform target, Action<Transform> onFinish)
    {
        StartCoroutine(Move(time, target, onFinish));
    }

    IEnumerator Move(float time, Transform target, Action<Transform> onFinish)
    {
        Vector3 from = cachedTransform.position;
        float start = Time.time;
        float t = 0f;
        while (t < 1f)
        {
            t = time > 0f ? Mathf.Clamp01((Time.time - start) / time) : 1f;
            Vector3 to = UICamera.mainCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(target.position));
            to.z = from.z;
            cachedTransform.position = Vector3.Lerp(from, to, t);
            if (t < 1f)
            {
                yield return null;
            }
        }
        if (onFinish != null)
        {
            onFinish(cachedTransform);
        }
    }
}
