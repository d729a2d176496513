/*
 * Popup that shows the message passed to Init as the gift name and closes itself when the confirm
 * button is clicked.
 */
using UnityEngine;

public class CDKeyOpenBoxLogic : URMenuBase
{
    public UILabel GiftName;


    public void Init(string msg)
    {
        GiftName.text = msg;
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        if (btn.name == "btnConfirm")
        {
            unpopMe();
        }
    }
}
