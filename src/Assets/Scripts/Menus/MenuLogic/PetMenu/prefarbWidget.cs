using UnityEngine;

// Puts a prefab view (hero or pet model under a menu) into the NGUI draw order: its renderers draw at the widget's
// depth. UpdateWidget applies it again after the view under it was replaced.
public class prefarbWidget : UIWidget
{
    void Start()
    {
        UpdateWidget();
    }

    public void UpdateWidget()
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.sortingOrder = depth;
        }
    }
}
