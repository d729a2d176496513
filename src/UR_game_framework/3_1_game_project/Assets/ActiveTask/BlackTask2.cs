/*
 * After a black-man PVP round, adds to progress the reward coins beyond what the player picked up
 * during play, and mirrors the total into rankTask.
 */
using UnityEngine;
using RalbeTia.Models;
using System.Linq;
public class BlackTask2 : DailyTaskBase
{

	// Use this for initialization
    public void Start()
    {
        SparkNotification.Instance.AddListener(this, RMDEMO_Client.EVENT_PVP_BLACKMAN);
    }

    public void onPVPBlackMan(SparkEvent e)
    {
        BountyPVPResult result = (BountyPVPResult)e.arg;

        // If both components exist, EscapeRunner's coinGot overwrites EscapeBlackMan's CoinGot.
        int hasCatch = 0;
        int got = 0;
        Player player = Player.Instance; 
        if (player != null)
        {
            EscapeBlackMan eb = player.GetComponent<EscapeBlackMan>();
            if (eb != null)
            {
                hasCatch = eb.CoinGot;
            }
            EscapeRunner er = player.GetComponent<EscapeRunner>();
            if (er != null)
            {
                hasCatch = er.coinGot;
            }
        }

        // SingleOrDefault gives null when nothing matches and throws when more than one entry
        // matches.
        MatchDataExtra matchData = result.matchDatas.SingleOrDefault(s => s.id == (int)UserData.Instance.id);
        if (matchData != null)
        {
            BagItem bi = matchData.Rewards.SingleOrDefault(s => s.id == 10006);
            if (bi != null)
            {
                got = bi.quantity;
            }
        }
        // Example: 12 reward coins against 8 picked up adds 4. Zero or a negative difference
        // changes nothing.
        int victoryPlus = got - hasCatch;
        if (victoryPlus > 0)
        {
            status.val += victoryPlus;
            isValueChanged = true;
            UserData.Instance.rankTask.val = status.val;
        }

    }
}
