/*
 * Robot that drives its animator from movement. The private methods set the climbing and onGround
 * flags, and on clients LateUpdate feeds the vertical velocity each frame.
 */
using UnityEngine;


public class Robot5 : Robot
{
    public Animator robotAnim;

    private void ClimbBegin()
    {
        if (robotAnim != null)
        {
            robotAnim.SetBool("climbing", true);
        }
    }

    private void ClimbEnd()
    {
        if (robotAnim != null)
        {
            robotAnim.SetBool("climbing", false);
        }
    }

    private void OnStepGround()
    {
        if (robotAnim != null)
        {
            robotAnim.SetBool("onGround", true);
        }
    }

    private void OnOffGround()
    {
        if (robotAnim != null)
        {
            robotAnim.SetBool("onGround", false);
        }
    }

    public void LateUpdate()
    {
        if (SparkNetwork.isServer)
        {
            return;
        }

        if (robotAnim != null)
        {
            // ySpeed follows the rigidbody's vertical velocity, so the animator can tell rising
            // from falling; it is skipped on the server.
            robotAnim.SetFloat("ySpeed", cachedRigidBody2D.velocity.y);
        }
    }
}
