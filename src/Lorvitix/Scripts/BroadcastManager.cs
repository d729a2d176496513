/*
 * Shows scrolling broadcast messages in two on-screen slots: slot 0 holds the newest message and
 * slot 1 holds the one being moved down and faded out. PopMessage drops the request in PVE mode or
 * after DisableMessage, picks a random content entry for the config key and checks its priority.
 * NewMessage then clones the first prefab, fills its labels and starts a timed fade. When a new
 * message replaces the current one, the current one is tweened to the second slot and faded, and
 * any message already there is destroyed first. Start must run before PopMessage, because it sets
 * the static Instance and records the slot positions.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BroadcastManager : MonoBehaviour {

    public float ShowDuringTime = 3f;
    public float AlphaTime = 1f;
    public GameObject TxtPref1;
    public GameObject TxtPref2;

    /// <summary>
    /// Index 0 is the current message and index 1 is the one fading out; _contents mirrors these so
    /// priorities can be compared.
    /// </summary>
    private GameObject[] _txts = new GameObject[2];
    private BroadcastContent.OneItem[] _contents = new BroadcastContent.OneItem[2];
    private Vector3[] _initPos;
    /// <summary>
    /// These coroutine handles are kept so that a pending fade or move can be stopped when a newer
    /// message takes over.
    /// </summary>
    private IEnumerator _waitAndFadeOut;
    private IEnumerator _beginPosition;
    private bool _canPopMessage = true;//是否能弹滚动字幕；

    void Start () {
        _instance = this;
        // The prefab positions are captured before the prefabs are hidden; new clones go to the
        // first position and displaced ones move to the second.
        _initPos = new Vector3[2] { TxtPref1.transform.localPosition, TxtPref2.transform.localPosition };
        TxtPref1.SetActive(false);
        TxtPref2.SetActive(false);
    }

    public void DisableMessage()
    {
        // Once this is cleared, PopMessage returns early; within this class only the field
        // initializer sets it to true.
        _canPopMessage = false;
        foreach (GameObject txt in _txts)
        {
            if (txt)
                txt.SetActive(false);
        }
    }

    /// <summary>
    /// 弹出滚动字幕
    /// </summary>
    /// <param name="configKey">config key.</param>
    public void PopMessage(string configKey)
    {
        PopMessage(configKey, null, Color.black, null, Color.black);
    }

    public void PopMessage(string configKey, string name1, Color color1)
    {
        PopMessage(configKey, name1, color1, null, Color.black);
    }

    public void PopMessage(string configKey, string name1, Color color1, string name2, Color color2)
    {
        if (SparkSingleton<ClientBattleManager>.Instance.IsPVE || !_canPopMessage)
            return;
        if (!BroadcastConfig.Instance.ContainsKey(configKey))
            return;
        if (!string.IsNullOrEmpty(name1))
            Debug.Log("name1 : " + name1 + " color1:" + color1 + " name2:" + name2 + " color2:" + color2);
        List<int> tempList = BroadcastConfig.Instance[configKey];
        // Random.Range with int arguments excludes the maximum, so any index from 0 to Count-1 can
        // be picked.
        int content = tempList[UnityEngine.Random.Range(0, tempList.Count)];
        if (!BroadcastContent.Instance.ContainsKey(content.ToString()))
            return;
        BroadcastContent.OneItem broadcastContent = BroadcastContent.Instance[content.ToString()];

        if (_txts[0] == null)
        {
            NewMessage(broadcastContent, name1, name2, color1, color2);
        }
        else
        {
            // A lower priority is dropped and an equal or higher one replaces the current message.
            // For example, with priority 2 showing, a new 2 replaces it and a new 1 is ignored.
            if (broadcastContent.priority < _contents[0].priority)
                return;
            else
            {
                if (_txts[1] != null)
                {
                    // Only one old message may be fading, so the one already in slot 1 is stopped
                    // and destroyed.
                    if (_beginPosition != null)
                        StopCoroutine(_beginPosition);
                    GameObject temp = _txts[1];
                    Destroy(temp);
                    // The current message's own timer is stopped because BeginPosition now handles
                    // its fade and destruction.
                    if (_waitAndFadeOut != null)
                        StopCoroutine(_waitAndFadeOut);

                    temp = _txts[0];
                    // The coroutine runs synchronously up to its first yield, so BeginAlpha has
                    // already emptied slot 0 before NewMessage fills it again.
                    _beginPosition = BeginPosition(temp);
                    StartCoroutine(_beginPosition);

                    NewMessage(broadcastContent, name1, name2, color1, color2);
                }
                else
                {
                    if (_waitAndFadeOut != null)
                        StopCoroutine(_waitAndFadeOut);
                    GameObject temp = _txts[0];
                    _beginPosition = BeginPosition(temp);
                    StartCoroutine(_beginPosition);
                    NewMessage(broadcastContent, name1, name2, color1, color2);
                }
            }
        }
    }


    private void NewMessage(BroadcastContent.OneItem newBroadcastContent, string name1, string name2, Color color1, Color color2)
    {
        //赋值
        _contents[0] = newBroadcastContent;
        _txts[0] = TxtPref1.Clone();
        _txts[0].SetActive(true);
        //计算
        int len = 0;
        // The {0} and {1} placeholders become '$' separators. For example, "{0} beat {1}!" splits
        // into "", " beat " and "!", so 3 parts fill the labels Container/0 to Container/4.
        string content = string.Format(newBroadcastContent.content, "$", "$");
        string[] results = content.Split('$');
        string[] names = new string[2] { name1, name2 };
        Color[] colors = new Color[2] { color1, color2 };

        for (int i = 0, j = results.Length * 2 - 1; i < j; i++)
        {
            UILabel tempLabel = _txts[0].transform.FindChild("Container/" + i).GetComponent<UILabel>();
            // Even label indices take the text pieces and odd indices take the names and their
            // colors.
            if (i % 2 == 0)
                tempLabel.text = results[i / 2];
            else
            {
                tempLabel.text = names[(i - 1) / 2];
                tempLabel.color = colors[(i - 1) / 2];
            }
            tempLabel.ProcessText();
            // The label widths are summed so the container can be sized to the whole line.
            len += tempLabel.width;
        }
        //设置
        _txts[0].transform.FindChild("Container").GetComponent<UIWidget>().width = len;
        _txts[0].setParent(TxtPref1.transform.parent, 1f);
        _txts[0].transform.localPosition = _initPos[0];
        //开始
        _waitAndFadeOut = WaitAndFadeOut(_txts[0]);
        StartCoroutine(_waitAndFadeOut);
    }

    private IEnumerator WaitAndFadeOut(GameObject go)
    {
        yield return new WaitForSeconds(ShowDuringTime);
        yield return BeginAlpha(go);
        Destroy(go);
    }

    private IEnumerator BeginAlpha(GameObject go)
    {
        // The object is recorded as the fading message, and slot 0 is cleared only if it still
        // holds this object.
        _txts[1] = go;
        _contents[1] = _contents[0];
        if (_txts[0] == go)
        {
            _txts[0] = null;
            _contents[0] = null;
        }

        TweenAlpha tweener = TweenAlpha.Begin(go, AlphaTime, 0f, true);
        // The loop yields each frame until the tween has reached zero alpha.
        while (tweener.value > 0f)
            yield return null;
    }

    //使滚动信息下移动画
    private IEnumerator BeginPosition(GameObject go)
    {
        // The message slides to the second slot over 0.2 seconds while it fades.
        TweenPosition.Begin(go, 0.2f, _initPos[1]);
        yield return StartCoroutine(BeginAlpha(go));
        Destroy(go);
    }

    private static BroadcastManager _instance;

    public static BroadcastManager Instance
    {
        get
        {
            return _instance;
        }
    }
}

public class EvtPropEffectAddData
{
    public PropEffect addEffect;//道具效果:攻击/移动
    public AttackSt attackSt;//如果是攻击效果，则有相应的攻击属性
}

[Serializable]
public class PVPBattleResult
{
    //取暖战结算

    /// <summary>
    /// 排名
    /// </summary>
    public int rank;
    /// <summary>
    /// 围捕的英雄个数
    /// </summary>
    public int catchedHeroCount;
    /// <summary>
    /// 自己时候被围捕了,只有在为解决紧张状态中被围捕才是true,其余情况都是false
    /// </summary>
    public bool isCatched;
    /// <summary>
    /// 是否完成围捕
    /// </summary>
    public bool isFinished;
    /// <summary>
    /// 完成北围捕的时间
    /// </summary>
    public float finishTime;
    /// <summary>
    /// 胜场,即打败的最大连胜场数
    /// </summary>
    public int victoryCount;
    /// <summary>
    /// 杀死怪物的数量
    /// </summary>
    public int killOtherCount;
    /// <summary>
    /// 杀死玩家数量
    /// </summary>
    public int killOtherPlayerCount;
    /// <summary>
    /// 帐户类
    /// </summary>
    public AccountWaitInfo accountInfo;
    /// <summary>
    /// 名字颜色
    /// </summary>
    public Color nameColor;
}
