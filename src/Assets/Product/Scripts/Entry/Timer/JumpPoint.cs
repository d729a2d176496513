/*
 * Launches the Player along a chain of jump points. At a point that has a NextJumpPoint, the hero
 * is turned toward the next point and pushed there, and jumpFinish is passed on to that point. At
 * the last point the hero plays a final sprint pose and is pushed right, and jumpFinish is called
 * one second later. Heroes that are not Player pass through untouched.
 */
using Spark;
using System.Collections;
using UnityEngine;

/// <summary>
/// 最终跳板
/// </summary>
public class JumpPoint : SparkBehaviour
{
	/// <summary>
	/// Next link in the chain; null marks the last point.
	/// </summary>
	public JumpPoint NextJumpPoint = null;
    /// <summary>
    /// Called only by the last point. Each point hands it to its next one when triggered, so
    /// setting it on the first point reaches the end.
    /// </summary>
    public System.Action jumpFinish = null;

    /// <summary>
    /// Size of the push toward the next point, whatever the distance.
    /// </summary>
    int Force = 150;
	public JumpPoint()
	{
	}

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero == null)
        {
            return;
        }

        if (hero is Player)
        {
            if (NextJumpPoint != null)
            {
                SparkLog.Log("NextJumpPoint jump ponit trig");
                StartCoroutine(JumpToNextPoint(hero));
                // The callback is only read at the end of FinalSprint, so handing it over after
                // the coroutine starts is early enough.
                NextJumpPoint.jumpFinish = this.jumpFinish;
            }
            else
            {
                SparkLog.Log("end jump ponit trig");
                StartCoroutine(FinalSprint(hero));
            }
        }
    }


    IEnumerator FinalSprint(Hero hero)
    {
        // Clears velocity so the push below is not added to the run speed.
        hero.cachedRigidBody2D.velocity = Vector3.zero;
		Transform viewHolder = hero.cachedTransform.FindChild("ViewHolder");
		Vector3 scale = viewHolder.transform.localScale;
		// A positive x scale faces the view right, matching the rightward push.
		viewHolder.transform.localScale = new Vector3(Mathf.Abs(scale.x), scale.y, scale.z);

        hero.playerAnimator.Play("FinalSprint");
		yield return new WaitForSeconds(0.4f);
		Transform view = hero.cachedTransform.FindChild("ViewHolder/View");
        Quaternion fromAngle = Quaternion.identity;
        Quaternion toAngle = new Quaternion(0, 0, -0.5f, 0.9f);
        // Slerp at 0.5 sets the rotation halfway between identity and toAngle.
        view.localRotation = Quaternion.Slerp(fromAngle, toAngle, 0.5f);
        // Picks the effect child named after the hero's character view under JumpEffect.
        GameObject jumpEffect = SparkExtensions.FindChild(cachedGameObject, "JumpEffect/" + hero.CharacterView.name);
        jumpEffect.SetActive(true);
        hero.cachedRigidBody2D.AddForce(new Vector2(300, 0));

        // With no callback set, the coroutine ends right after the push.
        if (jumpFinish != null)
        {
            yield return new WaitForSeconds(1.0f);
            jumpFinish();
        }
    }

    IEnumerator JumpToNextPoint(Hero hero)
    {
        hero.cachedRigidBody2D.velocity = Vector3.zero;
        Vector2 vec = NextJumpPoint.cachedTransform.position - hero.cachedTransform.position;
        Transform view = hero.cachedTransform.FindChild("ViewHolder");
        Vector3 scale = view.transform.localScale;
        // A next point to the left flips the view by a negative x scale.
        int sign = vec.x < 0 ? -1 : 1;
        view.transform.localScale = new Vector3(sign * Mathf.Abs(scale.x), scale.y, scale.z);
        hero.playerAnimator.Play("FinalSprint");
        yield return new WaitForSeconds(0.3f);

        // Example: vec (3, 4) normalizes to (0.6, 0.8), giving a force of (90, 120).
        Vector2 force = vec.normalized * Force;
        GameObject jumpEffect = SparkExtensions.FindChild(cachedGameObject, "JumpEffect/" + hero.CharacterView.name);
        jumpEffect.SetActive(true);
        hero.cachedRigidBody2D.AddForce(force);
    }
}
