/*
 * Hands out spawn points, which are child transforms named by number: 1 and 2 for black men, 3 to
 * 8 for runners. Each point goes to the first caller that asks and is recorded in usePos2Hero.
 */
using System.Collections.Generic;
using UnityEngine;
using Spark;

public class EscapeStartPoint : SparkBehaviour
{
    private Dictionary<int, Hero> usePos2Hero = new Dictionary<int, Hero>();
    private int playerPosIndex = -1;
    public EscapeStartPoint()
    {
    }

    public Transform GetBlackManFreePos(Hero hero)
    {
        if (!usePos2Hero.ContainsKey(1))
        {
            SetPosUsed(1, hero);
            // Find returns null if no child has that name.
            return cachedTransform.Find("1");
        }

        if (!usePos2Hero.ContainsKey(2))
        {
            SetPosUsed(2, hero);
            return cachedTransform.Find("2");
        }

        return null;

    }

    public Transform GetRunnerFreePos(Hero hero)
    {
        // Example: if 3 and 4 are taken, child 5 is returned. When 3 to 8 are all taken, the
        // result is null.
        for (int i = 3; i < 9; ++i)
        {
            if (!usePos2Hero.ContainsKey(i))
            {
                SetPosUsed(i, hero);
                return cachedTransform.Find(i.ToString());
            }
        }

        return null;

    }

    private void SetPosUsed(int pos, Hero hero)
    {
        usePos2Hero.Add(pos, hero);
    }

    public void SetPlayerPos(int pos)
    {
        // Reserves the slot with a null hero so the searches skip it. Dictionary.Add throws if pos
        // is already taken.
        usePos2Hero.Add(pos, null);
        playerPosIndex = pos;
    }
}
