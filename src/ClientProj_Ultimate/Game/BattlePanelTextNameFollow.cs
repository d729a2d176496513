/*
 * Shows a name label that follows a given object, tinted with the font color ClientBattleManager
 * picks for the hero when one is passed.
 */
using UnityEngine;

public class BattlePanelTextNameFollow : WidgetFollowTarget
{
    public override void Start()
    {
        base.Start();
    }

    public void DisPlayLable(GameObject obj, string name, Hero hero)
    {
        transform.GetChild(0).gameObject.SetActive(true);
        Target = obj.transform;
        transform.GetChild(0).GetComponent<UILabel>().text = name;
        if (hero != null)
        {
            transform.GetChild(0).GetComponent<UILabel>().color = SparkSingleton<ClientBattleManager>.Instance.GetHeroFontColorByHero(hero);
        }
    }
}
