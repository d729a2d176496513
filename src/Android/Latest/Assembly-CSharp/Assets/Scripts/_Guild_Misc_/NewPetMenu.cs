/*
 * Announces a new pet. onStart refreshes the sprite render queue, and InitMenu sets the name and
 * rebuilds every child tile map. Any click closes the menu and marks the event finished.
 */
using UnityEngine;
using RalbeTia.GameConfig;
using RalbeTia.Models;


public class NewPetMenu : MenuBase, IWaitEvent
{
    public UILabel m_PetName;
    public SpriteRenderQ m_spriteRenderQ;

    bool isFinish = false;


    public override void onStart()
    {
        m_spriteRenderQ.updateRenderQ();
    }


    public void InitMenu(string name)
    {
        m_PetName.text = name;
        tk2dTileMap[] tiles = m_spriteRenderQ.GetComponentsInChildren<tk2dTileMap>();

        foreach (var tile in tiles)
        {
            tile.ForceBuild();
        }
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        BtnClicked();
    }

    void BtnClicked()
    {
        unpopMe();

        isFinish = true;
    }

    public bool IsEventFinished(object evt)
    {
        return isFinish;
    }
}
