/*
 * On every enter or stay, suspends the climbing and jumping helpers found on the collider: an
 * AIClimb gets DisableJump(3), while AutoClimb, FlyControl, AutoRunMotor and RobotRunMotorPingPang
 * each get DisableAutoClimb(1).
 */
using UnityEngine;

public class TrigAiToDisableJump : SparkBehaviour {


	void OnTriggerEnter2D(Collider2D other)
	{
        disableJump(other);
	}


    void disableJump(Collider2D other)
    {
        AIClimb ai = other.GetComponent<AIClimb>();
        if (ai != null)
            ai.DisableJump(3);
        AutoClimb ac = other.GetComponent<AutoClimb>();
        if (ac != null)
            ac.DisableAutoClimb(1);

        FlyControl flyc = other.GetComponent<FlyControl>();
        if (flyc != null)
            flyc.DisableAutoClimb(1);

        AutoRunMotor autoMotor = other.GetComponent<AutoRunMotor>();
        if (autoMotor != null)
            autoMotor.DisableAutoClimb(1);


        RobotRunMotorPingPang robotMotor = other.GetComponent<RobotRunMotorPingPang>();
        if (robotMotor != null)
            robotMotor.DisableAutoClimb(1);

    }

    /// <summary>
    /// Calling it again on each stay callback reapplies these calls for as long as the collider
    /// remains inside.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        disableJump(other);
    }
}
