/*
 * Hooks changUniqueToNormal on the PickupProp objects found at attach time. For the owner it swaps
 * the prop id for propChangeId, which subclasses override, with a chance of ration percent.
 */
using UnityEngine;

public class Buff112 : BattleBuffBase
{
    private Hero owner;

    protected virtual int propChangeId
    {
        get { return 1010; }
    }

    private int ration;

    public override void addToHero(Hero hero)
    {

        owner = hero;
        PickupProp[] props = Object.FindObjectsOfType<PickupProp>();
        for (int i = 0; i < props.Length; i++)
        {
            props[i].changUniqueToNormal += changeUniqueToNormal;
        }
    }

    public override void initValues(float val)
    {
        ration = (int)val;
    }

    int changeUniqueToNormal(Hero hero,int oldId)
    {
        if(hero==owner)
        {
            // Random.Range with ints excludes 100, so ration 30 succeeds on rolls 0 to 29, which
            // is 30%, and ration 100 always succeeds.
            if(ration> Random.Range(0,100))
            {
                return propChangeId;
            }
        }
        // Other heroes and failed rolls keep the original id.
        return oldId;
    }



}
