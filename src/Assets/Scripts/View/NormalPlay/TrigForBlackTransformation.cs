/*
 * Starts the transformation once per race on trap maps, with separate server and client paths. On
 * the server, the first AI to enter on a trapMap race becomes trigHero, and every hero in its
 * battle manager gets networkOnTransfrom. On the client, the first player to enter does the same
 * over the client hero list when the selected PVP type is trapMap. onPlayerTriggerStart,
 * registered with SparkNotification at start, marks this point's x position on the battle menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrigForBlackTransformation : SparkBehaviour
{ 

    private Hero trigHero;

    
    private void Start()
    {
        SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");
    }

    void OnTriggerEnter2D(Collider2D other)
    {

        if (SparkNetwork.isServer)
        {
            AI ai = other.GetComponent<AI>();
            if (ai != null && trigHero == null)
            {
                if (ai.battleManager.serverBattleManger.RaceType != (int)RaceType.trapMap)
                {
                    return;
                }
                trigHero = ai;
                List<Hero> heros = ai.battleManager.Heros;
                for (int i = 0; i < heros.Count; i++)
                {
                    heros[i].networkOnTransfrom();
                }
            }
            // On the server, every AI that enters shows the effect, not only the first; on the
            // client, only the player who becomes trigHero gets it.
            if (ai != null)
            {
                ai.setPropEffect("NewRankRecordEffect", 1f);
            }
        }
        else
        {
            if (PVPPrepareMenu.selectedPVPType != (int)RaceType.trapMap)
            {
                return;
            }
            Player player = other.GetComponent<Player>();
            if (player != null && trigHero == null)
            {
                trigHero = player;
                List<Hero> heros = SparkSingleton<ClientBattleManager>.Instance.Heros;
                for (int i = 0; i < heros.Count; i++)
                {
                    heros[i].networkOnTransfrom();
                }
                player.setPropEffect("NewRankRecordEffect", 1f);
            }
        }


    }

    public void onPlayerTriggerStart()
    {
        var menu = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
        if (menu != null)
        {
            menu.ShowBalckTransformPoint(cachedTransform.position.x, SparkSingleton<ClientBattleManager>.Instance.MapStartPos, SparkSingleton<ClientBattleManager>.Instance.LevelDistance);
        }

    }
}
