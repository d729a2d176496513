/*
 * Recommendation popup that lists up to three upgrade suggestions built from the guide manager's
 * met conditions. Each row is a prefab clone that closes this menu and opens the matching menu
 * when clicked. With no suggestion, it retitles itself and offers a PVP entry instead. On start it
 * also triggers the first unfinished guide from a fixed sequence, and the force button runs a
 * callback supplied through Init.
 */
using UnityEngine;
using System;
using Spark;
using Object = UnityEngine.Object;

public class RecommandMenu : URMenuBase
{
    public GameObject m_itemPrefab;
    public Sprite m_HeroInfo;
    public Sprite m_PetInfo;
    public Sprite m_EquipInfo;
    public Sprite m_propInfo;
    public Sprite m_BlackInfo;
    public UIGrid m_Grid;
    public UILabel m_title;
    /// <summary>
    /// Set by Init. btnForce does nothing while it is null.
    /// </summary>
    private Action onForceStart;

    public override void onStart()
    {
        base.onStart();
        InitWindow();
        
        LevelSelectMenu logic = SparkSingleton<UIManager>.Instance.getMenu<LevelSelectMenu>();
        // At most one guide is triggered per open. 2120 needs LevelSelectMenu to exist, as tested
        // by the Unity object check, with lastSelectLevel 13; otherwise 2200, 2210 and 2220 are
        // tried in that order.
        if (!SparkSingleton<GuideManager2>.Instance.isGuideFinished(2120) && logic && logic.lastSelectLevel == 13)
        {
            SparkSingleton<GuideManager2>.Instance.TriggerGuide(2120);
        }
        else if (!SparkSingleton<GuideManager2>.Instance.isGuideFinished(2200))
        {
            SparkSingleton<GuideManager2>.Instance.TriggerGuide(2200);
        }
        else if (!SparkSingleton<GuideManager2>.Instance.isGuideFinished(2210))
        {
            SparkSingleton<GuideManager2>.Instance.TriggerGuide(2210);
        }
        else if (!SparkSingleton<GuideManager2>.Instance.isGuideFinished(2220))
        {
            SparkSingleton<GuideManager2>.Instance.TriggerGuide(2220);
        }
    }

    /// <summary>
    /// Stores the force-button callback; a later call replaces it.
    /// </summary>
    public void Init(Action forceStart)
    {
        this.onForceStart = forceStart;
    }

    public override void OnClick(GameObject btn)
    {
        base.OnClick(btn);
        switch (btn.name)
        {
            case "btnNext":
                unpopMe();
                break;
            case "btnForce":
                if (onForceStart != null)
                {
                    onForceStart();
                }
                break;
        }
    }

    /// <summary>
    /// Clones the prefab, activates it, fills the img sprite and des label, parents it under the
    /// grid and wires quickUp to the button's click.
    /// </summary>
    private void AddOne(Sprite sprite, string des, EventDelegate.Callback quickUp)
    {
        GameObject go = m_itemPrefab.Clone();
        go.SetActive(true);
        go.FindChild("img").GetComponent<UI2DSprite>().sprite2D = sprite;
        go.FindChild("des").GetComponent<UILabel>().text = des;
        go.setParent(m_Grid.transform);
        EventDelegate.Add(go.GetComponent<UIButton>().onClick, quickUp);
    }

    private void InitWindow()
    {
        try
        {
            // Iterates by index up to the met-condition count, fetching each condition script from
            // the manager.
            int count = SparkSingleton<GuideManager>.Instance.MeetCondtion.Count;
            int currentCount = 0;
            bool hasHeroInfo = false;
            bool hasPetInfo = false;
            bool hasEquipInfo = false;
            for (int index = 0; index < count; index++)
            {
                GuideConditionBase condtion = SparkSingleton<GuideManager>.Instance.GetGuideScript(index);
                // These condition types never produce a row and do not count toward the limit.
                if (condtion is HeroUpgrade4 || condtion is HeroUpgrade5) continue;
                if (condtion is PetUpgrade4 || condtion is PetUpgrade5) continue;
                if (condtion is EquipGet4) continue;
                // Once three conditions have been counted, the rest are skipped.
                if (currentCount >= 3) continue;

                if (condtion is HeroUpgrade1 || condtion is HeroUpgrade3)
                {
                    // Hero, pet and equip rows are each added at most once. A repeat continues
                    // without being counted.
                    if (hasHeroInfo) continue;
                    hasHeroInfo = true;
                    AddOne(this.m_HeroInfo, "提升角色", GotoHeroMenu);
                }

                if (condtion is PetUpgrade1 || condtion is PetUpgrade3)
                {
                    if (hasPetInfo) continue;
                    hasPetInfo = true;
                    AddOne(this.m_PetInfo, "提升坐骑", GotoPetMenu);
                }

                if (condtion is EquipGet1 || condtion is EquipGet2 || condtion is EquipGet3)
                {
                    if (hasEquipInfo) continue;
                    hasEquipInfo = true;
                    AddOne(this.m_EquipInfo, "提升装备", GotoEquipMenu);
                }

                // Prop unlock has no such flag, so each PropUnlock1 condition adds its own row.
                if (condtion is PropUnlock1)
                {
                    AddOne(this.m_propInfo, "提升道具", GotoPropMenu);
                }

                // Every condition that reaches here is counted, even one matching no category. For
                // example, HeroUpgrade1, HeroUpgrade3 and PetUpgrade1 give two rows and a count of
                // 2, with the second hero condition skipped uncounted.
                currentCount++;
            }

            // With no counted condition, the title changes and a single PVP row is offered.
            if (currentCount == 0)
            {
                m_title.text = "您的战斗力不足,快去多人对战赚取资源吧";
                AddOne(this.m_BlackInfo, "全员加速赛", GotoPlayPVP);
            }

            // Asks the grid to lay out the newly added rows.
            m_Grid.repositionNow = true;
        }
        catch (Exception e)
        {
            // An exception while building is logged, and the rows added so far remain.
            SparkLog.LogError(e.Message + e.StackTrace);
        }
    }

    /// <summary>
    /// Each Goto handler closes this menu before opening its target menu.
    /// </summary>
    private void GotoHeroMenu()
    {
        unpopMe();
        SparkSingleton<UIManager>.Instance.popMenu("HeroMenu", true);
    }

    private void GotoPetMenu()
    {
        unpopMe();
        SparkSingleton<UIManager>.Instance.popMenu("PetMenu", true);
    }


    private void GotoPropMenu()
    {
        unpopMe();
        SparkSingleton<UIManager>.Instance.popMenu("PropUnlockMenu", true);
    }

    private void GotoPlayPVP()
    {
        unpopMe();
        SparkSingleton<UIManager>.Instance.popMenu("UltimateGame", true);
    }

    private void GotoEquipMenu()
    {
        unpopMe();
        SparkSingleton<UIManager>.Instance.popMenu<EquipmentMenuLogic>("EquipmentMenu", true).Init(-1);
    }
}
