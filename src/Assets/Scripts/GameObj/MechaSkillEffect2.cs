/*
 * Same behaviour as DragonSkillEffect2, under its own effect name.
 */
using UnityEngine;

public class MechaSkillEffect2 : DragonSkillEffect2
{

}
