// Stand-in for 2D Toolkit's tile map component (tk2dTileMap). The menus force a rebuild of the tile maps in the
// views they show; tiles are art here, so there is no mesh or collider to rebuild.
using UnityEngine;

public class tk2dTileMap : MonoBehaviour
{
    public void ForceBuild() { }
}
