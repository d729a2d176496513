using UnityEngine;

// Sprites and effects shown inside an NGUI menu draw at the menu's render queue: updateRenderQ gives it to the
// materials of the renderers below this object (after a view was added under it).
public class SpriteRenderQ : MonoBehaviour
{
    public int renderQ = 3000;

    public void updateRenderQ()
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            foreach (Material m in r.materials)
            {
                m.renderQueue = renderQ;
            }
        }
    }
}
