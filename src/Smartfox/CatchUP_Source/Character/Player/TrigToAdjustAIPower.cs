/*
 * Scales the base power of AI instances depending on where they are relative to the player. Init
 * reads the stage level and mode and registers every AI in the battle, boosting those at or behind
 * the player's x and slowing those ahead. An AI entering the trigger goes back to normal power,
 * and one leaving gets a boost or slowdown again by its position. colliderAI holds each AI's
 * current factor so changes never stack and can be undone through restoreBasePower.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrigToAdjustAIPower : MonoBehaviour
{

    /// <summary>
    /// Pairs an AI with the power factor currently applied to it; 1 means unchanged.
    /// </summary>
    class TrigAI
    {
        public AI ai;
        public float powerRation;
        public TrigAI(AI _ai)
        {
            ai = _ai;
            powerRation = 1;
        }
    }


    private int level;
    private Hero owner;
    private bool isHardMode;
    static int DISABLE_SPEEDUP_LEVEL = 1000; // 差距超过这个值时，不开有利效果
    static int DISABLE_SLOWDOWN_LEVEL = -166; // 差距小于这个值时，不开有利效果
    List<TrigAI> colliderAI = new List<TrigAI>();

    public float speedDownRation = 0.5f;
    public bool enableSpeedDown = true;
    public float speedUpRation = 0.3f;
    public bool enableSpeedUp = true;


    /// <summary>
    /// Each tracked AI is reset before the collider and component are disabled, so no factor stays
    /// applied after the trigger stops.
    /// </summary>
    public void DisableAndResetAll()
    {
        for (int i = 0; i < colliderAI.Count; i++)
        {
            SetAiToNormal(colliderAI[i].ai);
        }
        GetComponent<BoxCollider2D>().enabled = false;
        enabled = false;
    }

    public void Init(bool hardMode)
    {
        // The teach level always uses level 1's stage config.
        level = SparkSingleton<PVELevelConfig>.Instance.level;
        if(SparkSingleton<PVELevelConfig>.Instance.IsTeachLevel)
        {
            level = 1;
        }
        owner = Player.Instance;
        isHardMode = hardMode;
        var myHeroes  = SparkSingleton<ClientBattleManager>.Instance.Heros;
        for (int i = 0; i < myHeroes.Count; i++)
        {
            if(myHeroes[i] is AI)
            {
                InitAi(myHeroes[i] as AI);
            }
        }
        // The trigger collider is switched on only after every AI has its initial factor.
        GetComponent<BoxCollider2D>().enabled = true;
    }



    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            AI ai = other.GetComponent<AI>();
            if(ai == null)
            {
                return;
            }
            SetAiToNormal(ai);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            AI ai = other.GetComponent<AI>();
            if (ai == null)
            {
                return;
            }

            // Leaving with a smaller x than the player counts as behind and gets the boost; an
            // equal or greater x gets the slowdown.
            if (ai.cachedTransform.position.x < owner.cachedTransform.position.x)
            {
                SetAiToSpeedUp(ai);
            }
            else
            {
                SetAiToSpeedDown(ai);
            }
        }
    }


    void InitAi(AI ai)
    {
        // An AI that is already tracked keeps its current factor and is not adjusted again.
        for (int i = 0; i < colliderAI.Count; i++)
        {
            if (colliderAI[i].ai == ai)
            {
                return;
            }
        }
        var myAi = new TrigAI(ai);
        if (ai.cachedTransform.position.x > owner.cachedTransform.position.x)
        {
            colliderAI.Add(myAi);
            SetAiToSpeedDown(ai);
        }
        else
        {
            colliderAI.Add(myAi);
            SetAiToSpeedUp(ai);
        }
    }

    /// <summary>
    /// restoreBasePower is passed the stored factor so the earlier change can be reversed; an
    /// untracked AI is added with factor 1, which lets later speed changes find it.
    /// </summary>
    void SetAiToNormal(AI ai)
    {
        // AIs carrying EscapeBlackMan are never adjusted by this trigger.
        if (ai.GetComponent<EscapeBlackMan>())
        {
            return;
        }
        TrigAI trigAi;
        for (int i = 0; i < colliderAI.Count; i++)
        {
            if (colliderAI[i].ai == ai)
            {
                trigAi = colliderAI[i];
                if (trigAi.powerRation == 1)
                {
                    return;
                }
                trigAi.ai.restoreBasePower(trigAi.powerRation);
                trigAi.powerRation = 1;
                return;
            }
        }
        trigAi = new TrigAI(ai);
        colliderAI.Add(trigAi);
    }

    void SetAiToSpeedUp(AI ai)
    {
        if(!enableSpeedUp)
        {
            return;
        }
        // Example: with recommend 500, the boost is skipped once UserAttack reaches 1500 (500 +
        // 1000).
        int recommend = isHardMode ? RalbeTia.GameConfig.StageConfig.Instance[level].battleRecommend[1] :
                                 RalbeTia.GameConfig.StageConfig.Instance[level].battleRecommend[0];
        int myAttack = SparkSingleton<UserAttrManager>.Instance.UserAttack;
        if (myAttack >= recommend + DISABLE_SPEEDUP_LEVEL)
        {
            return;
        }
        if(ai.GetComponent<EscapeBlackMan>())
        {
            return;
        }
        TrigAI trigAi;
        for (int i = 0; i < colliderAI.Count; i++)
        {
            if (colliderAI[i].ai == ai)
            {
                trigAi = colliderAI[i];
                // Only an AI at factor 1 is changed, so a boost never lands on top of another
                // boost or a slowdown; with speedUpRation 0.3 the factor becomes 1.3.
                if (trigAi.powerRation == 1)
                {
                    trigAi.powerRation = 1 + speedUpRation;
                    trigAi.ai.changeBasePower(trigAi.powerRation);
                }
            }
        }
    }

    void SetAiToSpeedDown(AI ai)
    {
        if (!enableSpeedDown)
        {
            return;
        }
        int recommend = isHardMode ? RalbeTia.GameConfig.StageConfig.Instance[level].battleRecommend[1] :
                        RalbeTia.GameConfig.StageConfig.Instance[level].battleRecommend[0];
        int myAttack = SparkSingleton<UserAttrManager>.Instance.UserAttack;
        // Example: with recommend 500, the slowdown is skipped when UserAttack is 333 or less,
        // since 333 − 500 = −167 is below −166.
        if (myAttack - recommend <DISABLE_SLOWDOWN_LEVEL)
        {
            return;
        }
        if(ai.GetComponent<EscapeBlackMan>())
        {
            return;
        }
        TrigAI trigAi;
        for (int i = 0; i < colliderAI.Count; i++)
        {
            if (colliderAI[i].ai == ai)
            {
                trigAi = colliderAI[i];
                // With the default speedDownRation of 0.5 the factor becomes 0.5; untracked AIs
                // are left alone because neither setter adds them.
                if (trigAi.powerRation == 1)
                {
                    trigAi.powerRation = 1 - speedDownRation;
                    trigAi.ai.changeBasePower(trigAi.powerRation);
                }
            }
        }
    }
}
