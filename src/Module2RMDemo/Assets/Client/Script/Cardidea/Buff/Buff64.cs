/*
 * Adds energy to the owner each time a box crash event names them as its owner.
 */
using UnityEngine;

public class Buff64 : BattleBuffBase
{
    private float addValueAbs=0;

    private Hero owner;
    public override void addToHero(Hero hero)
    {
        owner = hero;
        SparkNotification.Instance.AddListener(this, CrashBox.BOX_CRASH);
    }

    public void onBoxCrashed(SparkEvent e)
    {
        EvtCrashData crashData = (EvtCrashData)e.arg;
        if (crashData.owner == owner)
        {
            owner.Energy += addValueAbs;
        }
    }

    public override void initValues(float val)
    {
        // Keeps the largest value seen instead of summing: 3, then 5, then 2 leaves 5.
        if (val > addValueAbs)
        {
            addValueAbs = val;
        }
    }
}
