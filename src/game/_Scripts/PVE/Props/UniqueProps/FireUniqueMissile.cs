/*
 * Homing missile that, once spawned over the network, reads its attack value, owner and target,
 * launches in a random direction and then steers toward the target on each physics step. Only
 * contact with that target explodes it: the view is hidden, and a fire effect is applied when the
 * attack value is positive. It is destroyed two seconds after the hit, and a ten-second timer from
 * Start also destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using uLink;
 
public class FireUniqueMissile : SparkBehaviour, INetworkInstantiatedCallback
{
    public Transform view;
    public GameObject ExpoldeEffect;
 
    private bool _exploded = false;
 
    /// <summary>
    /// The launch speed is up to VEC, because it uses a random point inside the unit circle;
    /// steering then holds the speed at exactly VEC.
    /// </summary>
    private static int VEC = 23;
    public float staAttackValue;
    public Hero target;
    public Hero owner;
    private bool _track = false;
    Vector3 lookVec = new Vector3(0, 0, 1);
    Vector3 upVec = new Vector3(0, 1, 0);
 
    void Start()
    {
        Invoke("DestroyObject", 10);
    }
 
    /// <summary>
    /// 追踪目标：
    /// </summary>
    public void RandomTrack(Hero hero)
    {
        SmallCameraTrig.SetSmallCamera(cachedGameObject, hero, owner, 0);
 
        cachedRigidBody2D.velocity = VEC * UnityEngine.Random.insideUnitCircle;
        // Homing starts 0.05 s later, so the random launch direction shows briefly.
        StartCoroutine(delayTrack(0.05f));
    }
 
    IEnumerator delayTrack(float time)
    {
        yield return new WaitForSeconds(time);
        _track = true;
    }
 
    void FixedUpdate()
    {
        if (_exploded || !_track)
        {
            return;
        }
 
        Vector2 velVec = cachedRigidBody2D.velocity;
 
        if (target == null)
        {
            return;
        }
 
        Vector3 direction = (target.cachedTransform.position - cachedTransform.position).normalized;
 
        if (direction != Vector3.zero)
        {
            // Blends the current heading 40% toward the target; for example, heading (1,0) and
            // direction (0,1) give (0.6,0.4), about 16.6 units/s after scaling by 23.
            cachedRigidBody2D.velocity = Vector2.Lerp(velVec.normalized, direction, 0.4f) * VEC;
        }
        // The view is aimed with the velocity from before this step's steering.
        upVec.Set(-velVec.y, velVec.x, 0);
        if (view != null)
        {
            view.rotation = Quaternion.LookRotation(lookVec, upVec);
        }
    }
 
    void OnTriggerEnter2D(Collider2D other)
    {
        if (_exploded)
        {
            return;
        }
        Hero hero = (other.GetComponent<Hero>() as Hero);
        // Other heroes pass through without effect.
        if (hero == null || hero != target)
        {
            return;
        }
        _exploded = true;
 
        if (view != null)
        {
            view.gameObject.SetActive(false);
        }
        StartCoroutine(destroyMissile());
 
        if (staAttackValue > 0)
        {
            ExpoldeEffect.SetActive(true);
            if (hero is Player || hero is AI)
            {
                AttackSt attackSt = new AttackSt(staAttackValue, 1, owner);
                hero.setPropEffect("UniqueFireEffect", new object[] { attackSt, 1.5f });
            }
        }
    }
 
    IEnumerator destroyMissile()
    {
        yield return new WaitForSeconds(2);
        DestroyObject();
 
    }
 
 
    #region Network 初始化
    public void OnNetworkInst(BitStream ps)
    {
        InitByStream(ps);
    }
 
    void InitByStream(BitStream stream)
    {
        // Read order must match the spawner's write order: attack value, owner view ID, then
        // target view ID.
        staAttackValue = stream.Read<float>();
        NetworkViewID ownerId = stream.Read<NetworkViewID>();
        NetworkViewID targetyId = stream.Read<NetworkViewID>();
        owner = ownerId.GetComponentByViewID<Hero>(this);
        target = targetyId.GetComponentByViewID<Hero>(this);
        RandomTrack(target);
    }
    #endregion
}
