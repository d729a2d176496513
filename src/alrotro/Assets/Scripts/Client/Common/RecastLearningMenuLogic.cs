/*
 * Popup menu that closes itself when the button named btnConfirm is clicked.
 */
using UnityEngine;

public class RecastLearningMenuLogic : URMenuBase {

    public UI2DSprite[] Tips;

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        if (btn.name == "btnConfirm")
        {
            unpopMe();
        }
    }
}
