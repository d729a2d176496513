/*
 * Singleton with no members of its own.
 */
using UnityEngine;

public class GameManager : SparkSingleton<GameManager> 
{
	
}
