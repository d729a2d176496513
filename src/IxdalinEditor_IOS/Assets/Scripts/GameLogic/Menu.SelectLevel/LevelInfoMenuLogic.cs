/*
 * Declares an empty menu class that derives from URMenuBase.
 */
using RalbeTia.GameConfig;
using UnityEngine;

public class LevelInfoMenuLogic : URMenuBase
{
	
}
