/*
 * Runs a cutscene when a Player enters. It freezes the player in StandBy, stops camera follow,
 * fades out the battle UI and slides the hero's camera child to CamTargetPos over MOVE_TIME. It
 * then shows an optional story, plays the animation, pops a skip menu after a second and, once the
 * animation finishes, shows a second optional story. A linked NextMove receives the same camera
 * and repeats the sequence at its own target. The last trigger in the chain moves the camera back
 * over the player's CameraHolder and restores running, camera follow and the UI.
 */
using Spark;
using UnityEngine;
using System.Collections;
using Protocol;

public class TrigMoveCamAndPlayAnim : SparkBehaviour
{
    /// <summary>
    /// This is the camera transform MoveCam moves. It is set on entry, or handed over by the
    /// previous trigger through SetNextMove, and it is passed on to NextMove.
    /// </summary>
    UnityEngine.Transform heroCam;
    Camera mainCam;
    public Transform CamTargetPos;
    public int StoryBeforeAnim;
    public EventDelegate onPlayAnimBefore;
    public Animator PlayAnimator;
    public string AnimName;
    public EventDelegate onPlayAnimAfter;
    public int StoryAfterAnim;

    public float MOVE_TIME = 3f;

    public TrigMoveCamAndPlayAnim NextMove;

    public void Start()
    {
        mainCam = Camera.main;
    }

    /// <summary>
    /// Entry point for a chained trigger, started without any player entry. It reuses the previous
    /// trigger's camera and keeps its z, so only x and y move toward CamTargetPos.
    /// </summary>
    public void SetNextMove(Transform cam)
    {
        heroCam = cam;

        Vector3 heroCamStartPos = heroCam.position;
        Vector3 heroCamEndPos = new Vector3(CamTargetPos.position.x, CamTargetPos.position.y, cam.position.z);

        StartCoroutine(MoveCam(MOVE_TIME, heroCamStartPos, heroCamEndPos, onCamMoveToFinish));
    }

	void OnTriggerEnter2D(Collider2D other)
	{
        var hero = other.GetComponent<Player>();
        if (hero == null)
        {
            return;
        }

        // The player is held in place for the cutscene. onCamMoveBackFinish sets CanStand back to
        // true and plays "run".
        hero.CanStand = false;

        hero.cachedRigidBody2D.velocity = Vector3.zero;
        hero.playerAnimator.Play("StandBy");

        PlayerCamera camera = mainCam.GetComponent<PlayerCamera>();
        if(camera != null)
        {
            camera.StartFollow = false;
        }
        

        var panel = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
        if (panel != null)
        {
            panel.GetComponent<Animator>().Play("UIFadeOut");
        }

        // The player needs a CameraHolder child, and its first child is the camera that gets
        // moved.
        Transform CamHolder = hero.cachedTransform.Find("CameraHolder");

        heroCam = CamHolder.GetChild(0);
        Vector3 heroCamStartPos = heroCam.position;
        Vector3 heroCamEndPos = new Vector3(CamTargetPos.position.x, CamTargetPos.position.y, heroCamStartPos.z);

        StartCoroutine(MoveCam(MOVE_TIME, heroCamStartPos, heroCamEndPos, onCamMoveToFinish));
    }

    IEnumerator MoveCam(float duation, Vector3 startPos, Vector3 endPos, System.Action onMoveFinish)
    {
        var t = 0f;

        // Each frame adds its share of the duration to t. For example, a duration of 3 at 60 fps
        // adds about 0.0056 per frame and finishes after about 180 frames. Lerp clamps t, so the
        // last step lands exactly on endPos. A duration of 0 makes t infinite and ends the loop
        // after one frame.
        while (t < 1f)
        {
            t += Time.deltaTime / duation;
            heroCam.position = Vector3.Lerp(startPos, endPos, t);
            yield return null;
        }

        if (onMoveFinish != null)
        {
            onMoveFinish();
        }

        yield break;
    }

    IEnumerator moveToFinish()
    {
        // A StoryBeforeAnim of 0 means no story. Otherwise the dialog coroutine is awaited before
        // the animator is shown.
        if (StoryBeforeAnim != 0)
        {

            yield return StartCoroutine(SparkSingleton<StoryManager>.Instance.ShowStoryDialog(StoryBeforeAnim));
        }

        PlayAnimator.gameObject.SetActive(true);
        PlayAnimator.Play(AnimName);

        // The skip menu appears one second later without blocking. onPlayAnimBefore runs in the
        // same frame, right after Play.
        StartCoroutine(PopSkipMenu());

        if (onPlayAnimBefore != null)
        {
            onPlayAnimBefore.Execute();
        }
    }

    void onCamMoveToFinish()
    {
        StartCoroutine(moveToFinish());
    }

    IEnumerator PopSkipMenu()
    {
        yield return new WaitForSeconds(1f);
        var skip = SparkSingleton<UIManager>.Instance.popMenu<SkipMenuLogic>("SkipMenu", true);
        // The skip menu is given the animator and OnPlayAnimFinish. That public method is the step
        // that moves the sequence on.
        skip.Init(PlayAnimator, OnPlayAnimFinish);
    }

    /// <summary>
    /// Hides the animation object, then continues in a coroutine so the after-animation story can
    /// be awaited.
    /// </summary>
    public void OnPlayAnimFinish()
    {
        PlayAnimator.gameObject.SetActive(false);

        StartCoroutine(playAnimFinish());
    }

    IEnumerator playAnimFinish()
    {
        // Order: close the skip menu, run onPlayAnimAfter, then await the optional story, with 0
        // meaning none.
        SparkSingleton<UIManager>.Instance.unpopMenu<SkipMenuLogic>();

        if (onPlayAnimAfter != null)
        {
            onPlayAnimAfter.Execute();
        }

        if (StoryAfterAnim != 0)
        {

            yield return StartCoroutine(SparkSingleton<StoryManager>.Instance.ShowStoryDialog(StoryAfterAnim));
        }

        // NextMove takes over the same camera transform, so control passes down the chain and this
        // trigger does nothing more.
        if (NextMove != null)
        {
            NextMove.SetNextMove(heroCam);
        }
        else
        {
            // The return target is read now, so the camera flies to where the player is at this
            // moment, not to where it was on entry.
            Transform CamHolder = Player.Instance.cachedTransform.Find("CameraHolder");

            Vector3 heroCamStartPos = heroCam.position;
            Vector3 heroCamEndPos = new Vector3(CamHolder.position.x, CamHolder.position.y, heroCamStartPos.z);

            StartCoroutine(MoveCam(MOVE_TIME, heroCamStartPos, heroCamEndPos, onCamMoveBackFinish));
        }
    }

    /// <summary>
    /// Reverses the entry steps: lets the player stand and run again, resumes camera follow and
    /// fades the battle UI back in.
    /// </summary>
    void onCamMoveBackFinish()
    {
        Player.Instance.CanStand = true;
        Player.Instance.playerAnimator.Play("run");

        PlayerCamera camera = mainCam.GetComponent<PlayerCamera>();
        if (camera != null)
        {
            camera.StartFollow = true;
        }

        var panel = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
        if (panel != null)
        {
            panel.GetComponent<Animator>().Play("UIFadeIn");
        }
    }

    public void ShowStory()
    {
    }

}
