/*
 * After trigger start, checks the owner's total rank every 0.2 seconds. Whenever the rank improves
 * to a smaller number, it applies NewRankRecordEffect for addTime seconds. For a Player owner it
 * also updates the battle menu and posts a fixed text message.
 */
using UnityEngine;
using System.Collections;

public class Buff63 : BattleBuffBase
{
    private float addTime = 0;

    private int oldRank;

    private Hero owner;


    public override void addToHero(Hero hero)
    {
        owner = hero;
        SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
    }

    public override void initValues(float val)
    {
        addTime = val;
    }

    public void onPlayerTriggerStart()
    {
        StartCoroutine(UpdateHeroProg());
    }
    
    private IEnumerator UpdateHeroProg()
    {
        yield return null;
        // This is a local variable, separate from the oldRank field, and it holds the baseline for
        // comparison.
        int oldRank = SparkSingleton<ClientBattleManager>.Instance.GetTotalRank(owner);
        WaitForSeconds wfs = new WaitForSeconds(0.2f);
        while (true)
        {
            int newRank = SparkSingleton<ClientBattleManager>.Instance.GetTotalRank(owner);
            // A lower number counts as better: going from 3 to 2 fires once, then 2 becomes the
            // baseline.
            if (newRank < oldRank)
            {
                owner.setPropEffect("NewRankRecordEffect", new object[] { addTime});
                if (owner is Player)
                {
                    BattleMenuLogic menu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
                    if (menu != null)
                    {
                        menu.OnNewTopRank(newRank);
                    }
                    this.PostEvent(EvtType.OnBuffEffectAddText, ClientBattleManager.Evt2String[EvtType.OnBuffEffectAddText], "超越敌人！");
                }
        }
        // The baseline updates on every check, so after a rank drop, only the next improvement
        // fires.
        oldRank = newRank;
        yield return wfs;
    }
}
}
