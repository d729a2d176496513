/*
 * Runs the in-race prop contest menu. Init sets TimeGetProp, and onPlayerTriggerStart starts a
 * coroutine that counts down in 0.1 s steps. Each time the countdown expires, the coroutine clears
 * the three slots and refills them with random props from the player's available ids plus the
 * unique marker 999. A press in OnKeyDown makes the player take the prop in that slot, and the
 * icons are cleared after use. Missile props add a tracking component when offered, which is
 * removed on the next refresh or on use. In PVE, the other heroes get AutoGetProp timers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalbeTia;
using RalbeTia.GameConfig;

/// <summary>
///     比赛界面道具争夺菜单
/// </summary>
public class PropBattleMenu : MenuBase
{
    /// <summary>
    /// Ties a slot button to the container for its icon and to the base id shown there. propBaseId
    /// is 999 for the unique prop.
    /// </summary>
    [Serializable]
    public struct PropStru
    {
        public GameObject propButton;
        public Transform propContainer;
        public int propBaseId;

        public PropStru(GameObject _btn, Transform _con, int _id)
        {
            propButton = _btn;
            propContainer = _con;
            propBaseId = _id;
        }
    }

    /// <summary>
    /// Seconds between refreshes, set in Init to timeCount minus the hero's reduce time.
    /// </summary>
    private float TimeGetProp;

    public UILabel txtTime;

    public Transform bombEffect;
    public Transform btnLockEffect;

    public List<PropStru> Button2Prop;


    /// <summary>
    /// True while a set of props is offered and not yet used. OnKeyDown ignores presses while it is
    /// false.
    /// </summary>
    private bool isPropSet;

    //几号道具，一般玩家不止抢一次道具
    private int pickUpCount = 0;

    //道具图标的容器
    public Transform[] PropBtnHplder;
    public Transform PropsBtn;

    //追踪导弹
    private propMissileBase missileBase;

    /// <summary>
    /// Event key posted when an offered set is replaced unused, or when an AI fails to take its
    /// prop.
    /// </summary>
    public static object EVENT_LOST_USE_PROP_CHANCE = new object();
    // Use this for initialization
    public override void onStart()
    {
        SparkNotification.Instance.AddListener(this, EvtType.OnPlayerFinishGame);
        NotificationCenter.DefaultCenter().AddObserver(this, "OnPlayerFinishGame");
        NotificationCenter.DefaultCenter().AddObserver(this, "OnBtnItemEnable");
        SparkNotification.Instance.AddListener(this, "onPlayerTriggerStart");

        bombEffect.gameObject.SetActive(false);
        CheckBtnPos();
    }

    public void onPlayerFinishGame(SparkEvent e)
    {
        var endPointColInfo = (EndPointCheck.EndPointColInfo)e.arg;
        // When an AI finishes, its AutoGetProp is removed so it stops taking props.
        if (endPointColInfo.hero is AI)
        {
            AutoGetProp acp = endPointColInfo.hero.GetComponent<AutoGetProp>();
            if (acp != null)
            {
                Destroy(acp);
            }
        }
    }

    /// <summary>
    /// 初始化之后的操作
    /// </summary>
    /// <param name="timeCount">Time count.</param>
    public void Init(int timeCount)
    {
        // For example, timeCount 10 with reduce time 2 gives a refresh every 8 s, while the label
        // first shows 10.0.
        TimeGetProp = timeCount - Player.Instance.heroAttr.propBattleReduceTime;
        txtTime.text = timeCount.ToString("#0.0");

        SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>().HideItemBtn();
        btnLockEffect.gameObject.SetActive(false);
    }

    private void CheckBtnPos()
    {
        // ControlMode 0 uses holder 0 and any other mode uses holder 1. The button is moved to the
        // holder's origin.
        if (UserConfig.Instance.ControlMode == 0)
        {
            PropsBtn.SetParent(PropBtnHplder[0]);
            PropsBtn.transform.localPosition = Vector3.zero;
        }
        else
        {
            PropsBtn.SetParent(PropBtnHplder[1]);
            PropsBtn.transform.localPosition = Vector3.zero;
        }
    }

    private void OnBtnItemEnable(Notification e)
    {
        // The lock effect is shown while items are disabled.
        var isEnable = (bool)e.data;
        if (isEnable)
        {
            btnLockEffect.gameObject.SetActive(false);
        }
        else
        {
            btnLockEffect.gameObject.SetActive(true);
        }
    }



    private IEnumerator StartPropBattle()
    {
        SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>().HideItemBtn();

        float time = TimeGetProp;
        // time starts at TimeGetProp, not 0, so the first set appears only after a full countdown.
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            txtTime.text = time.ToString("#0.0");

            if (time <= 0)
            {
                time = TimeGetProp;
                DestroyAllPropImg();
                SetRandomProp();
                PopBattlePropGuide();
            }

            time -= 0.1f;
        }
    }

    private void SetRandomProp()
    {
        pickUpCount++;

        //提供万能的道具池不断刷新
        bombEffect.gameObject.SetActive(false);
        // Turning the effect off and then on restarts it.
        bombEffect.gameObject.SetActive(true);

        //玩家可用道具
        List<int> propBaseIdList = new List<int>(Player.Instance.heroAttr.GetAvilablePropBaseId());

        // 999 joins the pool as the unique prop marker.
        propBaseIdList.Add(999);//唯一道具id

        //随机三个道具放入列表
        List<int> i = new List<int>();
        // Draws three ids without repeats, because each pick is removed from the pool.
        for (int n = 0; n < 3; n++)
        {
            var rd = propBaseIdList.PickRandom();
            i.Add(rd);
            propBaseIdList.Remove(rd);
        }
        for (int n = 0; n < i.Count; n++)
        {
            int id;
            int _id;

            if (i[n] == 999)
            {
                //唯一道具在实际道具表中的id是 "该道具的前四位_职业的一位_0"
                id = Player.Instance.heroAttr.UniquePropId;
            }
            else
            {
                _id = Player.Instance.heroAttr.GetBattlePropLevel(i[n]);
                //实际道具id =  "道具基础id" + "道具等级数"
                id = i[n] + _id;
            }
            // The icon prefab path comes from the spec's ani field. If no prefab loads, that slot
            // stays empty and its PropStru keeps the previous base id.
            OnePropSpecData prop = PropConfigData.Instance.GetOnePropSpecData(id);
            string path = "Client/Props/UI/" + prop.ani;

            var resourse = Resources.Load<GameObject>(path);
            if (resourse != null)
            {
                var obj = resourse.Clone();
                obj.setParent(Button2Prop[n].propContainer);

                obj.name = prop.ani;
                // PropStru is a struct, so the list entry is replaced whole instead of being
                // edited in place.
                Button2Prop[n] = new PropStru(Button2Prop[n].propButton, Button2Prop[n].propContainer, i[n]);
            }
        }

        // If the previous set was never used, listeners are told that the player lost that chance.
        if (isPropSet)
        {
            this.PostEvent(EVENT_LOST_USE_PROP_CHANCE, "onLostUsePropChance", Player.Instance);
        }
        isPropSet = true;

        //开启道具争夺后，针对道具做一些前置操作
        PropSpecailProPre(i);
    }

    /// <summary>
    /// 增加道具随机出现时额外的操作
    /// </summary>
    /// <param name="pickedProps">Picked props.</param>
    private void PropSpecailProPre(List<int> pickedProps)
    {
        // Removes any earlier tracking missile first. At most one is added, for the first missile
        // pick found.
        PropSpecailProPost();
        for (int i = 0; i < pickedProps.Count; i++)
        {
            if (pickedProps[i] == 999)
            {
                //是唯一道具
                if (Player.Instance.heroAttr.UniquePropId == 1002 || Player.Instance.heroAttr.UniquePropId == 1005)
                {
                    //魔扫or幻影导弹
                    missileBase = Player.Instance.cachedGameObject.AddComponent<propMissile1>();
                    return;
                }
            }
            // Non-unique picks are mapped to their base id, and 1010 adds the tracking component.
            if (PropConfigData.PropId2BasePropId(pickedProps[i]) == 1010)
            {
                //普通导弹
                missileBase = Player.Instance.cachedGameObject.AddComponent<propMissile1>();
                return;
            }
        }
    }

    private void PropSpecailProPost()
    {
        // Acts only when a tracking missile exists. It destroys the missile, disables the progress
        // display and clears every hero's missile holder image.
        if (missileBase != null)
        {
            missileBase.DestroyMe();
            SparkSingleton<UIManager>.Instance.getMenu<BattleMenuLogic>().DisablePropProg();
            var heros = SparkSingleton<ClientBattleManager>.Instance.Heros;
            for (int i = 0; i < heros.Count; i++)
            {
                heros[i].SetMissileHolderImg(null);
            }
        }
    }
    #region AI
    /// <summary>
    /// 决定AI的道具使用
    /// </summary>
    /// <param name="props">所有道具</param>
    private void AIUseProp(List<int> props)
    {
        // Only runs in PVE. Each non-player hero picks one offered id at random, and the
        // lost-chance event is posted if it cannot take it. It then uses the prop after a random
        // delay of 0.5 to 5.5 s.
        if (!SparkSingleton<ClientBattleManager>.Instance.IsPVE)
        {
            return;
        }
        var heroList = new List<Hero>(SparkSingleton<ClientBattleManager>.Instance.Heros);
        heroList.Remove(Player.Instance);
        for (int i = 0; i < heroList.Count; i++)
        {
            int r = props.PickRandom();
            PropBase prop;
            if (r == 999)
            {
                prop = heroList[i].trySetUniqueProp();
            }
            else
            {
                int _id = heroList[i].heroAttr.GetBattlePropLevel(r);
                prop = heroList[i].trySetProp(r + _id);
            }

            if (prop == null)
            {
                this.PostEvent(EVENT_LOST_USE_PROP_CHANCE, "onLostUsePropChance", heroList[i]);

            }
            float useTime = UnityEngine.Random.Range(0.5f, 5.5f);
            StartCoroutine(AIUsePorp(heroList[i], useTime));
        }
    }

    IEnumerator AIUsePorp(Hero hero, float time)
    {
        AI Ai = hero as AI;
        yield return new WaitForSeconds(time);
        Ai.UseProp();
    }
    #endregion
    private void DestroyAllPropImg()
    {
        for (int i = 0; i < Button2Prop.Count; i++)
        {
            // Clears the icons from every slot container.
            Button2Prop[i].propContainer.DestroyAllChildren();
        }
    }

    #region PlayerUseProp
    public override void OnKeyDown(GameObject btn, bool state)
    {
        if (state)
        {
            // Presses are ignored until a set is offered, and again after it has been used.
            if (!isPropSet)
            {
                return;
            }

            if (!Player.Instance.CanUseItem || !Player.Instance.Controllable)
            {
                return;
            }

            Transform container = null;
            int id = 0;
            // A button not listed in Button2Prop leaves id 0, which takes the trySetProp path.
            for (int i = 0; i < Button2Prop.Count; i++)
            {
                if (btn.Equals(Button2Prop[i].propButton))
                {
                    container = Button2Prop[i].propContainer;
                    id = Button2Prop[i].propBaseId;
                    break;
                }
            }

            PropBase prop;
            if (id == 999)
            {
                prop = Player.Instance.trySetUniqueProp();
            }
            else
            {
                int _id = Player.Instance.heroAttr.GetBattlePropLevel(id);
                prop = Player.Instance.trySetProp(id + _id);
            }

            //目标追踪导弹设置
            if (prop is propMissileBase)
            {
                ((propMissileBase)prop).MissileTarget = missileBase.MissileTarget;
            }
            // This must run after the target copy, because it destroys the tracking component that
            // holds the target.
            PropSpecailProPost();

            StartCoroutine(UseProp(container));
            // Clearing isPropSet blocks further presses and stops the lost-chance event on the
            // next refresh.
            isPropSet = false;
        }
    }

    IEnumerator UseProp(Transform container)
    {
        // Waits 0.1 s, then clears the icons only if the use call returns true.
        yield return new WaitForSeconds(0.1f);
        if (Player.Instance.usePropIngoreDebuff(0))
        {
            DestroyAllPropImg();
        }

    }

    /// <summary>
    /// 玩家触发使用导弹道具
    /// </summary>
    public void UsePropMissile(Hero missileTarget)
    {
        // Finds the slot holding an offered missile, sets the target on the tracking component and
        // presses that slot as if the player had.
        GameObject btn = null;
        for (int i = 0; i < Button2Prop.Count; i++)
        {
            if (Button2Prop[i].propBaseId == 999)
            {
                if (Player.Instance.heroAttr.UniquePropId == 1002 || Player.Instance.heroAttr.UniquePropId == 1005)
                {
                    btn = Button2Prop[i].propButton;
                    missileBase.MissileTarget = missileTarget;
                    break;
                }
            }
            if (PropConfigData.PropId2BasePropId(Button2Prop[i].propBaseId) == 1010)
            {
                btn = Button2Prop[i].propButton;
                missileBase.MissileTarget = missileTarget;
                break;
            }
        }

        if (btn != null)
        {
            OnKeyDown(btn, true);
        }
    }
    /// <summary>
    /// Clicks are not used here. Input arrives through OnKeyDown.
    /// </summary>
    public override void OnClick(GameObject btn)
    {
    }
    #endregion

    private void OnPlayerFinishGame(Notification e)
    {
        unpopMe();
    }

    private void PopBattlePropGuide()
    {
        // The guide is shown only on the first refresh.
        if (pickUpCount == 1)
        {
            if (SparkSingleton<GuideManagerEx>.Instance != null)
            {
                SparkSingleton<GuideManagerEx>.Instance.ActiveGuide(GuideManagerEx.GuideId.ID2106);
            }
        }
    }

    public void onPlayerTriggerStart()
    {

        GetComponent<Animator>().Play("UIFadeIn");

        //皇家盾逻辑
        var bf100 = Player.Instance.GetComponent<Buff100>();
        if (bf100 != null)
        {
        }

        StartCoroutine(StartPropBattle());

        if (SparkSingleton<ClientBattleManager>.Instance.IsPVE)
        {
            var heroList = new List<Hero>(SparkSingleton<ClientBattleManager>.Instance.Heros);
            heroList.Remove(Player.Instance);
            for (int i = 0; i < heroList.Count; i++)
            {
                // Each AI gets a grab window starting at TimeGetProp minus its own reduce time and
                // lasting 3 s. For example, 8 and 1 give 7 to 10.
                float useTime = TimeGetProp - heroList[i].heroAttr.propBattleReduceTime;
                heroList[i].cachedGameObject.AddComponent<AutoGetProp>().SetRandomTime(useTime, useTime + 3);
            }
        }

    }

}
