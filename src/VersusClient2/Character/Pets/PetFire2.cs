/*
 * A pet whose skill and animation event handlers have empty bodies.
 */
using UnityEngine;

public class PetFire2 : Pet
{
    // Use this for initialization
    void Start()
    {

    }
    public override void castSkill()
    {

    }

    void AniCast()
    {
    }

    void AniEnd()
    {
    }
}
