using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Put on an AI hero: every few seconds (a random time between the two bounds) it takes a random prop of the ones
// the hero can carry, as a player picks one up. The race removes it when the hero has finished.
public class AutoGetProp : SparkBehaviour
{
    // the bounds of DifficultyControl's AI prop loop, unless SetRandomTime gives others
    private float minTime = 6f;
    private float maxTime = 9f;

    public void SetRandomTime(float min, float max)
    {
        minTime = min;
        maxTime = max;
    }

    IEnumerator Start()
    {
        Hero hero = GetComponent<Hero>();
        while (hero != null)
        {
            yield return new WaitForSeconds(Random.Range(minTime, maxTime));
            List<int> props = hero.heroAttr.GetAvilablePropBaseId();
            if (props.Count == 0)
            {
                continue;
            }
            int baseId = props.PickRandom();
            hero.trySetProp(baseId + hero.heroAttr.GetBattlePropLevel(baseId));
        }
    }
}
