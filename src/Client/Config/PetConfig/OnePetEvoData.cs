/*
 * Holds one pet evolution step: a level, the next id, and a cost list.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnePetEvoData {

	public int level{ get; set; }
	public int next{ get; set; }
	public List<int> cost{ get; set; }

}
