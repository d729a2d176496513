/*
 * Base component on uLink.MonoBehaviour that looks up its Transform, GameObject, Rigidbody2D and
 * AnimationBroadcaster once, on first access, and keeps them, and offers three virtual teardown
 * paths: removing only this component, destroying its game object locally, or destroying it
 * through the network.
 */
using UnityEngine;
using uLink;

/// <summary>
/// 由于使用unet移植改变了MonoBehaviour的继承关系，所以和其他使用需要使用Mono的地方会存在问题，
/// Unet已经定义了自己的Behaviour和NetWorkBehaviour,但它的Behaviour无法设置网络参数
/// 因此，继承该behaviour以替代Mono
/// </summary>
public class SparkBehaviour : uLink.MonoBehaviour
{
    private Transform _cachedTrans;
    public Transform cachedTransform
    {
        get
        {
            if (_cachedTrans == null)
            {
                _cachedTrans = base.transform;
            }
            return _cachedTrans;
        }
    }

    private GameObject _cachedGameObject;
    public GameObject cachedGameObject
    {
        get
        {
            if (_cachedGameObject == null)
            {
                _cachedGameObject = base.gameObject;
            }
            return _cachedGameObject;
        }
    }

    private Rigidbody2D _cachedRigidBody2D;
    public Rigidbody2D cachedRigidBody2D
    {
        get
        {
            // If the object has no Rigidbody2D, GetComponent returns null, the field stays null
            // and the lookup runs again on every access.
            if (_cachedRigidBody2D == null)
            {
                _cachedRigidBody2D = base.GetComponent<Rigidbody2D>();
            }
            return _cachedRigidBody2D;
        }
    }

    private AnimationBroadcaster _animationBroadcaster;
    public AnimationBroadcaster animationBroadcaster
    {
        get
        {
            if (_animationBroadcaster == null)
            {
                // As with the rigidbody, a missing AnimationBroadcaster leaves the field null, so
                // each access repeats the lookup.
                _animationBroadcaster = base.GetComponent<AnimationBroadcaster>();
            }
            return _animationBroadcaster;
        }
    }

	public virtual void DestroyMe()
    {
        // Destroys only this component; the game object and its other components remain.
        Destroy(this);
    }

	public virtual void DestroyObject()
    {
        Destroy(cachedGameObject);
    }

	public virtual void DestroyNetworkObject()
    {
        // Only the server issues the network-wide destroy; on a client this call does nothing.
        if (uLink.Network.isServer)
        {
            uLink.Network.Destroy(cachedGameObject);
        }
    }
}
