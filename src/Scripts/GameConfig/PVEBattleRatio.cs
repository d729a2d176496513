/*
 * Battle ratio table keyed by battle delta bucket; each OneBattleRation holds speed, missile,
 * stamina and attack values. Reload reads "pveBattleRatio" from ConfigTool.GetConfigText when
 * SparkNetwork.isServer is set, and from PlayerPrefsManager.GetCfgFile otherwise, and is
 * registered with ConfigTool. GetOneRation snaps any delta to a bucket before the lookup.
 */
using RestSharp.Deserializers;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia.GameConfig;

public class PVEBattleRatio : Dictionary<string, OneBattleRation>
{
    private static PVEBattleRatio instance;
    public static PVEBattleRatio Instance
    {
        get
        {
            if (instance == null)
            {
                Reload();
                ConfigTool.AddReloadFun("pveBattleRatio", Reload);
            }
            return instance;
        }
    }

    private static void Reload()
    {
        JsonDeserializer jsonDeserializer = new JsonDeserializer();
        string jsonString;
        if (SparkNetwork.isServer)
        {
            jsonString = ConfigTool.GetConfigText("pveBattleRatio");
        }
        else
        {
            jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("pveBattleRatio");
        }
        instance = jsonDeserializer.Deserialize<PVEBattleRatio>(jsonString);
    }

    public OneBattleRation GetOneRation(int battleDelta)
    {
        int[] lesZero = new int[] {-166, -100, -50, -10, 0};
        int[] moreZero = new int[] {0, 200, 450, 750, 1000};

        int delta = battleDelta;
        // Negative deltas move up to the first threshold not below them: -120 becomes -100, -5
        // becomes 0 and -300 becomes -166. Non-negative deltas drop to the largest threshold not
        // above them: 300 becomes 200 and 5000 becomes 1000.
        if (battleDelta < 0)
        {
            for (int i = 0; i < lesZero.Length; i++)
            {
                if (battleDelta <= lesZero[i])
                {
                    battleDelta = lesZero[i];
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < moreZero.Length; i++)
            {
                if (battleDelta >= moreZero[i])
                {
                    delta = moreZero[i];
                }
            }
            battleDelta = delta;
        }
        // The config must hold every bucket key from "-166" to "1000", or this throws
        // KeyNotFoundException.
        return this[battleDelta.ToString()];
    }

    // the ration of battleDelta for AIs that hold up to missile props
    public OneBattleRation GetOneRation(int battleDelta, int missile)
    {
        // A new object is returned, so the missile override leaves the shared configured ration
        // unchanged.
        OneBattleRation ration = GetOneRation(battleDelta);
        return new OneBattleRation { speed = ration.speed, missile = missile, staminaRatio = ration.staminaRatio, attackRatio = ration.attackRatio };
    }
}

public class OneBattleRation
{
    // the battle delta of the AIs that fill a PVP race: an even match
    public const int Challenger = 0;
    public float speed { get; set; }
    public int missile { get; set; }
    public float staminaRatio { get; set; }
    public float attackRatio { get; set; }
}
