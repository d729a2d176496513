using UnityEngine;

/// <summary>
/// 导弹击中效果
/// </summary>
public class MissileHitEffect1 : MissileHitEffectBase
{
}
