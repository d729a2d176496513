/*
 * Octopus tier 5 prop: sets the trap5 client and server prefab paths before running the inherited
 * use logic, and overrides how the attack value is calculated.
 */
using UnityEngine;

/// <summary>
/// 道具5 : 章鱼烯烃. 
/// </summary>
public class propOctopus5 : propOctopus1
{
    public propOctopus5() : base()
    {
    }

    public override void useProp()
    {
        prefabPath = "Client/Props/trap5";
        serverPrefab = "Server/Props/trap5";

        base.useProp();
    }

    protected override void CalcAttackValue()
    {
        double[] addition = new double[7];
        double[] percentAddition = null;
        owner.heroAttr.GetOctopusAttackValue(ref addition, ref percentAddition);
        attackValue = owner.heroAttr.GetPropAttackByAddtion((float)addition[(int)HeroAttrType.mesocarp5], propType);
        attackValue = 2;
    }

}
