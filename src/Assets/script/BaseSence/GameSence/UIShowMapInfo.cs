/*
 * Menu class with no members beyond those of URMenuBase.
 */
using UnityEngine;

public class UIShowMapInfo : URMenuBase
{
}
