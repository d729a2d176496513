/*
 * Inspector settings that choose whether a pre-battle tip shows on normal and hard levels, and
 * which tip type each uses.
 */
using UnityEngine;

public class TaskExplainConfig : SparkBehaviour
{
	public bool IsNormalLevelShow;
	public TipMenuBeforeBattle.TipsType typeNormal;
	
	public bool IsHardLevelShow;
	public TipMenuBeforeBattle.TipsType typeHard;
}
