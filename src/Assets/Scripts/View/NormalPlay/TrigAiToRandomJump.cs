/*
 * Decides by chance whether an AI entering this trigger jumps, using the jumpRandom percentage
 * from the AIJump entry whose jumpTag matches the AI's tag; AIs that carry an AIFollow are
 * ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrigAiToRandomJump : SparkBehaviour
{
    public List<AIJump> AIList;

    void OnTriggerEnter2D(Collider2D other)
    {
        AI ai = other.GetComponent<AI>();
        if (ai == null
            || ai.GetComponent<AIFollow>() != null

            )
            return;
        
        float random = GetJumpRandom(ai.AITag);
        // rnd.Next(100) gives 0-99, so a value of 100 always jumps, 0 jumps once in 100 and 30
        // jumps 31 times in 100.
        if (random >= rnd.Next(100))
        {
            
            ai.doJump();
        }
    }

    /// <summary>
    /// One generator shared by every instance.
    /// </summary>
    public static System.Random rnd = new System.Random();
    

    float GetJumpRandom(string tag)
    {
        for (int i = 0; i < AIList.Count; i++)
        {
            if (AIList[i].jumpTag == tag)
                return AIList[i].jumpRandom;
        }
        
        ///如果没有找到对应tag数据  直接 100%  让他跳
        return 100;
    }
}
