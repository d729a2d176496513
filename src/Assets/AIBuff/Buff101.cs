/*
 * Stores a time value from initValues and, once attached to a hero, reacts to the player
 * trigger-start notification by posting a buff-active event carrying buff id 101 and that value.
 */
using UnityEngine;
using UnityEngine.UI;

public class Buff101 : BattleBuffBase
{
    private float addTime;
    private Hero owner;

    public float AddTime
    {
        get { return addTime; }
    }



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
        CountDownMenu countDownMenu = SparkSingleton<UIManager>.Instance.getMenu<CountDownMenu>();

        // With no countdown menu open the notification is ignored and no event is posted.
        if(countDownMenu == null)
        {
            return;
        }
        if (owner is Player)
        {
            BuffActiveData buffActive;
            buffActive.buffId = 101;
            buffActive.param = addTime;
            this.PostEvent(EvtType.OnBuffEffectActive, ClientBattleManager.Evt2String[EvtType.OnBuffEffectActive], buffActive);
        }
    }
}
