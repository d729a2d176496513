/*
 * A glue prop. After base.useProp, it spawns five GluePotion objects from Resources one unit above
 * the owner at z = -0.9, each thrown to the left and owned by the prop's owner. Its prop type is
 * BUTT.
 */
using UnityEngine;

public class propGlue : PropBase {

    public propGlue()
    {
    }

    public override void useProp()
    {
        base.useProp();
        GameObject gluePotion = Resources.Load<GameObject>("Client/Props/GluePotion");

        Vector2 force = new Vector2(-5, 1);
        Vector3 pos = owner.cachedTransform.position;
        pos.y += 1; pos.z = -0.9f;

        for(int i = 0; i < 5; i++)
        {
            GameObject potion = GameObject.Instantiate(gluePotion);
            potion.GetComponent<GluePotion>().owner = owner;
            potion.transform.position = pos;
            potion.GetComponent<Rigidbody2D>().velocity = force;
            // Each potion is thrown one unit per second faster to the left, so the x speeds are
            // -5, -6, -7, -8, -9 and y stays 1.
            force.x -= 1;
        }
    }

    public override PropType propType
    {
        get { return PropType.BUTT; }
    }
}
