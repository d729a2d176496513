using UnityEngine;

/// <summary>
/// Given to an AI by GetClimbAbility: from there on the AI jumps up the walls it runs into, as a player does by
/// tapping jump while climbing. DisableJump stops it for a while (TrigAiToDisableJump, where a wall must not be
/// climbed).
/// </summary>
public class AIClimb : SparkBehaviour
{
    private const float JUMP_INTERVAL = 0.3f;

    private Hero hero;
    private bool jumpEnabled = true;
    private float nextJumpTime;

    void Start()
    {
        hero = GetComponent<Hero>();
    }

    void FixedUpdate()
    {
        if (hero == null || !jumpEnabled || !hero.Climbing || Time.time < nextJumpTime)
        {
            return;
        }
        hero.doJump();
        nextJumpTime = Time.time + JUMP_INTERVAL;
    }

    public void DisableJump(float time)
    {
        jumpEnabled = false;
        CancelInvoke("EnableJump");
        Invoke("EnableJump", time);
    }

    void EnableJump()
    {
        jumpEnabled = true;
    }
}
