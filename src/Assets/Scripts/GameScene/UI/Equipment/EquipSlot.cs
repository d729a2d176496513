/*
 * Shows an equipment slot in one of three looks: locked (lock background, no icon), unlocked and
 * empty (normal background, plus icon), or filled with a loaded icon through setIcon.
 */
using UnityEngine;

public class EquipSlot : SparkBehaviour
{
    public Sprite normalBg, lockBg, plus;
    public UIButton bg;
    public UI2DSprite icon;

    private bool _locked;

    public bool locked
    {
        get
        {
            return _locked;
        }
        set
        {
            _locked = value;
            if (value)
            {
                bg.normalSprite2D = lockBg;
                icon.sprite2D = null;
            }
            else
            {
                bg.normalSprite2D = normalBg;
                icon.sprite2D = plus;
            }
        }
    }

    void Start()
    {
        locked = true;
    }

    public void setIcon(string icoName)
    {
        // Unlocking sets the plus icon, so the loaded sprite must be assigned after it; if
        // Resources.Load finds nothing, the icon ends up null.
        locked = false;
        icon.sprite2D = Resources.Load<Sprite>(icoName);
    }
}
