/*
 * Shows a badge with the number of mails plus friend entries of relation 0. It refreshes once the
 * user lists exist and on each new-mail or friend-request notification. A coroutine waits frame by
 * frame until both lists are loaded before counting. A separate routine can insert one local
 * system mail carrying the config's hp item during fixed hour windows, guarded by a static flag
 * shared by all instances.
 */
using UnityEngine;
using System.Collections;
using RalbeTia.Models;
using System;
using RalbeTia.GameConfig;
using System.Linq;

public class RedIconMail : MonoBehaviour
{
    public GameObject mIcon;
    public UILabel mMailCount;
    /// <summary>
    /// Static, so once any instance has created the bonus mail, no instance creates another while
    /// the class stays loaded.
    /// </summary>
    static bool _isCreateSystemMail=false;
    /// <summary>
    /// Per-instance guard so only one DelayShow waits at a time. A call made during the wait exits
    /// at once and relies on the waiting one to refresh.
    /// </summary>
    bool _isGettingMail = false;

    // Use this for initialization
    void Start()
    {
        // Kept hidden until the lists are available and counted.
        mIcon.SetActive(false);

        StartCoroutine(DelayShow());
        SparkNotification.Instance.AddListener(this, URTCPClient.EVENT_ON_NEW_MAIL);
        SparkNotification.Instance.AddListener(this, URTCPClient.EVENT_ON_ADD_FRIEND_REQ);


    }

    public void onNewMail(SparkEvent e)
    {
        StartCoroutine(DelayShow());
    }

    public void onReceiveAddFriendRequest(SparkEvent e)
    {
        StartCoroutine(DelayShow());
    }

    IEnumerator DelayShow()
    {
        if (_isGettingMail)
        {
            yield break;
        }
        _isGettingMail = true;
        // Polls once per frame; while either list is still null, the guard stays set.
        while (UserData.Instance.friendList==null||UserData.Instance.mailList == null)
        {
            yield return null;
        }
        _isGettingMail = false;

        ShowIcon();
    }

    void ShowIcon()
    {
        int count = 0;

        count = UserData.Instance.mailList.Count;
        // Example: 2 mails and 1 friend entry with relation 0 show 3.
        count += UserData.Instance.friendList.list.Count(f => f.relation == 0);
        if (count == 0)
        {
            mIcon.SetActive(false);
        }
        else
        {
            mIcon.SetActive(true);
            mMailCount.text = count.ToString();
        }
    }

    /// <summary>
    /// Retries once per second until the static flag is set, which only happens when a bonus window
    /// is hit.
    /// </summary>
    IEnumerator CheckBonusMail()
    {
        while (!_isCreateSystemMail)
        {
            GetBonusHPMail();
            yield return new WaitForSeconds(1);
        }
    }

    void GetBonusHPMail()
    {
        if (_isCreateSystemMail||UserData.Instance.mailList==null)
        {
            return;
        }

        bool isTimeToBonus = false;
        double mailTime = 0;
        DateTime currentTime = DateTime.Now;
		// Windows are checked in the order 12:00–13:59, 18:00–19:59 and 21:00–22:59, each only if
		// its daily flag is false; the first match wins.
		if (currentTime.Hour >= 12 && currentTime.Hour < 14 && !UserData.Instance.dailyHp1)
        {
            isTimeToBonus = true;
            // mailTime is the number of minutes between now and the hour subtracted in the
            // matching branch. For example, at 18:30 in the second window it is 30.
            TimeSpan ts = currentTime.Subtract(new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 8, 0, 0));
            mailTime = ts.TotalMinutes;
        }

        if (!isTimeToBonus && currentTime.Hour >= 18 && currentTime.Hour < 20 && !UserData.Instance.dailyHp2)
        {
            isTimeToBonus = true;
            TimeSpan ts = currentTime.Subtract(new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 18, 0, 0));
            mailTime = ts.TotalMinutes;
        }

        if (!isTimeToBonus && currentTime.Hour >= 21 && currentTime.Hour < 23 && !UserData.Instance.dailyHp3)
        {
            isTimeToBonus = true;
            TimeSpan ts = currentTime.Subtract(new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 21, 0, 0));
            mailTime = ts.TotalMinutes;
        }

        if (isTimeToBonus)
        {
            // The flag is set before the item lookup, so there is no retry even when no hp item is
            // configured.
            _isCreateSystemMail = true;
            // Finds the first config key whose ani is "hp". The key is parsed as an int for the
            // mail's item list, followed by the amount 60.
            string hpId = ItemConfig.Instance.Keys.FirstOrDefault(k => ItemConfig.Instance[k].ani == "hp");
            if (!string.IsNullOrEmpty(hpId))
            {
                // The mail time is ClientTime.Now minus mailTime, as unix seconds; at 18:30 it is
                // stamped thirty minutes back. The mail is only added to the local list.
                UserData.Instance.mailList.Add(new MailListData()
                {
                    content = "60体力",
                    items = new System.Collections.Generic.List<int> { Convert.ToInt32(hpId), 60 },
                    time = (int)(SparkExtensions.DataTime2UnixTime(ClientTime.Now.Subtract(TimeSpan.FromMinutes(mailTime)))),
                    sender = 1u,
                    type = (byte)MailType.System,
                    id = 12306u,
                    name = "System"
                });
            }
        }
    }
}
