/*
 * Once triggered by a Player, this either fades the battle menu in, or fades it out and shuts the
 * small camera.
 */
using UnityEngine;

public class TrigSetBattlePanelState : TrigFunBase
{
    public bool fadeIn = false;
    public bool fadeOut = false;
   

    public override void DoTrigFun()
    {
        if (isExecuted)
        {
            return;
        }

        base.DoTrigFun();

        var panel = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();

        // fadeIn wins when both flags are set. With neither flag set, nothing is played.
        if (fadeIn)
        {
            panel.GetComponent<Animator>().Play("UIFadeIn");
        }
        else if (fadeOut)
        {
            panel.GetComponent<Animator>().Play("UIFadeOut");
            panel.SmallCameraActived(MiniCameraManager.CamDispType.FadeOut);
            panel.SetSmallCameraEnable(false);
        }

    }

}
