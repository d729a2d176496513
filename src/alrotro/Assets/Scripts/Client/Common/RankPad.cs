/*
 * Shows a hero's live rank, recomputed every 0.5 s while the pad is shown and stopped when it is
 * hidden. The rank starts from the level's startRank and drops by one for each other hero at or
 * behind this hero on x.
 */
using System.Collections.Generic;
using UnityEngine;
public class RankPad : WidgetFollowTarget
{
    public UILabel rank;
    public Hero hero;

    public override void Start()
    {
        base.Start();
    }

    public void SetValue(int value)
    {
        rank.text = value.ToString();
    }

    protected override void  onShown()
    {
        base.onShown();
        InvokeRepeating("updateRank", 0, 0.5f);
    }

    protected override void onHide()
    {
        base.onHide();
        CancelInvoke();
    }

    void updateRank()
    {
        int standrank = SparkSingleton<PVELevelConfig>.Instance.startRank;
        float x = hero.cachedTransform.position.x;
        List<Hero> allHeros = SparkSingleton<ClientBattleManager>.Instance.Heros;
        for (int i = 0; i < allHeros.Count; i ++)
        {
            Hero otherHero = allHeros[i];
            if (otherHero == hero)
            {
                continue;
            }
            // With startRank 4 and two other heroes at x values not greater than this hero's, the
            // shown rank is 2. Ties count as behind.
            if (otherHero.cachedTransform.position.x <= x)
            {
                standrank -= 1;
            }
        }
        SetValue(standrank);
    }

}
