/*
 * Octopus-grab debuff for the monkey that reports itself to the hero and replaces the launch
 * direction.
 */
using UnityEngine;

public class MonkeySkillEffect3 : OctopusEffect3 
{

    public override void init(params object[] ps)
    {
        base.init(ps);
        Hero owner = (Hero)ps[0];
        Hero target = GetComponent<Hero>();
        target.PostPropEffectManual(this, false, false, owner);
    }

    public override void AddForce(float getForce)
    {
        // 0.707 is about cos 45 degrees, so getForce becomes speed up and to the left. Example: 10
        // gives (-7.07, 7.07).
        float vecX = -0.707f * getForce;
        float vecY = 0.707f * getForce;
        cachedRigidBody2D.velocity = new Vector3(vecX, vecY, 0);
    }

    public override DebuffEffectType DebuffType
    {
        get { return DebuffEffectType.PetSkill; }
    }
}
