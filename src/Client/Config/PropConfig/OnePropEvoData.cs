/*
 * Holds one prop evolution entry: the earlier prop, the core item and the cost.
 */
using UnityEngine;

public class OnePropEvoData {


    public int preProp { get; set; }
    /// <summary>
    /// PropEvo.GetPropIdByCoreItem matches this field.
    /// </summary>
    public int item { get; set; }
    public int cost { get; set; }
	
}
