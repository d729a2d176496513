/*
 * Runs a battle countdown in milliseconds and ends the player's game when it reaches zero. Init
 * sets the limit and shows it, but nothing counts down until StartCountDown runs, either directly
 * or through the onPlayerTriggerStart notification. Update then subtracts frame time, refreshes
 * the label, and restyles it once per counted second. AddTime extends the limit and shows a popup.
 * The OnPlayerFinishGame notification stops the count and closes the menu.
 */
using System.Collections;
using UnityEngine;
using RalbeTia.Models;

public class CountDownMenu : URMenuBase
{
    public UILabel counDown;
    public UILabel addTime;
    public Transform addTimeEffect;
    public Transform timeUpEffect;
    Animator anim;
    int timeLimit;
    bool playerFinished;
    bool isStart;
    int oldTime;
    /// <summary>
    /// Milliseconds. At or below 10000, which is ten seconds, the label switches to the urgent
    /// style.
    /// </summary>
    const int Urgency_Time = 10000;
    public override void onStart()
    {
        anim = GetComponent<Animator>();
        NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerFinishGame");
        SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");

    }

    public void onPlayerTriggerStart() {
        StartCountDown();
    }

    public void Init(int timeSeconds)
    {
        // Seconds become milliseconds. oldTime starts equal to the limit, so the first restyle
        // comes one second after counting begins.
        timeLimit = 1000 * timeSeconds;
        oldTime = timeLimit;
        string tstr = ConvertTimeToStringHMMs(timeSeconds * 1000);
        // Only the text after the first three characters of the formatted time is shown, here and
        // in every later display update.
        counDown.text = tstr.Substring(3);
    }

    void OnPlayerFinishGame(Notification e)
    {
        this.addTime.cachedGameObject.SetActive(false);
        this.playerFinished = true;
        this.unpopMe();
    }

    void Update()
    {
        if (isStart && !playerFinished)
        {
            timeLimit -= (int)(Time.deltaTime * 1000);
            if (Time.frameCount % 2 == 0)
            {
                string minSecServer = ConvertTimeToStringHMMs(timeLimit);
                counDown.text = minSecServer.Substring(3);
            }
            // Fires each time at least 1000 ms have been counted since the last restyle, then
            // moves oldTime to the current value.
            if (oldTime - timeLimit >= 1000)
            {
                this.AdjustTimeDsp(timeLimit);
                oldTime = timeLimit;
            }
            if (timeLimit <= 0)
            {
                // Counting stops here, the condition is marked failed, and the player's game is
                // finished with -1.
                isStart = false;
                counDown.text = "00:00";
                if (!playerFinished)
                {
                    addTime.cachedGameObject.SetActive(false);
                    SparkSingleton<PVELevelConfig>.Instance.SetCondtionFail();
                    ClientBattleManager.Instance.PlayerFinishGame(Player.Instance, -1);
                }
            }
        }
    }

    public void StartCountDown()
    {
        isStart = true;
        this.PopGuideIfNeed();

    }

    IEnumerator FakeStartCountDown()
    {
        yield return new WaitForSeconds(1);
        int redress = 900;
        while (timeLimit > 0)
        {
            yield return new WaitForSeconds(0.02f);
            // Shows timeLimit plus an offset that starts at 900, falls by 20 every 0.02 s, and
            // returns to 900 after passing 0.
            int dspTime = timeLimit <= 0 ? 0 : timeLimit + redress;
            string minSecServer = ConvertTimeToStringHMMs(dspTime);
            counDown.text = minSecServer.Substring(3);
            redress -= 20;
            if (redress < 0)
            {
                redress = 900;
            }
        }
    }
    /// <summary>
    /// 加时
    /// </summary>
    /// <param name="time">传入增加的秒数</param>
    public void AddTime(float time)
    {
        StartCoroutine(AddLimitTime(time));
    }

    IEnumerator AddLimitTime(float time)
    {
        anim.Play("empty");
        yield return new WaitForEndOfFrame();
        int addtionTime= (int)(Player.Instance.heroAttr.pickUpTimeAddValue * 1000);
        // Adds the requested seconds plus the hero's pickup bonus, both in milliseconds. Resetting
        // oldTime delays the next restyle by a full second. Example: time 5 with bonus 0.5 adds
        // 5500 ms and shows +5.5.
        timeLimit += (int)(time * 1000) + addtionTime;
        oldTime = timeLimit;
        addTime.parent.cachedTransform.position = WorldPosToUIPos(Player.Instance.cachedTransform.position + 1.2f * Vector3.up);
        float dspTime = time + Player.Instance.heroAttr.pickUpTimeAddValue;
        addTime.text = "+" + dspTime.ToString("#.0") + "秒";
        anim.Play("addTime");
        this.PlayLimitTimeEffect();
    }

    void PlayLimitTimeEffect()
    {
        // Turning the effect off and on again restarts it even when it is already active.
        addTimeEffect.gameObject.SetActive(false);
        addTimeEffect.gameObject.SetActive(true);
    }

    void AdjustTimeDsp(int timeMs)
    {
        if (timeMs <= Urgency_Time)
        {
            counDown.cachedTransform.localScale = Vector3.one * 1.3f;
            counDown.color = new Color(0.6392157f, 0.09411765f, 0.09411765f, 1);
            timeUpEffect.gameObject.SetActive(false);
            timeUpEffect.gameObject.SetActive(true);
            // The label is set to 1.3 scale and tweened back to 1 over one second, so each urgent
            // second pulses once.
            TweenScale.Begin(counDown.cachedGameObject, 1, Vector3.one);
            SparkSingleton<AudioManager>.Instance.PlaySound(AudioManager.SoundType.time);
        }
        else
        {
            timeUpEffect.gameObject.SetActive(false);
            counDown.cachedTransform.localScale = Vector3.one;
            counDown.color = new Color(1, 1, 1, 1);

        }
    }

    private void PopGuideIfNeed() {
        if ((UserData.Instance.starBestLevel < 20) &&
          (SparkSingleton<GuideManagerEx>.Instance != null))
        {
            SparkSingleton<GuideManagerEx>.Instance.ActiveGuide(GuideManagerEx.GuideId.ID2105);
        }
    }
}
