/*
 * Shows a popup grid of obtained materials and, as an IWaitEvent, reports itself finished once the
 * player clicks and it closes.
 */
using System.Collections.Generic;
using RalbeTia;
using RalbeTia.GameConfig;

public class GetDecomposMatBarLogic : URMenuBase,IWaitEvent {

    public UnityEngine.GameObject matPrefab;

    private bool closed = false;

	public bool IsEventFinished(object evt)
    {
        return closed;
    }

    /// <summary>
    /// Adds one icon and quantity per entry under the child grid, then asks the grid to lay them
    /// out.
    /// </summary>
    public void DisMat(List<RalbeTia.Models.BagItem> getmat)
    {
        foreach (var mat in getmat)
        {
            var matAdded = matPrefab.Clone();

            bool _modifyed = false;
            var _spr = ItemConfig.Instance.GetItemSprite(mat.id +"",ref _modifyed);

            matAdded.FindChild("icon").GetComponent<UI2DSprite>().sprite2D = _spr;
            matAdded.FindChild("quality").GetComponent<UILabel>().text = mat.quantity + "";

            //设置parent
            matAdded.setParent(this.GetComponentInChildren<UIGrid>().transform);
        }
        this.GetComponentInChildren<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Any click marks the wait as finished and then closes the menu.
    /// </summary>
    public override void OnClick(UnityEngine.GameObject btn)
    {
        base.OnClick(btn);
        closed = true;
        this.unpopMe();
    }
}
