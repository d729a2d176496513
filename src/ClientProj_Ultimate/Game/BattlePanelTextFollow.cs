/*
 * Keeps one shared instance of a widget that follows a target object and briefly shows a numeric
 * message above it; only negative numbers are shown, each for 1.5 seconds.
 */
using UnityEngine;

public class BattlePanelTextFollow : WidgetFollowTarget
{
    public static BattlePanelTextFollow Instance;

    public override void Start()
    {
        base.Start();
        Instance = this;
    }
    public void DisPlayLable(GameObject obj,string message)
    {
        if (int.Parse(message)<0)
        {
            Target = obj.transform;
            transform.GetChild(0).gameObject.SetActive(true);
            transform.GetChild(0).GetComponent<UILabel>().text = message;
            Invoke("UnDisPlayLable",1.5f);
        }
    }
    public void UnDisPlayLable()
    {
        Target = null;
        transform.GetChild(0).gameObject.SetActive(false);
    }
}
