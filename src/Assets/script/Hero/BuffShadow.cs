/*
 * Leaves fading afterimages behind a fast hero. Every 0.18 seconds, while speed exceeds 2,
 * BuffShadow clones the hero's view into frozen ShowShadow copies, up to three. After that it
 * recycles the oldest copy by copying the live pose into it and moving it back behind the hero.
 * ShowShadow fades each copy's sprites from 0.8 alpha to zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BuffShadow : SparkBehaviour
{
    private const int SHADOW_MAX_COUNT = 3;
    private GameObject shadow;
    private Animator animator;
    private Hero owner;
    private float sampleTime = 0.18f;
    /// <summary>
    /// A first-in, first-out pool. Once it holds SHADOW_MAX_COUNT copies, new afterimages reuse the
    /// oldest copy instead of cloning.
    /// </summary>
    private Queue<ShowShadow> shadows = new Queue<ShowShadow>();
    // Use this for initialization
    void Start()
    {
        owner = GetComponent<Hero>();
        shadow = owner.currentView.cachedGameObject;
        animator = shadow.GetComponent<Animator>();
        StartCoroutine(ShowShadow());
    }

    IEnumerator ShowShadow()
    {
        while (true)
        {
            yield return new WaitForSeconds(sampleTime);      
            if (owner.cachedRigidBody2D.velocity.magnitude > 2f)
            {
                if (shadows.Count < SHADOW_MAX_COUNT)
                {
                    GameObject shadowClone = shadow.Clone();
                    shadowClone.transform.SetParent(shadow.transform.parent);
                    // New clones start one unit left of the view in the parent's local space and
                    // keep the view's scale.
                    shadowClone.transform.localPosition = shadow.transform.localPosition + Vector3.left;
                    shadowClone.transform.localScale = shadow.transform.localScale;
                    // The animator is disabled so the clone stays frozen in its cloned pose.
                    shadowClone.GetComponent<Animator>().enabled = false;

                    ShowShadow showComp = shadowClone.AddComponent<ShowShadow>();
                    // A rate of 2 makes the fade last half a second. Passing false pins the clone
                    // to its spawn position instead of letting it follow the parent.
                    showComp.Show(2f, false);

                    shadows.Enqueue(showComp);
                }
                else
                {
                    ShowShadow showComp = shadows.Dequeue();
                    Animator anim = showComp.cachedGameObject.GetComponent<Animator>();
                    anim.enabled = true;
                    this.AnimClone(animator, anim);
                    // The recycled animator is enabled for one frame so Play takes effect, then
                    // disabled to freeze the copied pose.
                    yield return null;
                    anim.enabled = false;
                    // Reused copies go 0.4 units left of the view in world space, and their fade
                    // restarts.
                    showComp.ResetShadow(shadow.transform.position + 0.4f * Vector3.left);
                    shadows.Enqueue(showComp);
                }
            }
        }
    }

    private void AnimClone(Animator from, Animator to)
    {
        // Copies layer 0's current state and normalized time, so the copy matches the pose at this
        // moment.
        AnimatorStateInfo info = from.GetCurrentAnimatorStateInfo(0);
        to.Play(info.nameHash, 0, info.normalizedTime);
    }
}

public class ShowShadow : SparkBehaviour
{
    public Vector3 initPos;

    SpriteRenderer[] sprites;
    float t = 0;
    bool isFinish;
    bool firstTime = true;
    float _alphaRation = 1;
    bool _moveWithParent = true;

    public void Show(float alphaRation, bool moveWithParent)
    {
        this.initPos = this.cachedTransform.position;
        this._alphaRation = alphaRation;
        this._moveWithParent = moveWithParent;
        if (sprites == null)
        {
            this.sprites = this.GetComponentsInChildren<SpriteRenderer>();
        }
    }
    public void ResetShadow(Vector3 pos)
    {
        this.initPos = pos;
        this.cachedTransform.position = pos;
        this.t = 0;
        this.firstTime = true;
        this.isFinish = false;

        // Gathers the sprites again, raises each RGB channel by 0.2 and sets alpha to 0.8, the
        // value the fade starts from.
        this.sprites = this.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < sprites.Length; i++)
        {
            Color col;
            col.r = sprites[i].color.r + 0.2f;
            col.g = sprites[i].color.g + 0.2f;
            col.b = sprites[i].color.b + 0.2f;
            col.a = (0.8f);
            sprites[i].color = col;
        }
    }
    void Update()
    {
        if (isFinish)
        {
            return;
        }
        // t grows by the rate times the frame time. At rate 2, t reaches 1 after 0.5 s, the Lerp
        // gives alpha 0, and the copy stops updating until ResetShadow.
        t += _alphaRation * Time.deltaTime;

        if (!_moveWithParent)
        {
            cachedTransform.position = initPos;
        }
        for (int i = 0; i < sprites.Length; i++)
        {
            Color col = Color.white;
            col.a = Mathf.Lerp(0.8f, 0, t);
            if (col.a == 0)
            {
                isFinish = true;
            }
            if (firstTime)
            {
                col.r = sprites[i].color.r - 0.2f;
                col.g = sprites[i].color.g - 0.2f;
                col.b = sprites[i].color.b - 0.2f;
                firstTime = false;
            }
            else
            {
                col.r = sprites[i].color.r;
                col.g = sprites[i].color.g;
                col.b = sprites[i].color.b;
            }
            sprites[i].color = col;
        }
    }

}
