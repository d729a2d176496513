using UnityEngine;

/// <summary>
/// 导弹击中效果，变晕
/// </summary>
public class MissileHitEffect4 : MissileHitEffect1
{
}
