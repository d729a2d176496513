/*
 * A scroll-list entry whose look shows its lock and selection state. InitItem sets the sprite,
 * shows the lock overlay for locked items and shows the select marker for selected ones.
 * IsItemUnlock reads the lock state back from the overlay's active flag, and ItemClicked switches
 * on an attached UIToggle.
 */
using UnityEngine;

public class ScrollItem : MonoBehaviour {

    public  UI2DSprite sprite;
    public Transform unLock;
    public Transform select;
    public bool IsItemUnlock
    {
        get
        { 
            if(unLock.gameObject.activeSelf)
            return false;
            else return true;
        }
    }

    public void InitItem(Sprite _sprite, bool isUnlock, bool isSelect)
    {
        // A null sprite keeps the current image, but the lock and select markers are still
        // updated.
        if (_sprite != null)
        {
            sprite.sprite2D = _sprite;

            UIButton button = GetComponent<UIButton>();
            if (button != null)
            {
                // The button's normal sprite is set too, so the button does not swap the image
                // back when its state changes.
                button.normalSprite2D = _sprite;
            }
        }
        if (isUnlock)
        {
            unLock.gameObject.SetActive(false);
        }
        else 
        {
            unLock.gameObject.SetActive(true);
        }
        if (isSelect)
        {
            select.gameObject.SetActive(true);
        }
        else
        {
            select.gameObject.SetActive(false);
        }
    }

    public void ItemClicked()
    {
        UIToggle toggle = GetComponent<UIToggle>();
        if (toggle != null)
        {
            toggle.value = true;
        }
    }
	
}
