/*
 * Pet skill button that makes the pet double-jump using a temporary Rigidbody2D, then lands it
 * back at its start height with a UI camera shake. BtnClick records the start height and gives the
 * first upward push. Update runs the rest as a small state machine driven by the pet's height in
 * the current frame versus the last one.
 */
using UnityEngine;
using System.Collections;

public class UIShowPetSkill3010 : UIShowPetSkillBase {

    Animator anim;
    bool jumpInited = false;
    bool jumpTwiceReady = false;
    float startHeight;
    float jumpPower = 200;
    float preHeight;
    
    public override void BtnClick()
    {
        if (!CanClick)
        {
            return;
        }
        base.BtnClick();
        // The height saved here is both the floor the pet lands back on and the trigger for ending
        // the jump in Update.
        startHeight = PetGo.position.y;
        jumpInited = true;
        JumpUp(anim);

    }

    /// <summary>
    /// Finds the Animator lazily. When the pet starts to drop (lower than last frame) while the
    /// second jump is armed, it jumps again. When the pet falls below startHeight, it removes the
    /// body and snaps the pet back to startHeight, which stops the fall.
    /// </summary>
    public void Update()
    {
        if (!anim)
        {
            anim = PetGo.GetComponentInChildren<Animator>();
        }
        if (preHeight > PetGo.position.y && jumpTwiceReady)
        {
            JumpTwice(anim);
        }
        if (jumpInited)
        {
            if (startHeight > PetGo.position.y)
            {
                Destroy(PetGo.GetComponent<Rigidbody2D>());
                PetGo.position = new Vector3(PetGo.position.x, startHeight, PetGo.position.z);
                StartCoroutine(ShowEnd());
            }
        }
        // Saving the height at the end of every frame is what lets the next frame spot the turn
        // from rising to falling.
        preHeight = PetGo.position.y;
    }

    /// <summary>
    /// Uses the UI camera's Animator, or adds one with the CameraShake controller. It plays
    /// "shakeUI", returns the pet to "run" after 0.3 seconds, then removes that Animator again.
    /// </summary>
    IEnumerator ShowEnd()
    {
        Animator shake = UICamera.mainCamera.GetComponent<Animator>();
        if (shake == null)
        {
            shake = UICamera.mainCamera.gameObject.AddComponent<Animator>();
            RuntimeAnimatorController control = Resources.Load<RuntimeAnimatorController>("Client/Character/Camera/animator/CameraShake");
            shake.runtimeAnimatorController = control;
        }
        shake.Play("shakeUI");
        yield return new WaitForSeconds(0.3f);
        anim.Play("run");
        Destroy(shake);
    }

    /// <summary>
    /// A Rigidbody2D is added only if missing, then pushed up by 200. Arming jumpTwiceReady lets
    /// Update fire the second jump at the apex.
    /// </summary>
    protected void JumpUp(Animator anim)
    {
        if (!PetGo.gameObject.GetComponent<Rigidbody2D>())
        {
            PetGo.gameObject.AddComponent<Rigidbody2D>();
        }
        PetGo.gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector3(0, jumpPower, 0));
        anim.Play("jumpUP");
        jumpTwiceReady = true;
    }

    /// <summary>
    /// Gives the same 200 upward push and disarms the flag, so only one extra jump happens per
    /// click.
    /// </summary>
    protected void JumpTwice(Animator anim)
    {
        if (!PetGo.gameObject.GetComponent<Rigidbody2D>())
        {
            PetGo.gameObject.AddComponent<Rigidbody2D>();
        }
        PetGo.gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector3(0, jumpPower, 0));
        jumpTwiceReady = false;
        anim.Play("jumpDown");
    }
}
