/*
 * When the first Player enters the trigger, enables the break effect if there is no first-rank
 * result yet, or if that result's black-man flag matches the local Player's.
 */
using Spark;
using UnityEngine;


public class EndPointBox : SparkBehaviour
{
    /// <summary>
    /// Holds the first colliding player; later entries return early, so the check runs only once.
    /// </summary>
    Player _colliderPlayer;
    public Animator m_viewAmin;
    public GameObject m_breakEffect;
    void OnTriggerEnter2D(Collider2D other)
    {

        Player player = other.GetComponent<Player>();

        if (player == null || _colliderPlayer != null)
        {
            return ;
        }

		_colliderPlayer = player;
        PVPBattleResult pVBattleRusult = ClientBattleManager.Instance.GetFirstRankResult();
        bool isWinner = false;
        // The comparison uses Player.Instance, not the player that touched the box.
        if (pVBattleRusult == null)
            isWinner = true;
        else if (pVBattleRusult.accountInfo.isBalckMan && Player.Instance.IsBlackMan)
            isWinner = true;
        else if (!pVBattleRusult.accountInfo.isBalckMan && !Player.Instance.IsBlackMan)
            isWinner = true;
        if (isWinner)
        {
            Debug.Log("[EndPointBox]: will open end point box");
            m_breakEffect.SetActive(true);
        }

    }
}
