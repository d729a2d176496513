/*
 * Announces an unlocked prop. InitMenu shows its icon and name from PropConfigData, then adds the
 * demo prefab whose path PropUnlockConfig gives under mDesHolder and rebuilds its tile maps and
 * render queue. Any click closes the menu and marks the event finished.
 */
using UnityEngine;

public class NewPropMenu : MenuBase,IWaitEvent
{
    public UI2DSprite mPropIcon;
    public UILabel mName;
    public Transform mDesHolder;


    int propId;

    bool isFinish = false;

    public void InitMenu(int propId)
    {
        this.propId = propId;
        Sprite icon = PropConfigData.Instance.GetPropIcon(propId);
        OnePropSpecData data = PropConfigData.Instance.GetOnePropSpecData(propId);
        mPropIcon.sprite2D = icon;
        mName.text = data.name;

        GameObject go = Resources.Load<GameObject>(PropUnlockConfig.Instance.GetAni(propId.ToString())).Clone();
        go.setParent(mDesHolder,1);
        tk2dTileMap[] tiles = go.GetComponentsInChildren<tk2dTileMap>();

        foreach (var tile in tiles)
        {
            tile.ForceBuild();
        }

        go.GetComponentInChildren<SpriteRenderQ>().updateRenderQ();
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        unpopMe();
        isFinish = true;
    }

    public bool IsEventFinished(object evt)
    {
        return isFinish;
    }
}
