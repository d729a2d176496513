/*
 * Holds one prop's spec from config, including effect and param lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnePropSpecData
{
	/// <summary>
	/// PropConfigData.GetPropIcon uses this as the icon name.
	/// </summary>
	public string ani{ get; set; }
	public string name{ get; set; }
	public string description{ get; set; }
	public List<float> effect{ get; set; }
	public List<float> param{ get; set; }
    public string feature{ get; set; }
}
