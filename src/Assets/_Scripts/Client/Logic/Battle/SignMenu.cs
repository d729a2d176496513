/*
 * Builds and drives the daily sign-in panel: a grid with one cell per configured login day, a
 * refill button for a missed day, and bonus boxes that unlock at cumulative sign counts. Start
 * binds the buttons, and Init can start the InitItems coroutine. InitItems waits for the sign
 * config, rolls its start date forward into the current cycle, builds the cells while counting
 * signed and missed days, and then calls UpdateUI. Progress lives in the UserData signDataNew
 * string: one '0'/'1' character per day, then one per bonus box, then one refill flag. Each button
 * handler sends a server request, patches that string and the cells on success, and calls UpdateUI
 * again.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class SignMenu : MonoBehaviour
{
    public GameObject ImgNoSign = null;
    public GameObject ItemPref = null;
    public UIGrid Grid = null;
    public UILabel TxtMissedCount = null;
    public UI2DSprite[] ImgBoxs = null;
    public BoxCollider BtnRefill = null;
    public BoxCollider BtnSign = null;
    public UISlider[] Sliders = null;
    public BoxCollider[] BtnBonusBox = null;
    public Sprite[] ImgBonusBoxOpen = null;

    /// <summary>
    /// Zero-based position of today in the current sign cycle, counted in whole days from the
    /// config start date. It indexes both the grid cells and the day characters of signDataNew.
    /// </summary>
    private int _todayIndex = 0;
    /// <summary>
    /// Signed days up to and including today. UpdateUI compares it with each bonus box threshold,
    /// and a successful sign or refill raises it.
    /// </summary>
    private int _totalSigned = 0;
    /// <summary>
    /// Unsigned days strictly before today. A value above zero enables the refill button unless the
    /// refill flag is already set.
    /// </summary>
    private int _missedCount = 0;
    private bool _isInited = false;
    /// <summary>
    /// Today's date at midnight, captured in InitItems and reused to relabel today's cell after a
    /// sign.
    /// </summary>
    private DateTime _now;
    private bool?[] _isBoxCanOpen = null; // null - opened, true - can open, false - not reach
    /// <summary>
    /// True while a bonus box opening animation runs. Every click handler returns early while it is
    /// set, so no second request starts mid-effect.
    /// </summary>
    private bool _isPlayingEffect = false;

	private void Start()
	{
        _isInited = true;

        // The template stays hidden; each day cell is a clone of it that InitItems activates.
        ItemPref.SetActive(false);
        ItemPref.transform.FindChild("mask").gameObject.SetActive(true);
        ItemPref.transform.FindChild("noSign").gameObject.SetActive(true);

        // Click handlers are only bound here, so the buttons do nothing before Start has run.
        UIEventListener.Get(BtnRefill.gameObject).onClick = OnBtnRefillClicked;
        UIEventListener.Get(BtnSign.gameObject).onClick = OnBtnSignClicked;

        // All bonus boxes share one handler, which tells them apart by parsing the button's
        // GameObject name as the box index.
        foreach (var box in BtnBonusBox)
        {
            UIEventListener.Get(box.gameObject).onClick = OnBtnBonusBoxClicked;
        }
    }

    public void Init()
    {
        // The scroll view is reset on every call, even when the build below is skipped.
        Grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        // _isInited is set in Start, so the build coroutine is started only when Init is called
        // before Start has run.
        if (_isInited) return;

        StartCoroutine(InitItems());
    }

    private IEnumerator InitItems()
    {
        while (DailySignConfig.Instance == null) yield return null;
        // The start date must be rolled forward before today's index is derived from it; an
        // expired cycle would otherwise give an index past the last cell.
        CheckConfigIsOutDated();

        _now = ClientTime.Now.Date;
        var startTime = DateTime.Parse(DailySignConfig.Instance.startTime);
        // Example: a start on day 1 and today on day 4 gives 3, so the fourth cell is today. The
        // date part of now is used, so the time of day does not shift the index.
        _todayIndex = (int)Mathf.Floor((float)(_now - startTime).TotalDays);

        var scrollView = Grid.transform.parent.GetComponent<UIScrollView>();
        GameObject todayItem = null;

        // One cell per login reward: cell i stands for the start date plus i days and reads its
        // signed state from character i of signDataNew.
        for (int i = 0; i < DailySignConfig.Instance.loginReward.Count; i++)
        {
            var oneRewardConfig = DailySignConfig.Instance.loginReward[i];
            bool isTodaySigned = UserData.Instance.signDataNew[i] == '1';
            DateTime today = startTime.AddDays(i);

            var newItem = ItemPref.Clone();
            newItem.SetActive(true);
            newItem.setParent(Grid.transform);
            var iconPref = ItemConfig.Instance.GetItemIconPrefab(oneRewardConfig.item.ToString());
            iconPref.setParent(newItem.transform.FindChild("icon"));
            var imgIcon = iconPref.FindDescendant("icon");
            imgIcon.GetComponent<BoxCollider>().enabled = true;
            imgIcon.AddComponent<ShowItemInfoLogic>().Init(oneRewardConfig.item);
            imgIcon.AddComponent<UIDragScrollView>().scrollView = scrollView;
            newItem.transform.FindChild("txtNumber").GetComponent<UILabel>().text = oneRewardConfig.quantity.ToString();
            var txtDay = newItem.transform.FindChild("txtDay").GetComponent<UILabel>();
            txtDay.text = today.Month + "月" + today.Day + "日";

            if (i == _todayIndex)
            {
                todayItem = newItem;

                newItem.transform.FindChild("bgCurrent").gameObject.SetActive(true);
                newItem.transform.FindChild("bgOther").gameObject.SetActive(false);

                // The sign button is greyed when today is already signed. Otherwise it is coloured
                // and today's label is replaced with a claim prompt.
                if (isTodaySigned)
                {
                    BtnSign.gameObject.BeGray();
                }
                else
                {
                    BtnSign.gameObject.BeColours();
                    txtDay.text = "今日可领取";
                }
            }
            // The cell after today gets a tomorrow prompt in place of its date.
            if (i == _todayIndex + 1)
                txtDay.text = "明日可领取";
            // Signed cells up to today are masked and counted. Unsigned cells before today get the
            // no-sign marker and count as missed.
            if (i <= _todayIndex && isTodaySigned)
            {
                newItem.transform.FindChild("mask").gameObject.SetActive(true);
                _totalSigned++;
            }
            if (i < _todayIndex && !isTodaySigned)
            {
                _missedCount++;
                newItem.transform.FindChild("noSign").gameObject.SetActive(true);
            }
        }

        // Within the first five days no centering is used. Later days centre the grid on today's
        // cell once the grid has laid out its children.
        if (_todayIndex <= 4)
        {
            Grid.GetComponent<UICenterOnChild>().enabled = false;
        }
        else
        {
            Grid.onReposition = delegate()
            {
                var centerOnChild = Grid.GetComponent<UICenterOnChild>();
                centerOnChild.onStart = delegate()
                {
                    var lastLineFirstItemIndex = 0;
                    // This finds the index of the first cell in the last grid row. Example: 30
                    // rewards at 5 per line gives 25, and 32 rewards at 5 per line gives 30.
                    if (DailySignConfig.Instance.loginReward.Count % Grid.maxPerLine == 0)
                    {
                        lastLineFirstItemIndex = DailySignConfig.Instance.loginReward.Count - Grid.maxPerLine;
                    }
                    else
                    {
                        lastLineFirstItemIndex = DailySignConfig.Instance.loginReward.Count / Grid.maxPerLine * Grid.maxPerLine;
                    }

                    // When today is in the last row, the centering uses spring strength 100. Once
                    // it finishes, the scroll view springs another 60 units down.
                    if (_todayIndex >= lastLineFirstItemIndex)
                    {
                        centerOnChild.onFinished = delegate()
                        {
                            SpringPanel.Begin(scrollView.gameObject, scrollView.transform.localPosition - Vector3.up * 60f, 20f);
                        };
                        centerOnChild.springStrength = 100f;
                    }
                    centerOnChild.CenterOn(todayItem.transform);
                    // Right after this one call, strength is set to zero and the scroll view's
                    // link to the centerer is cleared. Centering therefore happens once, and later
                    // drags are not snapped back to a child.
                    centerOnChild.springStrength = 0f;
                    centerOnChild.onCenter = null;

                    Grid.transform.parent.GetComponent<UIScrollView>().centerOnChild = null;
                };
            };
        }

        // Triggers the layout that fires onReposition, which arms the one-time centering above.
        Grid.repositionNow = true;

        UpdateUI();
    }

    /// <summary>
    /// Recomputes the refill button, the bonus box states and the progress sliders from the
    /// counters and signDataNew. It is called after the build, after each successful request and on
    /// each re-enable.
    /// </summary>
    private void UpdateUI()
    {
        TxtMissedCount.text = "漏签天数：" + _missedCount.ToString();
        
        // The refill flag is the character right after all day and box characters, at index
        // loginReward.Count + extraReward.Count.
        bool isRefilled = UserData.Instance.signDataNew[DailySignConfig.Instance.loginReward.Count + DailySignConfig.Instance.extraReward.Count] == '1';
        if (_missedCount <= 0 || isRefilled)
        {
            if (isRefilled)
                BtnRefill.transform.FindChild("txt").GetComponent<UILabel>().text = "已补签";

            BtnRefill.gameObject.BeGray();
        }
        else
        {
            BtnRefill.gameObject.BeColours();
        }

        // Allocated once; every entry is rewritten on each call.
        if (_isBoxCanOpen == null) _isBoxCanOpen = new bool?[DailySignConfig.Instance.extraReward.Count];
        // The box characters sit directly after the day characters.
        var allBonusSigned = UserData.Instance.signDataNew.Substring(DailySignConfig.Instance.loginReward.Count, DailySignConfig.Instance.extraReward.Count);
        for (int i = 0; i < allBonusSigned.Length; i++)
        {
            var anim = BtnBonusBox[i].GetComponent<Animator>();
            var extraReward = DailySignConfig.Instance.extraReward[i];

            // Below its threshold a box stays clickable but idle, and a click shows its contents
            // instead of opening it.
            if (_totalSigned < extraReward.total)
            {
                anim.enabled = false;
                BtnBonusBox[i].enabled = true;
                _isBoxCanOpen[i] = false;
            }
            else
            {
                if (allBonusSigned[i] == '0') // active, canOpen
                {
                    BtnBonusBox[i].enabled = true;
                    anim.enabled = true;
                    anim.Play("0");
                    _isBoxCanOpen[i] = true;
                }
                else // inactive, opened
                {
                    BtnBonusBox[i].enabled = false;
                    ImgBoxs[i].sprite2D = ImgBonusBoxOpen[i];
                    anim.enabled = false;
                    _isBoxCanOpen[i] = null;
                }
            }
        }

        // All bars are zeroed first because the loop below stops at the first unreached threshold
        // and leaves later bars untouched.
        foreach (var item in Sliders)
        {
            item.value = 0;
        }
        
        // Each bar covers the span between the previous threshold and its own. Example: thresholds
        // 7 and 15 with 10 signed days give bar 0 full and bar 1 at (10-7)/(15-7) = 0.375.
        for (int i = 0; i < allBonusSigned.Length; i++)
        {
            var extraReward = DailySignConfig.Instance.extraReward[i];
            if (_totalSigned >= extraReward.total) // extra reward is gettable
            {
                Sliders[i].value = 1;
            }
            else // extra reward is not gettable
            {
                if (i == 0)
                {
                    Sliders[i].value = (float)_totalSigned / (float)extraReward.total;
                }
                else
                {
                    var lastExtraRewardTotal = DailySignConfig.Instance.extraReward[i - 1].total;
                    Sliders[i].value = (float)(_totalSigned - lastExtraRewardTotal) / (float)(extraReward.total - lastExtraRewardTotal);
                }
                // Only the first unreached bar gets a partial value.
                break;
            }
        }
    }

    /// <summary>
    /// On success the reward is applied and shown, and today's character is set to '1'. The count
    /// rises, and today's cell is masked and relabelled with its date before the UI refresh. On
    /// failure the server message pops up and nothing local changes.
    /// </summary>
    void OnBtnSignClicked(GameObject btn)
    {
        if (_isPlayingEffect) return;

        StartCoroutine(URRestClient.Instance.RequestSignIn(result =>
        {
            if (result.Success)
            {
                ProcessReward(result);
                var strArr = UserData.Instance.signDataNew.ToCharArray();
                strArr[_todayIndex] = '1';
                UserData.Instance.signDataNew = new string(strArr);
                _totalSigned++;
                
                Grid.GetChild(_todayIndex).transform.FindChild("noSign").gameObject.SetActive(false);
                Grid.GetChild(_todayIndex).transform.FindChild("mask").gameObject.SetActive(true);
                Grid.GetChild(_todayIndex).transform.FindChild("txtDay").GetComponent<UILabel>().text = _now.Month + "月" + _now.Day + "日";
                BtnSign.gameObject.BeGray();
                UpdateUI();

                ActivityManager.Instance.IsNeedDailySign = false;
            }
            else
            {
                UIManager.Instance.PopCommonMenu(result.Message);
            }
        }));
    }

    /// <summary>
    /// A successful refill also sets the refill flag, which UpdateUI reads to grey the button, so
    /// it works once per cycle.
    /// </summary>
    void OnBtnRefillClicked(GameObject btn)
    {
        if (_isPlayingEffect) return;

        StartCoroutine(URRestClient.Instance.RequestRefillSign(result =>
        {
            if (result.Success)
            {
                ProcessReward(result);

                // This takes the first '0' anywhere in the string. While a missed day exists, that
                // is the earliest unsigned day before today.
                var missedPos = -1;
                for (var i = 0; i < UserData.Instance.signDataNew.Length; i++)
                {
                    if (UserData.Instance.signDataNew[i] == '0')
                    {
                        missedPos = i;
                        break;
                    }
                }

                var list = UserData.Instance.signDataNew.ToCharArray();
                list[missedPos] = '1';
                list[DailySignConfig.Instance.loginReward.Count + DailySignConfig.Instance.extraReward.Count] = '1';
                UserData.Instance.signDataNew = new string(list);
                
                // The repaired day moves from missed to signed, so both counters change before
                // UpdateUI recomputes the refill button and the boxes.
                _missedCount--;
                _totalSigned++;
                Grid.GetChild(missedPos).transform.FindChild("noSign").gameObject.SetActive(false);
                Grid.GetChild(missedPos).transform.FindChild("mask").gameObject.SetActive(true);
                UpdateUI();
            }
            else
            {
                UIManager.Instance.PopCommonMenu(result.Message);
            }
        }));
    }

    /// <summary>
    /// Dispatches on the box's three-way state. An openable box plays its effect and then claims, a
    /// locked box shows a popup of its rewards, and an opened box does nothing.
    /// </summary>
    void OnBtnBonusBoxClicked(GameObject btn)
    {
        if (_isPlayingEffect) return;
        var bonusIndex = int.Parse(btn.name);

        if (_isBoxCanOpen[bonusIndex] == true)
        {
            StartCoroutine(PlayOpenBoxEffect(bonusIndex, () =>
            {
                // The claim request is sent only after the one-second animation. On success the
                // box character is set, so UpdateUI shows the opened sprite and disables the box.
                StartCoroutine(URRestClient.Instance.RequestBonusSignReward(bonusIndex, result =>
                {
                    if (result.Success)
                    {
                        ProcessReward(result);
                        var strArr = UserData.Instance.signDataNew.ToCharArray();
                        strArr[DailySignConfig.Instance.loginReward.Count + bonusIndex] = '1';
                        UserData.Instance.signDataNew = new string(strArr);
                        UpdateUI();
                    }
                    else
                    {
                        UIManager.Instance.PopCommonMenu(result.Message);
                    }
                }));
            }));
        }
        else if (_isBoxCanOpen[bonusIndex] == false)
        {
            var menu = UIManager.Instance.popMenu<SignMenuExtraRewardsLogic>("SignMenuExtraRewards");
            menu.Init(bonusIndex);
        }
    }

    /// <summary>
    /// Holds _isPlayingEffect for the one second the open animation plays. It then stops the
    /// animator and runs callback before releasing the flag.
    /// </summary>
    private IEnumerator PlayOpenBoxEffect(int index, Action callback)
    {
        _isPlayingEffect = true;
        BtnBonusBox[index].GetComponent<Animator>().Play("0_2");
        yield return new WaitForSeconds(1f);
        BtnBonusBox[index].GetComponent<Animator>().enabled = false;
        callback();
        _isPlayingEffect = false;
    }

    /// <summary>
    /// Applies currency and item gains to UserData first, then starts the trophies popup without
    /// waiting for it.
    /// </summary>
    private void ProcessReward(RewardResult result)
    {
        UserData.Instance.processUpperbarItems(result.Gold, result.Diamond, result.Energy, result.Stamia);
        UserData.Instance.processSpecialItems(result.Rewards, result.Equips);

        // reward
        StartCoroutine(showReward(result.Rewards, result.Equips));
    }

    /// <summary>
    /// Pops the trophies menu with the gained items and equipment, then waits until EventWaiter
    /// reports it done.
    /// </summary>
    private IEnumerator showReward(List<BagItem> bgItem, List<EquipData> equips)
    {
        var trophicsMenu = UIManager.Instance.popMenu<TrophiesMenuLogic>("PveTrophiesMenu");
        trophicsMenu.toSelectLevel = false;
        trophicsMenu.setTrophies(bgItem, equips, 0);
        yield return StartCoroutine(EventWaiter.Wait(trophicsMenu));
    }

    /// <summary>
    /// Refreshes whenever the panel is shown again, but only after Start has run.
    /// </summary>
    private void OnEnable()
    {
        if (_isInited)
            UpdateUI();
    }

    /// <summary>
    /// Moves the config start date forward in whole cycles of loginReward.Count days until now
    /// falls inside the cycle. Example: with a 30-day cycle, a start on day 0 and now on day 35,
    /// day 30 has been reached, so the start becomes day 30. Day 60 has not been reached, so the
    /// loop stops. The new start is stored as text, which InitItems parses back with
    /// DateTime.Parse.
    /// </summary>
    private void CheckConfigIsOutDated()
    {
        DateTime now = ClientTime.Now;
        DateTime startDateTime = DateTime.Parse(DailySignConfig.Instance.startTime);
        if (now >= startDateTime.AddDays(DailySignConfig.Instance.loginReward.Count))
        {
            Debug.Log("DailySignConfig is outdated. Start to reload config...");
            var newStartDateTime = startDateTime;
            while (now >= newStartDateTime.AddDays(DailySignConfig.Instance.loginReward.Count))
            {
                newStartDateTime = newStartDateTime.AddDays(DailySignConfig.Instance.loginReward.Count);
            }
            DailySignConfig.Instance.startTime = newStartDateTime.ToString();
            Debug.Log("DailySignConfig new startTime is " + DailySignConfig.Instance.startTime);
        }
    }
}
