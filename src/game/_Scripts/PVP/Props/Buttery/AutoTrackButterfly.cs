/*
 * Adds nothing to AutoTrackHero; it only gives the butterfly its own component type.
 */
using UnityEngine;
using uLink;
 
public class AutoTrackButterfly : AutoTrackHero
{
 
}
