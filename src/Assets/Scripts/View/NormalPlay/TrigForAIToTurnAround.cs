/*
 * On the first trigger, resets the local scale of the ViewHolder/View child to one, on TurnAI or
 * on the player when TurnAI is unset.
 */
using UnityEngine;

public class TrigForAIToTurnAround : TrigFunBase
{

    public Hero TurnAI;

    public override void DoTrigFun()
    {
        if (isExecuted)
        {
            return;
        }
        base.DoTrigFun();
        Hero Ai = TurnAI;
        if (Ai == null)
        {
            Ai = Player.Instance;
        }
        Vector3 tempV = Ai.currentView.cachedTransform.localScale;
        Ai.cachedGameObject.FindChild("ViewHolder/View").transform.localScale = Vector3.one;
    }

}
