/*
 * Switches the camera target while the player is inside this trigger. On entering, the first
 * ProCamera2D target is recorded and replaced with target. On exit, target is removed and the
 * recorded one is added back. Each change passes smoothness as the transition time.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
[RequireComponent(typeof(BoxCollider2D))]
public class TrigSwitchCameraFollow : MonoBehaviour
{
    public Transform target;
    public Transform oriTarget;
    [Tooltip("镜头移动平缓程度")]
    public float smoothness = 0.2f;
    private float oriSmoothness;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        Player hero = collision.GetComponent<Player>();
        if (hero)
        {
            ProCamera2D cam = ProCamera2D.Instance;
            // Overwritten on every entry with whatever is first in the camera target list at that
            // moment.
            this.oriTarget = cam.CameraTargets[0].TargetTransform;
            // Added before the old one is removed, so the camera always has a target; influence is
            // 1 on both axes and there is no offset.
            cam.AddCameraTarget(this.target, 1f, 1f, smoothness, new Vector2());
            cam.RemoveCameraTarget(this.oriTarget, smoothness);
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        Player hero = collision.GetComponent<Player>();
        if (hero)
        {
            ProCamera2D cam = ProCamera2D.Instance;
            cam.RemoveCameraTarget(this.target, smoothness);
            cam.AddCameraTarget(this.oriTarget, 1f, 1f, smoothness, new Vector2());
        }
    }
}
