/*
 * Makes pickup props swap the id they give the owner for a fixed prop id. Other heroes keep the id
 * the prop passes in.
 */
using UnityEngine;
public class BuffReserve5 : BattleBuffBase
{
    private int propBaseId;
    private Hero owner;

    public override void addToHero(Hero hero)
    {
        owner = hero;
        // Only props that exist when the buff is added get the handler.
        PickupProp[] props = GameObject.FindObjectsOfType<PickupProp>();
        for (int i = 0; i < props.Length; i++)
        {
            props[i].changUniqueToNormal += changeUniqueToNormal;
        }
    }
    public override void initValues(float val)
    {

        propBaseId = (int)val;
    }

    private int changeUniqueToNormal(Hero hero, int oldId)
    {
        if (hero == owner)
        {
            return propBaseId;
        }
        return oldId;
    }
}
