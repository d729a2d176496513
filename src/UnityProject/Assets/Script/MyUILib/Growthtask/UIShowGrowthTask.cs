/*
 * Declares a SparkBehaviour subclass with no members, so it behaves exactly like its base.
 */
using DG.Tweening;
using RalbeTia.GameConfig;
using uScript;
using RalbeTia.Models;

public class UIShowGrowthTask : SparkBehaviour
{
    
}
