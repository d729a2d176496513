/*
 * Snowball that lives for the queen snowball duration and hits every Player or AI it touches,
 * except its owner, with a snowball effect. The server removes it as a network object, and each
 * client removes its local copy.
 */
using UnityEngine;
using uLink;
public class SnowBallQueen : SparkBehaviour, INetworkInstantiatedCallback
{
    /// <summary>
    /// 雪球归谁抛出的谁就是主人（该概念直接用于，不能触即碎的玩法中）
    /// 只有Server端为主
    /// </summary>
    public Hero owner;
    private float _staAttackValue = 0;
    public float StaAttackValue
    {
        // Zero counts as unset and falls back to 17, so a stream value of 0 still hits for 17.
        get { return _staAttackValue == 0 ? 17 : _staAttackValue; }
        set
        {
            _staAttackValue = value;
        }
    }
 
    private void InitFromBitStream(BitStream psStream)
    {
        StaAttackValue = psStream.Read<float>();
        NetworkViewID viewID = psStream.Read<NetworkViewID>();
 
        owner = viewID.GetComponentByViewID<Hero>(this);
    }
 
    public void OnNetworkInst(BitStream ps)
    {
        InitFromBitStream(ps);
    }
 
    void Start()
    {
        float time = HeroAttribute.QUEEN_SNOWBALL_DURATION;
        if (SparkNetwork.isServer)
        {
            Invoke("DestroyNetworkObject", time);
        }
        else
        {
            Invoke("DestroyObject", time);
        }
    }
 
    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = (other.GetComponent<Hero>() as Hero);
        if (hero == null)
        {
            return;
        }
 
        if (hero == owner)
        {
            return;
        }
 
        // There is no hit list, so each new trigger entry by the same hero applies the effect
        // again.
        if (hero is Player || hero is AI)
        {
            AttackSt attackSt = new AttackSt();
            attackSt.owner = owner;
            attackSt.attackRation = 1;
            attackSt.attackValue = StaAttackValue;
            hero.setPropEffect("HitBySnowBallQueenEffect", new object[] { attackSt, 1f });
        }
    }
}
