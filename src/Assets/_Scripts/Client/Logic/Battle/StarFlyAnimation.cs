/*
 * Flies a star to a target point along a curved path, then swaps it to its completed look. Init
 * starts two tweens lasting AnimationTime seconds. The root moves to the target x at its own y,
 * while its first child moves by the difference in y. A random curve key bends the child's easing,
 * so the combined path arcs. A timer then calls DestroyStar.
 */
using UnityEngine;

public class StarFlyAnimation : SparkBehaviour {

    public static float AnimationTime = 0.6f;

    public void Init(Vector3 targetPos)
    {
        var tempY = new Vector2(cachedTransform.localPosition.x, targetPos.y);
        var tempX = new Vector2(targetPos.x, cachedTransform.localPosition.y);
        var oldPos = (Vector2)cachedTransform.localPosition;

        // Y
        tweenY = cachedGameObject.AddComponent<TweenPosition>();
        tweenY.from = oldPos;
        tweenY.to = tempX;
        tweenY.duration = AnimationTime;
        tweenY.ResetToBeginning();
        tweenY.PlayForward();

        // x
        tweenX = cachedTransform.GetChild(0).gameObject.AddComponent<TweenPosition>();
        tweenX.from = Vector2.zero;
        tweenX.to = tempY - oldPos;
        tweenX.duration = AnimationTime;

        float key;
        // The integer overload excludes the upper bound, so ran is -1 or 0, which picks a negative
        // or a positive key with even odds.
        var ran = Random.Range(-1,1);
        if (ran < 0)
            key = Random.Range(-0.8f, -0.5f);
        else
            key = Random.Range(0.5f, 0.8f);

        // The key sits at 20% of the tween, with tangents matching its sign.
        Keyframe keyframe;
        if (key > 0)
            keyframe = new Keyframe(0.2f, key, 1, 1);
        else
            keyframe = new Keyframe(0.2f, key, -1, -1);

        tweenX.animationCurve.AddKey(keyframe);
        tweenX.ResetToBeginning();
        tweenX.PlayForward();

        Invoke("DestroyStar", AnimationTime);
    }

    TweenPosition tweenX;
    TweenPosition tweenY;

    void DestroyStar()
    {
        var done = cachedGameObject.FindChild("completeStar/done");
        done.SetActive(true);
        Destroy(cachedGameObject.FindChild("completeStar/Star"));
        Destroy(cachedGameObject.FindChild("completeStar/doing"));

        // Two seconds after the completed state shows, DestroyObject is invoked by name.
        Invoke("DestroyObject", 2f);
    }
}
