/*
 * Declares a SparkBehaviour subclass with no members of its own.
 */
using UnityEngine;

public class HeroRunProg : SparkBehaviour
{


}
