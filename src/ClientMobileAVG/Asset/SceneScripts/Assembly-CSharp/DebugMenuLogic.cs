/*
 * Reacts only to button presses (state true): a button whose parent GameObject is named propMenu
 * passes its own name to testProp, whose body does nothing with it.
 */
using UnityEngine;

public class DebugMenuLogic : MenuBase {

    public DebugMenuLogic()
    { }

    public override void OnKeyDown(GameObject btn, bool state)
    {
        if (!state) return;

        GameObject menu = btn.transform.parent.gameObject;

        switch (menu.name)
        {
            case "propMenu":

                testProp(btn.name);
                break;
        }
    }

    void testProp(string propName)
    {
    }
}
