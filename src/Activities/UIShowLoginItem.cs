/*
 * Shows one login-reward slot from a LoginItemData: the icon is looked up by the numeric config id
 * turned to a string, the received marker follows isGet, and enableBtn hooks GetItem, which only
 * logs, to the object's UIButton.
 */
using UnityEngine;
using RalbeTia.GameConfig;

public class LoginItemData
{
    public int cfgId;
    public bool isGet = false;
    public bool enableBtn = false;
}

public class UIShowLoginItem : SparkBehaviour {

    public Transform mIsGet;
    public UI2DSprite mIcon;

    public void InitItem(LoginItemData data)
    {
        bool notUsed = false;
        Sprite sp = ItemConfig.Instance.GetItemSprite(data.cfgId.ToString(), ref notUsed);
        mIcon.sprite2D = sp;

        if (data.isGet==true)
        {
            mIsGet.gameObject.SetActive(true);
        }
        else {
            mIsGet.gameObject.SetActive(false);
        }

        if (data.enableBtn) {
            EventDelegate.Add(this.GetComponent<UIButton>().onClick,GetItem);
        }
    }

    public void GetItem() {
        Debug.Log("getitem:");
    }
}
