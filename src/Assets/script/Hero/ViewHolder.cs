using UnityEngine;

public class ViewHolder : SparkBehaviour
{
    /// <summary>
    /// Values run explicitly from 1 to 10; only shield, speed, octopus, vertigo, pumpkin and
    /// petskill have holder fields below.
    /// </summary>
    public enum HolderType
    {
        shield = 1,
        speed = 2,
        octopus = 3,

        vertigo = 4,
        /// <summary>
        /// 变成了南瓜状态
        /// </summary>
        pumpkin = 5,
        /// <summary>
        /// 魔法棒
        /// </summary>
        wand = 6,
        /// <summary>
        ///  火箭
        /// </summary>
        missile = 7,
        /// <summary>
        /// 宠物技能
        /// </summary>
        petskill = 8,
        /// <summary>
        /// 死亡
        /// </summary>
        die = 9,
        /// <summary>
        /// 空值
        /// </summary>
        none = 10
    }

    public Transform ShieldHolder;
    public Transform SpeedHolder;
    public Transform OctopusHolder;
    public Transform VertigoHolder;
    public Transform PumpkinHolder;
    public Transform PetSkillHolder;

}
