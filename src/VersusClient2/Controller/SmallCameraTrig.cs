using UnityEngine;

/// <summary>
/// Put on a missile the player shot: when it comes near its target, the mini camera shows the target (the player
/// sees the hit even when the target is off screen).
/// </summary>
public class SmallCameraTrig : SparkBehaviour
{
    private const float TRIG_DISTANCE = 8f;

    private Hero target;
    private Hero owner;
    private int priority;

    public static void SetSmallCamera(GameObject missile, Hero target, Hero owner, int priority = 0)
    {
        if (SparkNetwork.isServer || !(owner is Player) || target == null)
        {
            return;
        }
        SmallCameraTrig trig = missile.GetComponent<SmallCameraTrig>();
        if (trig == null)
        {
            trig = missile.AddComponent<SmallCameraTrig>();
        }
        trig.target = target;
        trig.owner = owner;
        trig.priority = priority;
        trig.enabled = true;
    }

    void Update()
    {
        if (target == null || owner == null)
        {
            enabled = false;
            return;
        }
        if ((target.cachedTransform.position - cachedTransform.position).magnitude > TRIG_DISTANCE)
        {
            return;
        }
        MiniCameraManager miniCamera = SparkSingleton<MiniCameraManager>.instance;
        if (miniCamera != null)
        {
            miniCamera.request(target, priority);
        }
        enabled = false;
    }
}
