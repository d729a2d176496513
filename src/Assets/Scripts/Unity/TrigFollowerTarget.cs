/*
 * Hands a hero over to AIFollow when it enters this trigger, then removes that AIFollow on exit.
 * The first hero that qualifies is latched and starts lerpToStartPos. When lerpTime is positive,
 * that coroutine slides the follower toward a point two units left of the target, waits lerpTime,
 * and then adds the AIFollow. A hero qualifies if it is the preset follower, or if it is the
 * player while no follower is set; in that case the player becomes the follower. Exit handling is
 * switched on three seconds later, and only by the player branch.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class TrigFollowerTarget : MonoBehaviour
{
    private Hero trigHero;
    public Hero follower;
    public float lerpTime;
    public Hero target;
    private bool enableExit;

    private IEnumerator lerpToStartPos(Hero hero)
    {
        if (this.lerpTime > 0.0f)
        {
            this.StartCoroutine(this.move(this.follower, this.target, this.lerpTime));
            // The wait matches the slide's length, so AIFollow is added only after the slide has
            // run its course.
            yield return this.StartCoroutine(this.WaitForRealSeconds(this.lerpTime));
        }
        AIFollow aif = hero.gameObject.AddComponent<AIFollow>();
        aif.target = this.target;
        aif.follower = this.follower;
    }

    private IEnumerator move(Hero follower, Hero target, float lerpTime)
    {
        Vector3 startPos = follower.cachedTransform.position;
        float t = 0f;
        while (t < 1f)
        {
            // t uses scaled deltaTime, and the target position is read again each frame, so the
            // end point moves with the target; Vector3.Lerp clamps t once it passes 1.
            t += Time.deltaTime / lerpTime;
            follower.cachedTransform.position = Vector3.Lerp(startPos, target.cachedTransform.position + 2 * Vector3.left, t);
            yield return null;
        }
    }

    private void EnableTriggerExit()
    {
        this.enableExit = true;
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        Hero hero = collision.GetComponent<Hero>();
        if (hero == null)
        {
            return;
        }
        // trigHero is set once and never cleared here, so later entries do nothing.
        if (this.trigHero != null)
        {
            return;
        }

        if (hero == this.follower && target)
        {
            this.trigHero = hero;
            this.StartCoroutine(this.lerpToStartPos(hero));

        }
        else if (hero == Player.Instance && this.follower == null && target)
        {
            this.trigHero = hero;
            this.follower = Player.Instance;
            this.StartCoroutine(this.lerpToStartPos(hero));
            // Invoked by name after 3 seconds of scaled time; until then the exit handler returns
            // early.
            this.Invoke("EnableTriggerExit", 3);
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (!this.enableExit)
        {
            return;
        }
        Hero hero = collision.GetComponent<Hero>();
        if (hero == null)
        {
            return;
        }
        if (hero == this.follower && target)
        {
            UnityEngine.Object.Destroy(hero.GetComponent<AIFollow>());
        }
        else if (hero == Player.Instance && this.follower == null && target)
        {
            AIFollow a = hero.GetComponent<AIFollow>();
            UnityEngine.Object.Destroy(a);
        }
    }

}
