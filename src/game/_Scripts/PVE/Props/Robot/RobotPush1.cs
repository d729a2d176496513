/*
 * Robot prop behaviours that hit enemy heroes on contact, plus two motors that drive a robot's
 * Rigidbody2D. RobotPush1 filters each trigger contact by side: on the server only AI heroes that
 * are not the owner's friends are hit. On clients a hero must be in the battle list after the
 * owner's friends are removed, and in PVP it must also be owned by this client. HitHero then
 * applies a named prop effect with an attack built from the Robot component. RobotPush2 to
 * RobotPush5 override HitHero, and RobotPush4 acts as a bomb that blasts everyone in a radius. The
 * motors turn flags set by ground and climb calls into a velocity on each physics step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using uLink;
 
 
public class RobotPush1 : SparkBehaviour
{
    /// <summary>
    /// Set in Start from the Robot component, or by InitBomb for RobotPush4; a null owner blocks
    /// server hits and skips friend filtering on clients.
    /// </summary>
    protected Hero owner;
    /// <summary>
    /// Every hit path adds a hero here before hitting it and skips heroes already listed, so each
    /// hero is hit at most once per instance.
    /// </summary>
    protected List<Hero> hitHeros = new List<Hero>();
    [HeaderAttribute("小镜头出现的时间")]
    public float duringTime = 3;      //小镜头出现的时间
    protected void Start()
    {
        // Requires a Robot component on the same object; without one this line throws.
        owner = (this.GetComponent<Robot>() as Robot).owner;
        if (owner is Player)
        {
            // Only a robot owned by the local Player schedules the mini camera, duringTime seconds
            // after spawn (3 by default).
            Invoke("DisPlayMinicam", duringTime);
        }
    }
 
    void OnTriggerEnter2D(Collider2D other)
    {
        // Runs before any filtering, so subclasses can react to non-hero colliders such as the
        // ground.
        PreOnTriggerEnter(other);
        Hero hero = (other.GetComponent<Hero>() as Hero);
        // On the server only AI heroes pass; other heroes are left to the client branches below.
        if (hero == null || (SparkNetwork.isServer && !(hero is AI)))
        {
            return;
        }
        if (SparkNetwork.isServer)
        {
            if (!hitHeros.Contains(hero)
                    && hero is AI
                    && hero != owner
                    && owner != null && !owner.IsFriend(hero))
            {
                hitHeros.Add(hero);
                HitHero(hero);
            }
 
            return;
        }
 
        List<Hero> monstersFilterFriends;
        // In PVE a client applies hits to any enemy hero in its list; in PVP only to heroes whose
        // network view this client owns.
        if (SparkSingleton<ClientBattleManager>.Instance.IsPVE)
        {
            if (hero != owner
                    && !hitHeros.Contains(hero))
            {
                // The battle's hero list, narrowed by the owner's RemoveFriends; a hero not in the
                // result is not hit.
                monstersFilterFriends = SparkSingleton<ClientBattleManager>.Instance.Heros;
                if (owner != null)
                {
                    monstersFilterFriends = owner.RemoveFriends(monstersFilterFriends);
                }
                if (monstersFilterFriends.Contains(hero))
                {
                    hitHeros.Add(hero);
                    HitHero(hero);
                }
            }
        }
        else if (hero.networkView.isOwner)
        {
            // PVP
            if (hero != owner
                    && !hitHeros.Contains(hero))
            {
                monstersFilterFriends = SparkSingleton<ClientBattleManager>.Instance.Heros;
                if (owner != null)
                {
                    monstersFilterFriends = owner.RemoveFriends(monstersFilterFriends);
                }
                if (monstersFilterFriends.Contains(hero))
                {
                    hitHeros.Add(hero);
                    HitHero(hero);
                }
            }
        }
    }
 
    /// <summary>
    /// Hook that receives every trigger contact before filtering; empty here.
    /// </summary>
    protected virtual void PreOnTriggerEnter(Collider2D other)
    {
 
    }
 
    /// <summary>
    /// The effect gets the robot's StaAttackValue with ratio 1 and the owner as attacker, plus a
    /// defence value the hero's attributes derive from the robot's attackValue.
    /// </summary>
    protected virtual void HitHero(Hero hero)
    {
        String strEffectName = "PushEffect1";
        Robot robot = this.GetComponent<Robot>() as Robot;
        float attackValue = robot.attackValue;
        float defence = hero.heroAttr.GetPropDefenceByAddtion(attackValue, PropType.Robot);
        AttackSt attackSt = new AttackSt(robot.StaAttackValue, 1, owner);
        hero.setPropEffect(strEffectName, new object[] { attackSt, defence });
    }
 
     /// <summary>
    /// 显示小镜头，用于突出机关威力
    /// </summary>
    private void DisPlayMinicam()
    {
        // The mini camera appears only when the local Player is still left of the robot, the
        // robot's sprite is off screen and a MiniCameraManager exists.
        if (!(Player.Instance.transform.position.x < transform.position.x && !this.GetComponentInChildren<SpriteRenderer>().isVisible
                    && SparkSingleton<MiniCameraManager>.Instance != null))
        {
            return;
        }
        GameObject go_CamTag = new GameObject();
        go_CamTag.name = "Camtag";
        go_CamTag.setParent(transform);
        // The camera target is a child at local offset (-0.2, 2, -70), so it follows the robot.
        go_CamTag.transform.localPosition = new Vector3(-0.2f, 2f, -70f);
        SparkSingleton<MiniCameraManager>.Instance.request(go_CamTag.transform, 0, -0.5f);
    }
}
 
public class RobotPush2 : RobotPush1
{
    protected override void HitHero(Hero hero)
    {
        String strEffectName = "PushEffect2";
        Robot robot = this.GetComponent<Robot>() as Robot;
        float attackValue = robot.attackValue;
        float defence = hero.heroAttr.GetPropDefenceByAddtion(attackValue, PropType.Robot);
        AttackSt attackSt = new AttackSt(robot.StaAttackValue, 1, owner);
        hero.setPropEffect(strEffectName, new object[] { attackSt, defence });
        Animator anim = this.GetComponentInChildren<Animator>();
        if (anim != null)
        {
            anim.Play("attack");
        }
        PlaySound(hero);
    }
 
    /// <summary>
    /// 符號技能2的音效
    /// </summary>
    private void PlaySound(Hero target)
    {
        // The hit sound plays only when the local Player is the target or the owner.
        if (target is Player || owner is Player)
        {
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.hit);
        }
    }
}
 
 
public class RobotPush3 : RobotPush1
{
    protected override void HitHero(Hero hero)
    {
        String strEffectName = "PushEffect3";
        Robot robot = this.GetComponent<Robot>() as Robot;
        float attackValue = robot.attackValue;
        float defence = hero.heroAttr.GetPropDefenceByAddtion(attackValue, PropType.Robot);
        AttackSt attackSt = new AttackSt(robot.StaAttackValue, 1, owner);
        hero.setPropEffect(strEffectName, new object[] { attackSt, defence });
        Animator anim = this.GetComponentInChildren<Animator>();
        if (anim != null)
        {
            anim.Play("attack");
        }
    }
}
 
 
public class RobotPush4 : RobotPush1
{
    /// <summary>
    /// Blast radius, measured from the bomb to each hero's transform position.
    /// </summary>
    private static float HIT_RADIUS = 2f;
    /// <summary>
    /// Guards Explode so the blast, collider shutdown and destroy timer run once, even if ground
    /// contact and a hero hit both trigger it.
    /// </summary>
    private bool exploded = false;
    public Transform view;
    public GameObject explode;
    Robot robot;
    Vector3 lookVec = new Vector3(0, 0, 1);
    /// <summary>
    /// Reused each step to hold the velocity turned 90 degrees.
    /// </summary>
    Vector3 upVec = new Vector3(0, 1, 0);
 
    /// <summary>
    /// Replaces the base Start, so no Robot lookup or mini camera scheduling happens; robot and
    /// owner come from InitBomb.
    /// </summary>
    void Start()
    {
    }
 
    /// <summary>
    /// Call right after spawning: it supplies the Robot used for attack values and the owner, and
    /// schedules DestroyObject at 5 seconds whether or not the bomb explodes.
    /// </summary>
    public void InitBomb(Robot robot, Hero owner)
    {
        this.robot = robot;
        this.owner = owner;
        Invoke("DestroyObject", 5);
    }
 
    protected override void PreOnTriggerEnter(Collider2D other)
    {
        if (other.CompareTag("Ground") && !exploded)
        {
            StartCoroutine(Explode());
        }
    }
 
    IEnumerator Explode()
    {
        exploded = true;
        if (explode != null)
        {
            explode.SetActive(true);
        }
        // A kinematic body and a disabled collider stop further movement and contacts; the hidden
        // view leaves only the explode effect visible for the final second.
        this.cachedRigidBody2D.isKinematic = true;
        if (view != null)
        {
            view.gameObject.SetActive(false);
        }
        GetComponent<BoxCollider2D>().enabled = false;
 
        // The blast is checked once, at the moment of explosion.
        CheckHitHero();
 
        yield return new WaitForSeconds(1);
        DestroyObject();
    }
 
    void CheckHitHero()
    {
        if (owner == null)
        {
            return;
        }
        List<Hero> monsters;
        // Server and client read hero lists from different managers.
        if (SparkNetwork.isServer)
        {
            monsters = owner.battleManager.Heros;
        }
        else
        {
            monsters = SparkSingleton<ClientBattleManager>.Instance.Heros;
        }
 
        monsters = owner.RemoveFriends(monsters);
        for (int i = 0; i < monsters.Count; i++)
        {
            // Example: a Player 1.5 units away is hit, one 2.5 units away is not, and heroes
            // already in hitHeros are skipped.
            if ((monsters[i].transform.position - this.cachedTransform.position).magnitude <= HIT_RADIUS
                    && !hitHeros.Contains(monsters[i])
                    && canHitHero(monsters[i]))
            {
                hitHeros.Add(monsters[i]);
                HitHero(monsters[i]);
            }
        }
    }
 
    bool canHitHero(Hero hero)
    {
        if (hero is Player || hero is AI)
        {
            return true;
        }
        return false;
    }
 
    /// <summary>
    /// A contact hit starts the explosion first; StartCoroutine runs Explode up to its first wait
    /// at once, so the blast hits other nearby enemies before this hero's effect is applied, and it
    /// skips this hero because it is already in hitHeros.
    /// </summary>
    protected override void HitHero(Hero hero)
    {
        if (!exploded)
        {
            StartCoroutine(Explode());
        }
        String strEffectName = "PushEffect4";
        // Uses the robot field from InitBomb, so InitBomb must run before any hit.
        float attackValue = robot.attackValue;
        float defence = hero.heroAttr.GetPropDefenceByAddtion(attackValue, PropType.Robot);
        AttackSt attackSt = new AttackSt(robot.StaAttackValue, 1, owner);
        hero.setPropEffect(strEffectName, new object[] { attackSt, defence });
    }
 
    void FixedUpdate()
    {
        if (exploded)
        {
            return;
        }
        Vector2 velVec = cachedRigidBody2D.velocity;
        // (-vy, vx) is the velocity turned 90 degrees; for example, velocity (3, 4) gives up (-4,
        // 3), tilting the view to match the flight angle.
        upVec.Set(-velVec.y, velVec.x, 0);
        if (view != null)
        {
            view.rotation = Quaternion.LookRotation(lookVec, upVec);
        }
    }
 
    
}
 
 
public class RobotPush5 : RobotPush1
{
    public Animator robotAnim;
    public GameObject attackEffect;
    public GameObject attachEffect2;
   
    protected override void HitHero(Hero hero)
    {
        String strEffectName = "PushEffect5";
        Robot robot = this.GetComponent<Robot>() as Robot;
        float attackValue = robot.attackValue;
        float defence = hero.heroAttr.GetPropDefenceByAddtion(attackValue, PropType.Robot);
        AttackSt attackSt = new AttackSt(robot.StaAttackValue, 1, owner);
        hero.setPropEffect(strEffectName, new object[] { attackSt, defence });
        StartCoroutine(PlayAttack());
    }
 
    IEnumerator PlayAttack()
    {
		// Requires an AutoRunMotor on the same object; the animator and effects are optional.
		AutoRunMotor runMotor = this.GetComponent<AutoRunMotor>();
		runMotor.EnableRunMotor = false;
		this.cachedRigidBody2D.isKinematic = true;
		if (robotAnim != null)
		{
            robotAnim.Play("attack");
		}
		if (attackEffect != null)
        {
            attackEffect.SetActive(true);
        }
        if (attachEffect2 != null)
        {
            attachEffect2.SetActive(true);
		}
		// Every hit starts its own coroutine, so each one restores running one second after its
		// own hit.
		yield return new WaitForSeconds(1);
		this.cachedRigidBody2D.isKinematic = false;
		runMotor.EnableRunMotor = true;
        if (robotAnim != null)
        {
            robotAnim.Play("run");
		}
		if (attackEffect != null)
        {
            attackEffect.SetActive(false);
        }
        if (attachEffect2 != null)
        {
            attachEffect2.SetActive(false);
        }
    }
}
 
/// <summary>
/// 机器人的运动碰撞地面岛屿
/// </summary>
public class RobotRunMotor : SparkBehaviour
{
    public bool climbing = false;
    public bool falling = false;
    public bool onGround = true;
    bool _isclimbEnable = false;
    const float rotationSpeed = 20;
    /// <summary>
    /// Enabling climb while nearly stopped horizontally (|vx| &lt; 0.1) starts a climb at once.
    /// </summary>
    public bool isClimbEnable
    {
        get
        {
            return _isclimbEnable;
        }
        set
        {
            _isclimbEnable = value;
            if (Mathf.Abs(cachedRigidBody2D.velocity.x) < 0.1 && _isclimbEnable)
            {
                ClimbBegin();
            }
        }
    }
    protected void Start()
    {
        // Allows climbing from the start without going through the setter's ClimbBegin check.
        _isclimbEnable = true;
    }
    /// <summary>
    /// Seconds since the last stuck check; reset whenever it passes 1.
    /// </summary>
    float t = 0;
    Vector3 lastPos;
    /// <summary>
    /// Set when the robot moved less than 0.3 units over the last second; it switches FixedUpdate
    /// to a recovery pattern.
    /// </summary>
    public bool errCheck;
    private float MoveSpeed = 15;
    protected void FixedUpdate()
    {
        t += Time.fixedDeltaTime;
        Vector3 vec3 = (Vector3)cachedRigidBody2D.velocity;
        if (!errCheck)
        {
            // Horizontal speed is forced to MoveSpeed unless falling; a falling robot that is
            // moving down has its x speed zeroed.
            if (onGround || (!falling && !onGround))
            {
                vec3.x = MoveSpeed;
            }
            else if (falling && vec3.y <= 0)
            {
                vec3.x = 0;
            }
            // Climbing pushes up at MoveSpeed, falling cancels upward speed, and otherwise
            // downward speed is capped at MoveSpeed.
            if (climbing)
            {
                vec3.y = MoveSpeed;
            }
            else if (falling && vec3.y > 0)
            {
                vec3.y = 0;
            }
            else if (vec3.y < -MoveSpeed)//下坠的最大速度
            {
                vec3.y = -MoveSpeed;
            }
        }
        else
        {
            // Recovery within each one-second window: straight down for the first 0.2 s, then
            // straight right until 0.3 s, then plain physics.
            if (t < 0.2)
            {
                vec3.x = 0;
                vec3.y = -MoveSpeed;
            }
            else if (t < 0.3)
            {
                vec3.x = MoveSpeed;
                vec3.y = 0;
            }
        }
        // Example: moving 0.2 units in the last second turns errCheck on; a later second with 0.3
        // units or more turns it off.
        if (t > 1)
        {
            if ((this.cachedTransform.position - lastPos).magnitude < .3f)
            {
                errCheck = true;
            }
            else
            {
                errCheck = false;
            }
            t = 0;
            lastPos = this.cachedTransform.position;
        }
        cachedRigidBody2D.velocity = (Vector2)vec3;
    }
    /// <summary>
    /// These four handlers only change flags; FixedUpdate turns them into velocity on the next
    /// step.
    /// </summary>
    void ClimbBegin()
    {
        if (_isclimbEnable)
        {
            climbing = true;
            falling = false;
        }
    }
    void ClimbEnd()
    {
        climbing = false;
    }
    void OnStepGround()
    {
        onGround = true;
    }
    /// <summary>
    /// Leaving the ground while climbing does not count as falling.
    /// </summary>
    void OnOffGround()
    {
        onGround = false;
        if (!climbing)
        {
            falling = true;
        }
        else
        {
            falling = false;
        }
    }
}
 
 
/// <summary>
/// 机器人的运动碰撞地面岛屿
/// </summary>
public class RobotRunMotorPingPang : SparkBehaviour
{
    bool climbing = false;
    bool falling = false;
    bool onGround = true;
  
    private Transform viewTrans;
    const float rotationSpeed = 20;
    bool _isclimbEnable = false;
    public bool isClimbEnable
    {
        get
        {
            return _isclimbEnable;
        }
        set
        {
            _isclimbEnable = value;
            // Unlike RobotRunMotor, disabling climb here also ends any climb and marks the robot
            // as falling.
            if (Mathf.Abs(cachedRigidBody2D.velocity.x) < 0.1 && _isclimbEnable)
            {
                ClimbBegin();
            }
            else if (!_isclimbEnable)
            {
                climbing = false;
                falling = true;
            }
        }
    }
 
    /// <summary>
    /// Cancels the pending re-enable first, so repeated calls measure the pause from the latest
    /// call.
    /// </summary>
    public void DisableAutoClimb(float time)
    {
        isClimbEnable = false;
        CancelInvoke("enableAutoJump");
        Invoke("enableAutoJump", time);
    }
 
    void enableAutoJump()
    {
        isClimbEnable = true;
    }
    private float MAX_SPEED = 15;
 
    protected void Start()
    {
        viewTrans = cachedTransform.Find("View");
        _isclimbEnable = true;
    }
    /// <summary>
    /// Direction multiplier: 1 gives +x velocity, -1 gives -x.
    /// </summary>
    private int vec_xRation = 1;//向左边移动
    /// <summary>
    /// Stays false until the first OnStepGround, so movement and direction changes do nothing
    /// before the robot first lands.
    /// </summary>
    bool startCheck = false; //开始检查
    protected void FixedUpdate()
    {
        if (!startCheck)
        {
            return;
        }
 
        Vector3 vec3 = (Vector3)cachedRigidBody2D.velocity;
        // Climbing adds no upward speed here, and the fall cap applies only while falling.
        if (onGround || (!falling && !onGround))
        {
            vec3.x = MAX_SPEED * vec_xRation;
        }
        else if (falling && vec3.y > 0)
        {
            vec3.y = 0;
        }
        else if (vec3.y < -MAX_SPEED)//下坠的最大速度
        {
            vec3.y = -MAX_SPEED;
        }
        cachedRigidBody2D.velocity = (Vector2)vec3;
    }
 
    void ClimbBegin()
    {
        if (!startCheck)
        {
            return;
        }
        if (_isclimbEnable)
        {
            climbing = true;
            falling = false;
            // A climb reverses direction and mirrors the view's x scale; BehindOctopusBegin sets
            // the direction to 1 and mirrors it again.
            vec_xRation = -1;//换个方向
            if (viewTrans != null)
            {
                //View有一个localscale要变化
                Vector3 localEuler = viewTrans.localScale;
                localEuler.x = -localEuler.x;
                viewTrans.localScale = localEuler;
            }
        }
    }
 
    /// <summary>
    /// 兼听触发章鱼的开始位置
    /// </summary>
    private void BehindOctopusBegin()
    {
        if (!startCheck)
        {
            return;
        }
        vec_xRation = 1;
 
        if (viewTrans != null)
        {
            //View有一个localscale要变化
            Vector3 localEuler = viewTrans.localScale;
            localEuler.x = -localEuler.x;
            viewTrans.localScale = localEuler;
        }
    }
    void ClimbEnd()
    {
        climbing = false;
    }
    void OnStepGround()
    {
        startCheck = true;
        onGround = true;
    }
    void OnOffGround()
    {
        onGround = false;
        if (!climbing)
        {
            falling = true;
        }
        else
        {
            falling = false;
        }
    }
}
