/*
 * Shows the end-of-level result screen: gold and experience figures, an animated experience bar,
 * the hard-mode task checklist and the item and equipment rewards. Init must run first; it fills
 * the labels, places reward icons in the centre slots of Rewards, and then starts PlayAnimation.
 * PlayAnimation runs the experience bar, then the task list, then reveals each reward slot in
 * turn. The flag _isUpgrade, set during the experience animation, decides whether the confirm
 * button appears at the end of that sequence or only after the level-up popup's callback. Clicking
 * confirm closes the menu and sets the flag that IsEventFinished reports to waiters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using RalbeTia.GameConfig;
using RalbeTia.Models;

public class PVEMenu2Logic : URMenuBase,IWaitEvent
{
    public GameObject Head;
    public GameObject ChallengeLayer;
    public GameObject RewardLayer;
    public UILabel TxtLv;
    public UILabel TxtExp;
    public UILabel TxtGold;
    public UI2DSprite ImgExp;
    public UIButton BtnConfirm;
    public GameObject[] Rewards;            // 战斗关卡奖励图标
    public GameObject[] Tasks;              // 三个子任务
    public int[] RewardIdForInspector;            // 战斗关卡除了经验和金币以外的奖励种类，ItemData类型，不包含数量，给Inspector序列化，方便观察
    public GameObject[] RewardIconForInspector;           // 战斗关卡除了经验和金币以外的奖励种类的图标，RewardIdForInspector 对应一个图标，给Inspector序列化， 方便观察

    private int _PVELevel;
    private bool _isHardMode;
    private List<BagItem> _extraRewardsList = new List<BagItem>();
    private List<EquipData> _equipList = new List<EquipData>();
    private LevelCompleteResult _result;
    private bool _isUpgrade;
    private bool _isEventFinished;
    private List<GameObject> _rewardsToShow = new List<GameObject>();

    /// <summary>
    /// Orders bag items by ascending id, so extra rewards are laid out by id and not in server
    /// order.
    /// </summary>
    private class BagItemComparer:IComparer<BagItem>
    {
        public int Compare(BagItem x, BagItem y)
        {
            if (x.id>y.id)
            {
                return 1;
            }
            else if (x.id<y.id)
            {
                return -1;
            }
            return 0;
        }
    }

    public override void onStart()
    {
        base.onStart();
        // The confirm button is wired once here; Init hides the button and the animation shows it
        // again.
        EventDelegate.Add(BtnConfirm.onClick, OnBtnConfirmClicked);
    }

    public void Init(LevelCompleteResult result, int PVELevel, bool isHard = false)
    {
        // All three layers start hidden so the coroutines can reveal them in sequence.
        ChallengeLayer.SetActive(false);
        RewardLayer.SetActive(false);
        BtnConfirm.gameObject.SetActive(false);

        _result = result;
        _PVELevel = PVELevel;
        _isHardMode = isHard;

        // The label shows the stored level plus one; PlayExpAnimation keeps the same offset when
        // it increments.
        TxtLv.text = "Lv." + (UserData.Instance.level + 1);
        var res = result.Rewards.ToList();
        for (int i = res.Count - 1; i >= 0; i--)
        {
            // Id 10000 fills the gold label and 10007 the experience label; every other id goes to
            // the extra reward slots.
            switch (res[i].id)
            {
                case 10000:
                    TxtGold.text = res[i].quantity.ToString();
                    break;
                case 10007:
                    TxtExp.text = res[i].quantity.ToString();
                    break;
                default:
                    _extraRewardsList.Add(res[i]);
                    break;
            }
        }

        _equipList = result.Equips.ToList();

        var bagComparer = new BagItemComparer();
        // Sorting happens after the reverse scan, so the final order depends only on id.
        _extraRewardsList.Sort(bagComparer);

        if (_extraRewardsList.Count > 0 || _equipList.Count>0)
        {
            RewardIdForInspector = new int[_extraRewardsList.Count+_equipList.Count];
            RewardIconForInspector = new GameObject[_extraRewardsList.Count + _equipList.Count];

            // Centres the rewards in the slot array, extra items first and then equipment; for
            // example 5 slots with 2 rewards gives start index 1, using slots 1 and 2.
            int beginRewardIndex = (Rewards.Length - _extraRewardsList.Count - _equipList.Count)/2;

            for (int i = 0; i < _extraRewardsList.Count; i++)
            {
                int RewardIndex = i + beginRewardIndex;
                _rewardsToShow.Add(Rewards[RewardIndex]);
                // In each slot, child 0 holds the quantity label and child 1 the icon parent.
                Rewards[RewardIndex].transform.GetChild(0).GetComponent<UILabel>().text = _extraRewardsList[i].quantity.ToString();
                var icon = RalbeTia.GameConfig.ItemConfig.Instance.GetItemIconPrefab(_extraRewardsList[i].id.ToString());
                icon.setParent(Rewards[RewardIndex].transform.GetChild(1).transform);
                RewardIdForInspector[i] = _extraRewardsList[i].id;
                RewardIconForInspector[i] = icon;

                Debug.Log("_extraRewardsList[" + i + "].id ==" + _extraRewardsList[i].id);
            }

            for (int i = 0; i < _equipList.Count; i++)
            { 
                int RewardIndex = i + beginRewardIndex + _extraRewardsList.Count;
                _rewardsToShow.Add(Rewards[RewardIndex]);
                // Each equipment entry counts as one piece, and its icon comes from the item id in
                // its equipment config.
                Rewards[RewardIndex].transform.GetChild(0).GetComponent<UILabel>().text = "1";
                OneEquipConfig equipCfg = EquipConfig.Instance.get(_equipList[i].equip);
                int itemId = equipCfg.itemId;
                bool big = false;
                UI2DSprite icon = Rewards[RewardIndex].transform.GetChild(1).GetComponent<UI2DSprite>();
                UI2DSprite boardIcon = Rewards[RewardIndex].transform.GetChild(1).GetChild(0).GetComponent<UI2DSprite>();
                icon.sprite2D = ItemConfig.Instance.GetItemSprite(itemId.ToString(), ref big);
                // The border sprite under the icon is picked by the equipment quality.
                boardIcon.sprite2D = PreLoadManager.Instance.GetItemBoardIcon(equipCfg.quality.ToString());
                icon.enabled = boardIcon.enabled = true;
                RewardIdForInspector[i+_extraRewardsList.Count] = itemId;
            }

            // An even reward count gets a 70-unit x shift of the whole layer.
            if ((_extraRewardsList.Count+ _equipList.Count) %2==0)
            {
                RewardLayer.transform.localPosition += new Vector3(70, 0, 0);
            }


            // Outside hard mode the reward layer moves up 30 units.
            if (!_result.IsHard)
            {
                RewardLayer.transform.localPosition += new Vector3(0, 30, 0);
            }
        }

        StartCoroutine(PlayAnimation());
    }

    IEnumerator PlayAnimation()
    {
        yield return StartCoroutine(PlayExpAnimation());
        yield return StartCoroutine(PlayTaskAnimation());

        // Slots fill in _rewardsToShow order, one every 0.3 seconds.
        if (_extraRewardsList.Count + _equipList.Count > 0)
        {
            RewardLayer.SetActive(true);
            for (int i = 0; i < _rewardsToShow.Count; i++)
            {
                _rewardsToShow[i].SetActive(true);
                yield return new WaitForSeconds(0.3f);
            }
        }

        // On a level-up the button is shown instead by the level-up popup callback set up in
        // PlayExpAnimation.
        if (!_isUpgrade)
        {
            BtnConfirm.gameObject.SetActive(true);
        }
    }
     
    /// <summary>
    /// 经验条播放动画
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayExpAnimation()
    {
        var usData = UserData.Instance;
        int currentLevel = usData.level;
        int currentExp = usData.exp;
        int addedExp = ExpManager.Instance.GetAddedExp();
        int afterExp = currentExp + addedExp;
        int currentLvUpgradeNeededExp = AccountLevelConfig.Instance.GetLevelUpExp(currentLevel);
        int nextLevelUpgradeNeededExp = AccountLevelConfig.Instance.GetLevelUpExp(currentLevel + 1);

        int preLevelExp = AccountLevelConfig.Instance.GetExp(currentLevel - 1);
        int currentLevelExp = AccountLevelConfig.Instance.GetExp(currentLevel);
        // The bar starts at the progress inside the current level; for example previous-level
        // total 100, current exp 150 and 200 needed give 0.25.
        float startVal = (float)(currentExp - preLevelExp) / (float)currentLvUpgradeNeededExp;
        ImgExp.fillAmount = startVal;
        float startTime = Time.time;
        float animationTime = 1.5f;

        float elapseTime = 0;
        // The added experience is spread over 1.5 seconds as experience per second.
        float delta = addedExp / animationTime;

        // The level-up test compares the total after the gain with the cumulative experience for
        // the current level.
        if (afterExp>= currentLevelExp)
        {
            _isUpgrade = true;
        }

        // The popup delay grows with the number of rewards; with 3 rewards it is 4 + (0.9 - 1) =
        // 3.9 seconds, so it follows the reward reveal.
        StartCoroutine(ExpManager.Instance.CheckAndPopLevelUpMenu(4 + (_rewardsToShow.Count * 0.3f - 1), () =>
        {
            if (_isUpgrade)
            {
                StartCoroutine(DelayDo(0.3f, () =>
                {
                    BtnConfirm.gameObject.SetActive(true);
                }));
            }
        }));

        do
        {
            elapseTime += Time.deltaTime;
            float deltaTime = Time.time - startTime;
            // For example with 300 added, 200 needed and start 0.25, after 0.5 seconds the fill is
            // 0.5 * 200 / 200 + 0.25 = 0.75.
            float amount = deltaTime * delta / currentLvUpgradeNeededExp + startVal;
            // When the fill passes 1 the level label steps up, the needed amount switches to the
            // new level, and timing restarts from an empty bar.
            if (amount >= 1)
            {
                TxtLv.text = "Lv." + (++currentLevel + 1);
                currentLvUpgradeNeededExp = AccountLevelConfig.Instance.GetLevelUpExp(currentLevel);
                startTime = Time.time;
                startVal = 0;
                amount -= 1;
            }
            ImgExp.fillAmount = amount;
            yield return null;
        } while (elapseTime < animationTime);

    }

    /// <summary>
    /// 任务条播放动画
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayTaskAnimation()
    {
        if (_isHardMode)
        {
            // The task list and the level data update happen only in hard mode; otherwise this
            // coroutine ends at once.
            ChallengeLayer.SetActive(true);
            var stage = StageConfig.Instance[_PVELevel];
            // Each stage task uses its first element as the quest key for the display text.
            List<int> conditon = new List<int>() { stage.task0[0] , stage.task1[0], stage.task2[0] };
            for (int i = 0; i < Tasks.Length; i++)
            {
                var taskInfo = Tasks[i];
                var quest = Quest4stage.Instance[conditon[i].ToString()];
                var taskName = taskInfo.transform.GetChild(0).GetComponent<UILabel>();
                taskName.text = quest.display;
                // A status of 1 marks the task done: child 1, the check mark, is shown and the
                // name turns green.
                if (_result.TaskCompleteStatus[i] == 1)
                {
                    taskInfo.transform.GetChild(1).gameObject.SetActive(true);
                    taskName.color = Color.green;
                }
            }
            UpdateUserLevelData();
            yield return new WaitForSeconds(1);
        }
    }

    private void OnBtnConfirmClicked()
    {
        unpopMe();
        // The flag set here is what IsEventFinished returns, so waiters resume after the menu is
        // closed.
        _isEventFinished = true;
    }

    public bool IsEventFinished(object evt)
    {
        // The event argument is ignored; only the confirm click matters.
        return _isEventFinished;
    }

    private void UpdateUserLevelData()
    {
        var taskState = _result.TaskCompleteStatus;
        var localLevelData = UserData.Instance.GetLevelData(_PVELevel);
        // With no saved record for this level a new LevelData is added; with fewer than three
        // statuses its task flags keep their defaults.
        if (localLevelData == null)
        {
            var levelData = new LevelData();
            levelData.level = (ushort)_PVELevel;
            if (taskState.Count>=3)
            {
                // Statuses -1 and 1 both count as done; 0 leaves the task false.
                levelData.task0 = taskState[0] == -1 || taskState[0] == 1;
                levelData.task1 = taskState[1] == -1 || taskState[1] == 1;
                levelData.task2 = taskState[2] == -1 || taskState[2] == 1;
            }
            
            UserData.Instance.Levels.Add(levelData);
        }
        else
        {
            // 为什么只要tastState不带0的，其余的都设为true. -1 表示不显示这条任务
            // 如果玩家没有完成任务，服务器给前端发的值为0，true即为 != 0，同理
            if (taskState.Count>=3)
            {
                localLevelData.task0 = taskState[0] == -1 || taskState[0] == 1;
                localLevelData.task1 = taskState[1] == -1 || taskState[1] == 1;
                localLevelData.task2 = taskState[2] == -1 || taskState[2] == 1;
            }
            
        }
    }

    IEnumerator DelayDo(float time, System.Action callback)
    {
        yield return new WaitForSeconds(time);
        // A null callback just makes the delay a no-op.
        if (callback != null)
        {
            callback();
        }
    }
}
