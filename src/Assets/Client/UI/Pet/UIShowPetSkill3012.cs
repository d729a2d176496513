/*
 * Pet skill button that makes the pet jump, jump again at the apex, then bounce once more with a
 * stronger push near the ground before landing at its start height. Update steps through jump,
 * double jump, bounce and landing using the height in the current frame versus the last one and
 * three flags. BtnClick only records the start height and gives the first push.
 */
using UnityEngine;
using System.Collections;

public class UIShowPetSkill3012 : UIShowPetSkillBase {

    Animator anim;
    bool jumpInited = false;
    bool jumpTwiceReady = false;
    bool bounceReady = false;
    float startHeight;
    float jumpPower = 200;
    float bouncePower = 500;
    float preHeight;
  
    public override void BtnClick()
    {
        if (!CanClick)
        {
            return;
        }
        base.BtnClick();
        startHeight = PetGo.position.y;
        jumpInited = true;
        JumpUp();
    }

    /// <summary>
    /// The else-if chain runs at most one step per frame, in priority order: second jump, then
    /// bounce, then landing. The landing check is skipped on any frame where an earlier step fires.
    /// </summary>
    public void Update()
    {
        if (!anim)
        {
            anim = PetGo.GetComponentInChildren<Animator>();
        }

        if (preHeight > PetGo.position.y && jumpTwiceReady)
        {
            JumpTwice();
            Debug.Log("JumpTwice");
        }
        else if (PetGo.position.y - startHeight < 0.5f && bounceReady)
        {
            BounceGo();
            Debug.Log("BounceGo");
        }
        else if (jumpInited)
        {
            // Falling below startHeight removes the body and snaps the pet back up to startHeight,
            // which ends the motion.
            if (startHeight > PetGo.position.y)
            {
                Destroy(PetGo.GetComponent<Rigidbody2D>());
                PetGo.position = new Vector3(PetGo.position.x, startHeight, PetGo.position.z);
                StartCoroutine(ShowEnd());
                Debug.Log("Destroy");
            }

        }
        // The height kept here is what the next frame compares against to detect the apex.
        preHeight = PetGo.position.y;
    }

    /// <summary>
    /// Returns the pet to "run" 0.3 seconds after landing, with no camera shake.
    /// </summary>
    IEnumerator ShowEnd()
    {
        yield return new WaitForSeconds(0.3f);
        anim.Play("run");
    }

    protected void JumpUp()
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
    /// Disarms the second jump and arms the bounce, which passes control to the bounce branch in
    /// Update.
    /// </summary>
    protected void JumpTwice()
    {
        if (!PetGo.gameObject.GetComponent<Rigidbody2D>())
        {
            PetGo.gameObject.AddComponent<Rigidbody2D>();
        }
        PetGo.gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector3(0, jumpPower, 0));
        anim.Play("jumpDown");
        jumpTwiceReady = false;
        bounceReady = true;
    }

    /// <summary>
    /// A 500 push is larger than the 200 used for the jumps. Clearing the flag limits each click to
    /// a single bounce.
    /// </summary>
    protected void BounceGo()
    {
        if (!PetGo.gameObject.GetComponent<Rigidbody2D>())
        {
            PetGo.gameObject.AddComponent<Rigidbody2D>();
        }
        PetGo.gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector3(0, bouncePower, 0));
        bounceReady = false;
    }
    
}
