/*
 * Shrinks the object as it moves sideways away from the centre of targetTrans, which defaults to
 * its parent.
 */
using UnityEngine;

public class MagnifyOnCenter : SparkBehaviour
{
    public Transform targetTrans;
    public float range = 30f;

    void Start()
    {
        if (targetTrans == null)
        {
            targetTrans = cachedTransform.parent;
        }
    }

    void Update()
    {
        var o = targetTrans.InverseTransformPoint(cachedTransform.position);

        // The scale runs from 1 at the centre down to 0.5 at range or beyond, so x = 15 with range
        // 30 gives 0.75.
        var scale = 1 - (0.5f * Mathf.Clamp01(Mathf.Abs(o.x / range)));
        cachedTransform.localScale = new Vector3(scale, scale, scale);
    }
}
