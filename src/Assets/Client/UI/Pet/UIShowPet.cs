/*
 * Holds the inspector references for a pet detail panel and has no logic of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIShowPet : SparkBehaviour
{

    public List<Transform> skillDes;
    public UILabel levelCondition;
    public UILabel diamondCondition;
    public UIGrid grid;
}
