/*
 * Tunes which props the AI opponents receive in a stage. Init compares the stage's recommended
 * power with the user's attack to shift the stage's base difficulty into the 0-100 range. It flags
 * every PickupProp to track AI triggers and clears their tags, removes any AutoGetProp from each
 * AI hero, and starts one coroutine per AI that hands it a weighted random prop every 6 to 9
 * seconds. The trigger callbacks keep trigAIs, the AIs currently inside this collider, and
 * membership there switches SetRandomProp to its own weight table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalbeTia.GameConfig;

public class DifficultyControl : SparkBehaviour {

	/// <summary>
	/// Entries stay unique because Enter adds only after a Contains check.
	/// </summary>
	private List<AI> trigAIs=new List<AI>();

	void OnTriggerEnter2D(Collider2D other)
	{
		AI ai = other.GetComponent<AI>();
		if(ai==null)
			return;
		
		if(!trigAIs.Contains(ai))
		{
			trigAIs.Add(ai);
		}
	}
	
	void OnTriggerExit2D(Collider2D other)
	{
		AI ai = other.GetComponent<AI>();
		if(ai==null)
			return;
		
		if(trigAIs.Contains(ai))
		{
			
			trigAIs.Remove(ai);
		}
	}

    public void Init(int pveLevel, bool isHard)
    {
        int minRound = -1000;
        int maxRound = 166;       //要改的话自己算......
        float KP = 0.1f;            //如果玩家还行，系数变为0.1k 任意组合后 若想保持  机器人数值整体不波动可改这里

        OneStageConfig stageCfg = StageConfig.Instance.getConfig(pveLevel);
        int recommendPower = isHard ? stageCfg.battleRecommend[1] : stageCfg.battleRecommend[0];
        int selfPower = SparkSingleton<UserAttrManager>.Instance.UserAttack;
        List<Hero> heroAIs = SparkSingleton<ClientBattleManager>.Instance.Heros.FindAll((Hero s) => { return s is AI; });
        PickupProp[] props = FindObjectsOfType<PickupProp>();
        for (int i = 0; i < props.Length; i++)
        {
            props[i].ConfigAiTrig = true;
            props[i].trigAiTag.Clear();
        }

        int baseDifficult = isHard ? stageCfg.difficulty[1] : stageCfg.difficulty[0];
        // K is the power gap clamped to [-1000, 166]; for example, recommend 500 and self 300 give
        // K = 200, which is clamped to 166.
        int K = recommendPower - selfPower;
        if (K < minRound)
        {
            K = minRound;
        }
        if (K > maxRound)
        {
            K = maxRound;
        }
        // A stronger player (K < 0) lowers difficulty at 0.1 per point and a weaker one raises it
        // at 0.6: with base 40, K = 166 gives 40 + (int)99.6 = 139, clamped to 100, and K = -1000
        // gives -60, clamped to 0.
        if (K < 0)
            KP = 0.1f;
        else
            KP = 0.6f;
        int realDifficulty = baseDifficult + (int)(KP * K);    //修正此次关卡AI难度
        if (realDifficulty < 0)
            realDifficulty = 0;
        if (realDifficulty > 100)
            realDifficulty = 100;
        
        for (int i = 0; i < heroAIs.Count; i++)
        {
           AutoGetProp pro = heroAIs[i].GetComponent<AutoGetProp>();
            if (pro != null) {
                Destroy(pro);
            }
            StartCoroutine(GetPropForAI(heroAIs[i],realDifficulty));
            
        }
    }

    /// <summary>
    /// realDifficulty is fixed when Init runs. Membership is checked only after each wait, so an AI
    /// removed mid-wait gets no further prop and the loop ends when it wakes.
    /// </summary>
    private IEnumerator GetPropForAI(Hero ai, int realDifficulty)
    {
        while (true)
        {
            float time = Random.Range(6f, 9f); 
            yield return new WaitForSeconds(time);
            if (!SparkSingleton<ClientBattleManager>.Instance.Heros.Contains(ai)) 
            {
                yield break;
            }
            
            SetRandomProp((AI)ai, realDifficulty);
        }
    }

    /// <summary>
    /// The seven weights in each table are indexed by PropConfigData.BaseId2StoreIndex, and K here
    /// is the 0-100 difficulty.
    /// </summary>
    private PropBase SetRandomProp(AI hero, int K) 
    {
        Dictionary<int, float> randomRange = new Dictionary<int, float>();

        float[] numbers;

        // Inside the trigger, a higher K moves weight from the first slot to the later ones; K =
        // 100 gives {25, 0, 15, 15, 25, 10, 10}.
        if (trigAIs.Contains(hero)) 
        {
            numbers = new float[] { 70 - 0.45f * K, 0, 30 - 0.15f * K,
                                        0.15f * K,0.25f * K, 0.1f * K, 0.1f * K};
        }
        else
        {
            // Otherwise the table depends on whether this AI is ahead of the player on x; when
            // ahead, K = 100 gives {25, 0, 25, 0, 10, 20, 20}.
            if (hero.cachedTransform.position.x > Player.Instance.cachedTransform.position.x) 
                {
                    numbers = new float[] {50 - 0.25f * K, 0, 0.25f * K,
                                        35-0.35f*K,15-0.05f*K,0.2f*K,0.2f*K};
                }
                else
                {
                    numbers = new float[]{50-0.2f*K, 0, 0,
                                        0.15f*K, 0.25f*K,25-0.1f*K,25-0.1f*K};
                }

        }

        List<int> avilableProp = hero.heroAttr.GetAvilablePropBaseId();
        // The running total makes each stored value the upper bound of its slice: weights 25 and
        // 15 store 25 and 40, and a roll of 30 picks the second. A duplicate base id would make
        // Dictionary.Add throw.
        float total = 0;
        for (int i = 0; i < avilableProp.Count; i++)
        {
            int index = PropConfigData.BaseId2StoreIndex(avilableProp[i]);
            float num = numbers[index];
            total += num;
            randomRange.Add(avilableProp[i], total);
        }

        int prop = -1;
        float targeNumber = Random.Range(0f, total);
        foreach (KeyValuePair<int, float> kvp in randomRange)
        {
            if (targeNumber < kvp.Value)
            {
                prop = kvp.Key;
                break;
            }
        }

        //这个if是为了防止不断获得10%的道具,出现权重1<50的情况
        if (prop == -1) 
        {
            // This is reached when no bound exceeds the roll, for example when all weights are
            // zero so that both the total and the roll are 0; any available prop is then taken
            // uniformly.
            prop = avilableProp.PickRandom();
        }

        PropBase Xhitprop = hero.trySetProp(prop);

        if (Xhitprop is propMissile1) 
        {
            Hero attackTarget;
            List<Hero> attackCandidates = new List<Hero>(SparkSingleton<ClientBattleManager>.Instance.GetRankedHeros());
            attackCandidates.Remove(hero);
            // With only one other hero, that hero is the target whatever K is.
            if (attackCandidates.Count == 1)
            {
                attackTarget = attackCandidates[0];
            }else
            {
                // The integer Random.Range gives 0-99. K = 0 makes the leader threshold 100, so
                // the leader is always chosen; K = 100 gives thresholds 15 and 75, meaning a 15%
                // chance for the leader, 60% for the player and 25% for a random other hero.
                float attackLeaderThreshold = 100 - 0.85f * K;
                float attackPlayerThreshold = attackLeaderThreshold + 0.6f * K;
                float attackRandom = Random.Range(0, 100);
                if (attackRandom < attackLeaderThreshold)
                {
                    // The leader branch never targets the player: if the player ranks first, the
                    // second-ranked hero is taken instead.
                    if(attackCandidates[0] is Player)
                    {
                        attackTarget = attackCandidates[1];
                    }else
                    {
                        attackTarget = attackCandidates[0];
                    }
                }else if (attackRandom < attackPlayerThreshold)
                {
                    attackTarget = Player.Instance;
                }else
                {
                    attackCandidates.Remove(Player.Instance);
                    attackTarget = attackCandidates.PickRandom();
                }
            }

            ((propMissile1)Xhitprop).MissileTarget = attackTarget;
        }

        return Xhitprop;
    }


}
