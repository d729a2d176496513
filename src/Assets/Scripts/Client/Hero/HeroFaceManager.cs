using UnityEngine;

/// <summary>
/// A hero's expression (client side, on the hero prefab): a prop or a hit shows a face for a while on the face layer
/// of the character's animator, then the face goes back to normal.
/// </summary>
public class HeroFaceManager : SparkBehaviour
{
    public enum FaceType
    {
        Laugh,
        Lazy,
        Surprise,
        Happy,
        Angry,
    }

    private const int FACE_LAYER = 1;
    private const string NORMAL_FACE = "Normal";
    private const float FACE_TIME = 2f;

    private Hero hero;

    public void SetHeroFace(FaceType face)
    {
        if (hero == null)
        {
            hero = GetComponent<Hero>();
        }
        Animator animator = hero.playerAnimator;
        if (animator == null)
        {
            return;
        }
        animator.Play(face.ToString(), FACE_LAYER);
        CancelInvoke("ResetFace");
        Invoke("ResetFace", FACE_TIME);
    }

    void ResetFace()
    {
        if (hero != null && hero.playerAnimator != null)
        {
            hero.playerAnimator.Play(NORMAL_FACE, FACE_LAYER);
        }
    }
}
