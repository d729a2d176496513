/*
 * Energy variant of the flying icon, behaving the same as FlyStamina.
 */
using UnityEngine;
using URP;

public class FlyEnergy : FlyStamina
{
}
