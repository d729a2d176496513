/*
 * Holds one rank's list of weights.
 */
using UnityEngine;
using System.Collections.Generic;

public class OneRankData {
	/// <summary>
	/// PropProbability returns this per rank.
	/// </summary>
	public List<int> weight{ get; set; }
}
