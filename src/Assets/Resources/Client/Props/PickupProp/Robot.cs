/*
 * Base for robot props created over the network. InitFromBitStream reads the attack values and the
 * owner from the spawn stream, and Start schedules removal after duration, as a network destroy on
 * the server and a local destroy on clients, before calling onStart for subclasses. On clients, a
 * robot not owned by the Player raises one battle caution once it is behind the player within 10
 * units.
 */
using UnityEngine;

public class Robot : SparkBehaviour, INetworkInstantiatedCallback
{
    internal Hero owner;
    internal float duration = 10f;
    private float _attackValue = 0;
    private float _staAttackValue = 0;
    private bool enableCaution = false;

    /// <summary>
    /// A zero backing value means unset and yields the default 1; StaAttackValue does the same with
    /// a default of 17.
    /// </summary>
    internal float attackValue
    {
        get { return _attackValue == 0 ? 1f : _attackValue; }

        set { _attackValue = value; }
    }

    public float StaAttackValue
    {
        get { return _staAttackValue == 0 ? 17f : _staAttackValue; }

        set { _staAttackValue = value; }
    }

    /// <summary>
    /// Reads in a fixed order that must match the writer: attack value, sta attack value, then the
    /// owner's view id.
    /// </summary>
    void InitFromBitStream(uLink.BitStream psStream)
    {
		attackValue = psStream.Read<float>();
		StaAttackValue = psStream.Read<float>();

        var ownerViewID = psStream.Read<uLink.NetworkViewID>();
        owner = this.GetComponentByViewID<Hero>(ownerViewID);
    }

    public void OnNetworkInst(uLink.BitStream ps)
    {
        InitFromBitStream(ps);
    }


    void Start()
    {
        // For example, a robotDurationAddRation of 0.5 stretches the default 10 seconds to 15.
        if (owner != null && owner.heroAttr.robotDurationAddRation > 0)
        {
            duration *= (1 + owner.heroAttr.robotDurationAddRation);
        }

        if (SparkNetwork.isServer)
        {
            Invoke("DestroyNetworkObject", duration);      
        }
        else
        {
            Invoke("DestroyObject", duration);
        }

        onStart();
    }


    void Update()
    {
        if (enableCaution)
        {
            return;
        }

        if (owner is Player)
        {
            return;
        }

        if (SparkNetwork.isServer)
        {
            return;
        }

        if (Player.Instance == null)
        {
            enableCaution = false;
            return;
        }

        float x = cachedTransform.position.x;
        float xPlayer = Player.Instance.cachedTransform.position.x;

        // Caution fires when the robot's x is less than the player's x by at most 10 units;
        // enableCaution then stops further checks.
        if (x < xPlayer && ((xPlayer - x) <= 10))
        {
            enableCaution = true;
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnBattleCaution], -1);
        }
    }

    protected virtual void onStart()
    {
    }
}
