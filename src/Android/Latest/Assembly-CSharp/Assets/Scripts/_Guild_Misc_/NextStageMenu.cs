/*
 * Shows the next stage's buff, looking up the level for level+1 and the buff for level; any click
 * closes it.
 */
using UnityEngine;

public class NextStageMenu : URMenuBase
{
    public UIShowLevelBuff mLevelBuff;


    public void InitMenu(int level) {
        int realLevel = SparkSingleton<AccountBuffManager>.Instance.GetNextStageLevel(level+1);
        mLevelBuff.ShowItem(realLevel, false, SparkSingleton<AccountBuffManager>.Instance.GetNextStageBuff(level));        
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);

        unpopMe();
    }
}
