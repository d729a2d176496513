/*
 * Shows one kill or capture notice. SetValue fills in names, portraits and the verb, restores the
 * bar to full opacity and plays the matching animation. JustOut switches to the empty animation
 * and fades the bar out over about one second. The bar color is captured once in Awake and shared
 * by both paths.
 */
using UnityEngine;
using System.Collections;
using URP;

public class DisFightInformation : MonoBehaviour {
    public UILabel      attackerLabel;
    public UILabel      victimLabel;
    public GameObject   attackerImg;
    public GameObject   victimImg;
    Color tipsColor;
    public UI2DSprite   koInfoBar;
    public UILabel m_killOrCatch;
    public Animator anim;
    public bool canOut = true;

    void Awake()
    {
        tipsColor = koInfoBar.color;
    }
    public void SetValue(string AttackName, string VictimName,Sprite AttackImg, Sprite VictimImg, Color attackNameColor, Color killedNameColor, bool isKillInfo)
    {
		if (SparkSingleton<ClientBattleManager>.Instance.IsPVE) {
            attackerLabel.text = TrimName(AttackName);
            victimLabel.text = TrimName(VictimName);

            attackerLabel.color = attackNameColor;
            victimLabel.color = killedNameColor;
        }
        else {
            attackerLabel.text = TrimName(AttackName);
            victimLabel.text = TrimName(VictimName);

            attackerLabel.color = attackNameColor;
            victimLabel.color = killedNameColor;
        }
        attackerLabel.effectColor = Color.black;
        victimLabel.effectColor = Color.black;
        attackerImg.GetComponent<UI2DSprite>().sprite2D = AttackImg;
        victimImg.GetComponent<UI2DSprite>().sprite2D = VictimImg;

        // Alpha is reset to 1 so a bar faded by SlowlyOut becomes visible again.
        tipsColor.a = 1;
        koInfoBar.color = tipsColor;
        if (isKillInfo)
            m_killOrCatch.text = "击倒了";
        else
            m_killOrCatch.text = "抓捕了";
        if (isKillInfo)
            anim.Play("kill");
        else
            anim.Play("catch");
    }

    /// <summary>
    /// Keeps at most the first five characters, so "Alexander" becomes "Alexa". The name must not
    /// be null.
    /// </summary>
    string TrimName(string name)
    {
        if (name.Length <= 5)
        {
            return name;
        }

        return name.Substring(0, 5);
    }

    public void JustOut()
    {
        anim.Play("empty");
        StartCoroutine(SlowlyOut());
    }

    IEnumerator SlowlyOut()
    {
        while (canOut)
        {
            // Alpha drops by one per second, so from 1 the fade takes about one second. Reaching 0
            // sets canOut false and ends the loop.
            tipsColor.a -=1*Time.deltaTime;
            koInfoBar.color = tipsColor;
            if (tipsColor.a <= 0)
            {
                canOut = false;
                break;
            }
            yield return null;
        }
    }
}
