/*
 * Shows current stamina out of the maximum and, while stamina is below the maximum, a countdown to
 * the next restore. On each enable, CountDown syncs with the server if more than one restore
 * interval has passed since lastHpRestore, then writes the count. It then starts tick, which
 * refreshes from the server whenever the countdown passes zero and hides the timer once stamina is
 * full.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using RalbeTia;
using RalbeTia.Models;
using URP;

public class DisStamiaTime : SparkBehaviour
{
    /// <summary>
    /// Seconds per restore: 600, or ten minutes.
    /// </summary>
    const int RESTORE_INTERVAL = 10 * 60;

    public UILabel hpCount;

    public UILabel DisTime;
    private UserData userdata;
    private bool showAllRestore = false;

    public void OnEnable()
    {
        StartCoroutine(CountDown());
    }

    IEnumerator CountDown()
    {
        if (UserData.Instance == null)
        {
            yield break;
        }
            
        userdata = UserData.Instance;
        userdata.maxHp = UserDataExt.MAX_HP;

        // check if stamia needs restore
        if (ClientTime.Now.toUnixtimestamp() - userdata.lastHpRestore > RESTORE_INTERVAL)
        {
            // need to check the server time
            yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.refreshStamina(delegate(StaminaResult result)
            {
                if (result.Success)
                {
                    userdata.hp = result.Stamia;
                    userdata.lastHpRestore = result.lastRestore;
                }
            }));
        }

        hpCount.text = userdata.hp + "/" + userdata.maxHp;

        // if hp is full, simply show the count
        if (userdata.hp < userdata.maxHp)
        {
            DisTime.gameObject.SetActive(true);
            StartCoroutine(tick());
        }
        else
        {
            DisTime.gameObject.SetActive(false);
        }
    }

    IEnumerator tick()
    {
        while (userdata.hp < userdata.maxHp)
        {
            // The target is the next single restore or, with showAllRestore, the time when all
            // missing points are back. For example, lastHpRestore 1000 and now 1450 gives left
            // 150, shown as 02:30.
            int targetTime = showAllRestore ? (userdata.maxHp - userdata.hp) * RESTORE_INTERVAL + userdata.lastHpRestore : userdata.lastHpRestore + RESTORE_INTERVAL;
            var left = targetTime - ClientTime.Now.toUnixtimestamp();
            if (left < 0)
            {
                yield return StartCoroutine(SparkSingleton<URRestClient>.Instance.refreshStamina(delegate(StaminaResult result)
                {
                    if (result.Success)
                    {
                        userdata.hp = result.Stamia;
                        userdata.lastHpRestore = result.lastRestore;

                        // The count label is rewritten only when the upper bar is not in energy
                        // mode.
                        if (!UpperBarLogic.Instance.isEnergy)
                        {
                            hpCount.text = userdata.hp + "/" + userdata.maxHp;
                        }
                    }
                }));
            }
            else
            {
                DisTime.text = convertToTimeString(left);
                // Waits the current millisecond value divided by 1000 seconds, which is under one
                // second, before the next update.
                yield return new WaitForSeconds((ClientTime.Now.Millisecond % 1000) / 1000.0f);
            }
        }

        DisTime.gameObject.SetActive(false);
    }

    string convertToTimeString(int left)
    {
        var sb = new StringBuilder();
        if (showAllRestore)
        {
            sb.Append("All ");
        }
        // Minutes are not wrapped into hours, so 3725 seconds shows as 62:05.
        sb.Append((left / 60).ToString().PadLeft(2, '0'));
        sb.Append(":");
        sb.Append((left % 60).ToString().PadLeft(2, '0'));
        return sb.ToString();
    }

    internal void switchMode()
    {
    }
}
