/*
 * On its first trigger, pops an AIBubbleDialog for the hero in AI, or for the Player when AI is
 * unset, and shows it for DialogLastTime seconds; the popped object is destroyed together with
 * this trigger.
 */
using UnityEngine;

public class TrigToBubbleDialog : TrigFunBase
{	
    public Hero AI;
    public string DialogIndex;

    GameObject _dlog;
    public float DialogLastTime = 5f;
	
    public override void DoTrigFun() 
    {
        if(isExecuted)
        {
			return;
		}
        base.DoTrigFun();
		Hero hero = AI == null ? Player.Instance : AI;
		_dlog = SparkSingleton<UIManager>.Instance.popMenu("AIBubbleDialog", false);
		AIBubbleDialog dialog = _dlog.GetComponent<AIBubbleDialog>();
		if (dialog != null) 
        {
			dialog.Init(hero, DialogIndex, 0);
			dialog.ShowImmediately(DialogLastTime);
		}
	}
	
	void OnDestroy()
    {
		if (_dlog) 
        {
			Destroy(_dlog);	
		}
	}

}
