/*
 * Flips the active state of a named child under targetParent, using its state in the hierarchy.
 */
using UnityEngine;

public class ShowHideToggle : MonoBehaviour
{
    public GameObject targetParent;
    public string targetName;

    public void toggleActive()
    {
        var target = targetParent.FindChild(targetName);
        target.SetActive(!target.activeInHierarchy);
    }
}
