/*
 * Plays a cutscene when the player enters the trigger. PlayerCamera following is stopped and the
 * battle UI fades out. Then, in parallel over MOVE_TIME_BEFORE, time slows to SLOW_TIME_SCALE
 * while the ProCamera2D transform pans to CamTargetPos. When the pan ends, moveToFinish starts the
 * AI run and can show an optional story with time frozen. It then brings time back to 1 while the
 * camera pans back to the player, fades the UI in and re-enables following. Camera motion uses
 * unscaled time throughout, so durations stay in real seconds despite the slowdown.
 */
using System;
using System.Collections;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class TrigSlowdownAndMoveCam : MonoBehaviour
{
    private Transform heroCam;
    public Transform CamTargetPos;
    public AI black;
    private Camera mainCam;
    public int moveFinishStoryId;
    public GameObject moveFinishAni;

    public float MOVE_TIME_BEFORE = 1f;
    public float MOVE_TIME_AFTER = 2f;
    public float SLOW_TIME_SCALE = 0.1f;
    public float MOVE_FINISH_WAIT_TIME = 1.5f;

    public void Start()
    {
        // Cached once here; OnTriggerEnter2D and moveToFinish both read it.
        this.mainCam = Camera.main;
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        Player player = collision.GetComponent<Player>();
        if (player == null)
        {
            return;
        }
        PlayerCamera pCam = this.mainCam.GetComponent<PlayerCamera>();
        if (pCam != null)
        {
            pCam.StartFollow = false;
            pCam.StopFollow();
        }
        BattleMenuLogic battle = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
        battle.GetComponent<Animator>().Play("UIFadeOut");
        this.heroCam = ProCamera2D.Instance.transform;
        Vector3 startPos = this.heroCam.position;
        // Keeps the camera's own z so only x and y change.
        Vector3 endPos = new Vector3(this.CamTargetPos.position.x, this.CamTargetPos.position.y, startPos.z);
        this.StartCoroutine(this.lerpTimeScale(this.MOVE_TIME_BEFORE, this.SLOW_TIME_SCALE));
        this.StartCoroutine(this.MoveCam(this.MOVE_TIME_BEFORE, startPos, endPos, delegate
        {
            this.StartCoroutine(this.moveToFinish());
        }));
    }

    private IEnumerator lerpTimeScale(float TimeChangeDuration, float TargetTimeScale)
    {
        float startTime = Time.realtimeSinceStartup;
        float endTime = startTime + TimeChangeDuration;
        while (Time.realtimeSinceStartup < endTime)
        {
            yield return new WaitForEndOfFrame();
            // Lerps from 1 toward the target by the real-time fraction elapsed, e.g. duration 1
            // and target 0.1 at the halfway point give 0.55.
            float midScale = Mathf.Lerp(1, TargetTimeScale, (Time.realtimeSinceStartup - startTime) / TimeChangeDuration);
            Time.timeScale = midScale;
            // Scaling fixedDeltaTime with timeScale keeps about 50 physics steps per real second,
            // so slowed motion still steps smoothly.
            Time.fixedDeltaTime = midScale * 0.02f;
            yield return null;
        }
        // The loop can exit before the fraction reaches 1, so the exact target is set here.
        Time.timeScale = TargetTimeScale;
        Time.fixedDeltaTime = TargetTimeScale * 0.02f;
    }

    private IEnumerator MoveCam(float duation, Vector3 startPos, Vector3 endPos, Action onMoveFinish)
    {
        float t = 0f;
        while (t < 1f)
        {
            // Uses unscaledDeltaTime so the pan takes duation real seconds even while time is
            // slowed.
            t += Time.unscaledDeltaTime / duation;
            this.heroCam.position = Vector3.Lerp(startPos, endPos, t);
            yield return null;
        }
        if (onMoveFinish != null)
        {
            onMoveFinish();
        }
    }

    private IEnumerator moveToFinish()
    {
        if (moveFinishAni != null)
        {
            moveFinishAni.SetActive(true);
        }        
        this.black.startRun();
        SparkSingleton<ClientBattleManager>.Instance.addHero(this.black);
        OneBattleRation battleRation = new OneBattleRation();
        battleRation.missile = 0;
        battleRation.speed = 0f;
        battleRation.staminaRatio = 1f;
        this.black.InitAIAttr(battleRation);

        if (this.black.ShowOnRunProgBar)
        {
            this.PostEvent(EvtType.OnShowRunSlider, ClientBattleManager.Evt2String[EvtType.OnShowRunSlider], black);
        }
        yield return this.StartCoroutine(this.WaitForRealSeconds(this.MOVE_FINISH_WAIT_TIME));

        if (moveFinishStoryId != 0)
        {
            // Time stops completely while the story dialog runs, then goes back to the slowed
            // scale, because the ramp back to 1 comes afterwards.
            Time.timeScale = 0f;
            yield return this.StartCoroutine(SparkSingleton<StoryManager>.Instance.ShowStoryDialog(this.moveFinishStoryId, null, false));
            Time.timeScale = this.SLOW_TIME_SCALE; 
        }
        Hero heroData=black.GetComponent<Hero>();
        heroData.Energy=22f;
        black.GetComponent<EscapeBlackMan>().Track();
        
        // The ramp to normal speed runs alongside the two pans below, which last MOVE_TIME_AFTER
        // each.
        this.StartCoroutine(this.lerpTimeScale(this.MOVE_TIME_AFTER, 1));
        float t = 0f;
        Vector3 startPos = heroCam.position;
        // Captured once, so this first pan heads to where the player stood at this moment.
        Vector3 endPos = Player.Instance.transform.position;
        
        while (t < 1) {
            t += Time.unscaledDeltaTime / this.MOVE_TIME_AFTER;
            if (t > 1) {
                t = 1;
            }
            
            heroCam.position = Vector3.Lerp(startPos, new Vector3(endPos.x, endPos.y, heroCam.position.z), t);
            yield return null;
        }
        startPos = heroCam.position;
        t = 0f;
        while (t < 1) {
            t += Time.unscaledDeltaTime / this.MOVE_TIME_AFTER;
            if (t > 1) {
                t = 1;
            }
            // The player position is read every frame here, so the camera closes in on a point
            // offset (+3, +2) from the moving player.
            Vector3 p = Player.Instance.transform.position;
            heroCam.position = Vector3.Lerp(startPos, new Vector3(p.x+3f, p.y+2f, heroCam.position.z), t);
            yield return null;
        }

        BattleMenuLogic battle = SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>();
        battle.GetComponent<Animator>().Play("UIFadeIn");
        PlayerCamera pCam = this.mainCam.GetComponent<PlayerCamera>();
        if (pCam != null)
        {
            // Following resumes only through StartFollow.
            pCam.StartFollow = true;
        }
    }
}
