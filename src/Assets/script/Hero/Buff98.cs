/*
 * Scales the owner's base power by a multiplier that follows the owner's OnSkillValueChange
 * notifications. On onPlayerTriggerStart it posts a buff-effect event, but only when the owner is
 * a Player.
 */
using UnityEngine;


public class Buff98 : BattleBuffBase
{
		private float oldValue = 1;
		private float addValuePer;
		private Hero owner;

		public override void addToHero(Hero hero)
		{
				owner = hero;
                NotificationCenter.DefaultCenter().AddObserver(this, "OnSkillValueChange");
			
                SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
		}

		public override void initValues(float val)
		{
				// Keeps the largest percentage seen, so 20 followed by 10 leaves addValuePer at
				// 0.2.
				if (val * 0.01f > addValuePer)
				{
						addValuePer = val * 0.01f;
				}
		}

		private void OnSkillValueChange(Notification e)
		{
				float per = (float)e.data * 0.01f;

				Hero sender = (Hero)e.sender;

				if (sender == owner)
				{
						float val = per * addValuePer;
						// The previous multiplier goes to restoreBasePower before the new one is
						// applied. With data 50 and addValuePer 0.2, oldValue becomes 1.1.
						owner.restoreBasePower(oldValue);
						oldValue = 1 + val;
						owner.changeBasePower(oldValue);
				}
		}

		public void onPlayerTriggerStart()
		{
				if (owner is Player)
				{
						SparkNotificationExtension.PostEvent(this, EvtType.OnBuffEffectInit, ClientBattleManager.Evt2String[EvtType.OnBuffEffectInit], 4);
				}
		}
}
