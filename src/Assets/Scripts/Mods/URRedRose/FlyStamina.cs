/*
 * Flies an icon to a target point over AnimationTime seconds along a curved path, then destroys
 * it. Init moves the object horizontally and its first child vertically at the same time, so the
 * object must have a child.
 */
using UnityEngine;

public class FlyStamina : SparkBehaviour {

    public static float AnimationTime = 0.6f;
    TweenPosition tweenX;
    TweenPosition tweenY;

    public void Init(Vector3 targetPos)
    {
        Vector2 ySourcePos = new Vector2(cachedTransform.position.x, targetPos.y);
        Vector2 xSourcePos = new Vector2(targetPos.x, cachedTransform.position.y);

        Vector2 currentPos = cachedTransform.position;

        tweenY = cachedGameObject.AddComponent<TweenPosition>();

        tweenY.from = currentPos;
        tweenY.to = xSourcePos;
        tweenY.duration = AnimationTime;

        tweenY.ResetToBeginning();
        tweenY.PlayForward();

        tweenX = cachedTransform.GetChild(0).gameObject.AddComponent<TweenPosition>();
        tweenX.from = Vector2.zero;
        tweenX.to = ySourcePos - currentPos;
        tweenX.duration = AnimationTime;

        float range;
        // The integer Random.Range excludes its upper bound, so randNum is -1 or 0. This gives an
        // even split between a negative and a positive bend.
        int randNum = Random.Range(-1, 1);
        if (randNum < 0)
            range = Random.Range(-3f, -0.5f);
        else
            range = Random.Range(0.5f, 3);

        Keyframe keyFrame;
        if (range > 0)
            keyFrame = new Keyframe(0.2f, range, 1.0f, 1.0f);
        else
            keyFrame = new Keyframe(0.2f, range, -1.0f, -1.0f);
        
        // The extra key at time 0.2 pushes the vertical tween's curve to the chosen offset, bowing
        // the path.
        tweenX.animationCurve.AddKey(keyFrame);

        tweenX.ResetToBeginning();
        tweenX.PlayForward();

        Invoke("DestroyObject", AnimationTime);
    }
}
