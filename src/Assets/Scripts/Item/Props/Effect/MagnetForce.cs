/*
 * Keeps the magnet's pull object level with the target hero: Start mirrors it once by direction,
 * and each physics step copies the hero's height onto it.
 */
using UnityEngine;

/// <summary>
/// 磁铁的吸力 (Client/Props/Magnet/magnetForce, 用 SpringJoint2D 拉住被吸的角色): 朝吸的方向, 和角色保持同一高度。
/// </summary>
public class MagnetForce : SparkBehaviour
{
    public Hero targetHero { get; set; }

    //1 往前吸, -1 往后吸
    public int direction { get; set; }

    void Start()
    {
        // Only the sign of x changes and the size is kept; direction must be set before Start
        // runs.
        Vector3 scale = cachedTransform.localScale;
        cachedTransform.localScale = new Vector3(direction < 0 ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x), scale.y, scale.z);
    }

    void FixedUpdate()
    {
        if (targetHero == null)
        {
            return;
        }
        Vector3 pos = cachedTransform.position;
        cachedTransform.position = new Vector3(pos.x, targetHero.cachedTransform.position.y, pos.z);
    }
}
