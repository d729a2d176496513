/*
 * Keeps a priority-ordered list of guide conditions that currently hold, each backed by a
 * GuideConditionBase component of the type mapped to its GuideId. At Start every GuideId gets its
 * component, found or added on cachedGameObject, and those whose isConditionMeet() returns true go
 * into MeetCondtion, which is then sorted highest priority first. Later, UpdateCondtion re-runs
 * one check and adds or removes the entry only when the result differs from the component's
 * earlier isMeet; it then re-sorts and posts EVT_CONDTION_CHANGE with the id and the new state.
 * Callers read the list through IsGuideMeet, or fetch the component by rank or id with
 * GetGuideScript.
 */
using UnityEngine;
using System.Collections.Generic;
using RalbeTia.Models;
using RestSharp;
using RalbeTia;
using System.Linq;

/// <summary>
/// 引导管理器, 用于监控整个游戏界面, 确保符合满足条件的时机, 显示对应的引导
/// </summary>
public class GuideManager : SparkSingleton<GuideManager>
{

    #region ---  ID与类型对应  ---
    /// <summary>
    /// 添加新的引导时,务必在GuideId中添加新的引导类型
    /// </summary>
    public enum GuideId
    {
        #region ---  角色相关  ---
        /// <summary>
        /// 可升级
        /// </summary>
        HeroUpgrade1 = 100,
        /// <summary>
        /// 可替换更好装备
        /// </summary>
        HeroUpgrade3 = 102,
        /// <summary>
        /// 可开启更高级的额外槽位
        /// </summary>
        HeroUpgrade4 = 103,
        /// <summary>
        /// 可替换、升级额外装备
        /// </summary>
        HeroUpgrade5 = 104,
        #endregion

        #region ---  宠物相关  ---
        /// <summary>
        /// 可升级
        /// </summary>
        PetUpgrade1 = 200,
        /// <summary>
        /// 可替换更好装备
        /// </summary>
        PetUpgrade3 = 202,
        /// <summary>
        /// 可开启更多装备盒子
        /// </summary>
        PetUpgrade4 = 203,
        /// <summary>
        /// 可升级、替换额外装备
        /// </summary>
        PetUpgrade5 = 204,
        #endregion

        #region ---  装备相关  ---
        /// <summary>
        /// 有宝箱可领取
        /// </summary>
        EquipGet1 = 300,
        /// <summary>
        /// 有宝箱可开启
        /// </summary>
        EquipGet2 = 301,
        /// <summary>
        /// 有碎片可合成
        /// </summary>
        EquipGet3 = 302,
        /// <summary>
        /// 有碎片可升级
        /// </summary>
        EquipGet4 = 303,
        #endregion

        #region ---  游戏内遥感解锁  ---
        /// <summary>
        /// 进入游戏引导技能解锁，如吃金币，打怪
        /// </summary>
        PropUnlock = 400,
        #endregion

    }

    /// <summary>
    /// Every GuideId value needs an entry here: InitAllCondtion, UpdateAllCondtion and
    /// UpdateCondtion index this dictionary directly, so a missing key throws KeyNotFoundException.
    /// PropUnlock maps to the PropUnlock1 type, not to a type of the same name.
    /// </summary>
    Dictionary<GuideId, System.Type> guideScript = new Dictionary<GuideId, System.Type>
    {
        {GuideId.HeroUpgrade1,typeof(HeroUpgrade1)},
        {GuideId.HeroUpgrade3,typeof(HeroUpgrade3)},
        {GuideId.HeroUpgrade4,typeof(HeroUpgrade4)},
        {GuideId.HeroUpgrade5,typeof(HeroUpgrade5)},
        {GuideId.PetUpgrade1,typeof(PetUpgrade1)},
        {GuideId.PetUpgrade3,typeof(PetUpgrade3)},
        {GuideId.PetUpgrade4,typeof(PetUpgrade4)},
        {GuideId.PetUpgrade5,typeof(PetUpgrade5)},
        {GuideId.EquipGet1,typeof(EquipGet1)},
        {GuideId.EquipGet2,typeof(EquipGet2)},
        {GuideId.EquipGet3,typeof(EquipGet3)},
        {GuideId.EquipGet4,typeof(EquipGet4)},
        {GuideId.PropUnlock,typeof(PropUnlock1)}
    };

    #endregion

    #region ---  条件的优先级排序与状态管理  ---
    /// <summary>
    /// 条件变化时的回调参数数据结构
    /// </summary>
    public struct CondtionChangeData
    {
        public GuideId id; //  条件ID
        public bool isMeet; //  是否变得满足条件
    }

    /// <summary>
    /// Passed as the event key with every condition-change notification from UpdateCondtion; its
    /// identity as one shared object, not its contents, is what marks the event.
    /// </summary>
    public static System.Object EVT_CONDTION_CHANGE = new System.Object();

    /// <summary>
    /// 引导条件数据结构, id指引导类型, priority指引导优先级, content指需要提示的索引
    /// </summary>
    [System.Serializable]
    public struct GuideCondtion
    {
        /// <summary>
        /// Filled in AddCondtion: id comes from the caller, and priority and content are copied
        /// from the GuideCondtionData entry for that id.
        /// </summary>
        public GuideId id;
        public int priority;
        public int content;
    }

    /// <summary>
    /// 当前已满足的条件集合
    /// </summary>
    public List<GuideCondtion> MeetCondtion = new List<GuideCondtion>();

    /// <summary>
    /// 条件优先级排序函数
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    private int prioritySort(GuideCondtion a, GuideCondtion b)
    {
        // Sorts descending, so a higher priority comes first. Example: priorities 5 and 2 give -1,
        // so 5 is placed before 2. List.Sort is not stable, so entries with equal priority may
        // change order on each sort.
        if (a.priority > b.priority)
        {
            return -1;
        }
        else if (a.priority < b.priority)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// 增加条件
    /// </summary>
    /// <param name="condtions"></param>
    /// <param name="addId"></param>
    /// <returns></returns>
    private bool AddCondtion(List<GuideCondtion> condtions, GuideId addId)
    {
        // Appends without checking for an existing entry of the same id and always returns true.
        // Callers avoid duplicates: InitAllCondtion clears the list first, and UpdateCondtion adds
        // only when the earlier state was false. Sorting is left to the caller.
        OneGuide aData = GuideCondtionData.Instance.GetGuideData((int)addId);
        GuideCondtion addCondtion;
        addCondtion.id = addId;
        addCondtion.priority = aData.priority;
        addCondtion.content = aData.content;
        condtions.Add(addCondtion);
        return true;
    }

    /// <summary>
    /// 移除条件
    /// </summary>
    /// <param name="condtions"></param>
    /// <param name="addId"></param>
    /// <returns></returns>
    private bool RemoveCondtion(List<GuideCondtion> condtions, GuideId addId)
    {
        // Removes only the first entry with the id and returns false when there is none, which
        // lets UpdateCondtion skip the re-sort and the notification.
        int removeIndex = -1;
        for (int i = 0; i < condtions.Count; i++)
        {
            if (condtions[i].id == addId)
            {
                removeIndex = i;
                break;
            }
        }
        if (removeIndex != -1)
        {
            condtions.RemoveAt(removeIndex);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 条件是否满足
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool IsGuideMeet(GuideId id)
    {
        // Linear scan of MeetCondtion. It is true only while the id is in the list, that is, since
        // the last InitAllCondtion or UpdateCondtion that found the condition met.
        for (int i = 0; i < MeetCondtion.Count; i++)
        {
            if (MeetCondtion[i].id == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 判断指定条件是否存在于条件表中
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private bool IsExistCondtion(GuideId id)
    {
        // Same scan as IsGuideMeet, kept private to this class.
        for (int i = 0; i < MeetCondtion.Count; i++)
        {
            if (MeetCondtion[i].id == id)
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region ---  拿到对应的引导脚本  ---
    /// <summary>
    /// 按优先级获取对应的引导脚本
    /// 在未进入游戏主界面时, 调用本接口可能发生异常
    /// </summary>
    /// <param name="sortIndex"></param>
    /// <returns></returns>
    public GuideConditionBase GetGuideScript(int sortIndex)
    {
        // sortIndex is a rank in the priority-sorted list, with 0 as the highest, and must be zero
        // or greater. With 3 met conditions, index 3 gives 4 > 3 and returns null.
        if (sortIndex + 1 > MeetCondtion.Count)
        {
            return null;
        }
        GuideCondtion condtion = MeetCondtion[sortIndex];
        // Looks up the component on this object by the type mapped to the condition's id.
        return GetComponent(guideScript[condtion.id]) as GuideConditionBase;

    }

    /// <summary>
    /// 获取指定的引导脚本
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public GuideConditionBase GetGuideScript(GuideId id)
    {
        // Finds the id's rank in the sorted list and reuses the rank lookup. It returns null when
        // the condition is not currently met, even if its component exists.
        int index = -1;
        for (int i = 0; i < MeetCondtion.Count; i++)
        {
            if (MeetCondtion[i].id == id)
            {
                index = i;
                break;
            }
        }
        if (index == -1)
        {
            return null;
        }
        return GetGuideScript(index);
    }
    #endregion

    #region ---  初始化条件  ---
    private void Start()
    {
        // Conditions are first evaluated when Unity calls Start on this component.
        InitAllCondtion();
    }

    /// <summary>
    /// 初始化时, 判断所有的条件是否已满足
    /// </summary>
    public void InitAllCondtion()
    {
        // Clearing first keeps the list free of duplicate ids when this runs again. Entries added
        // here send no change event; only UpdateCondtion posts EVT_CONDTION_CHANGE.
        MeetCondtion.Clear();
        System.Array values = System.Enum.GetValues(typeof(GuideId));
        for (int i = 0; i < values.Length; i++)
        {
            // GetValue returns a boxed GuideId, and unboxing it as int is allowed because int is
            // the enum's underlying type.
            InitCondtion((GuideId)(int)values.GetValue(i));
        }
        // The list is sorted once, after all additions.
        MeetCondtion.Sort(prioritySort);
    }

    private void InitCondtion(GuideId id)
    {
        System.Type tType = guideScript[id];
        // The component is found or created on first use, so later calls reuse the same instance
        // and its state.
        Component guideComp = cachedGameObject.GetComponent(tType);
        if (guideComp == null)
        {
            guideComp = cachedGameObject.AddComponent(tType);
        }
        GuideConditionBase guideCondition = guideComp as GuideConditionBase;
        // Only the component's current result decides here; nothing is compared with earlier
        // state.
        if (guideCondition.isConditionMeet())
        {
            AddCondtion(MeetCondtion, id);
        }
    }

    #endregion

    #region ---  更新条件  ---

    /// <summary>
    /// 更新指定的引导添加状态
    /// </summary>
    /// <param name="id"></param>
    public void UpdateCondtion(GuideId id)
    {
        // orgState holds the component's isMeet from before this check, and the list changes only
        // when the new result differs from it. Example: isMeet false and the check returns true,
        // so the entry is added, the list re-sorted and an event posted with isMeet = true. If
        // isMeet is true and the check returns true, nothing happens.
        bool orgState = false;
        System.Type tType = guideScript[id];
        Component guideComp = cachedGameObject.GetComponent(tType);
        if (guideComp == null)
        {
            guideComp = cachedGameObject.AddComponent(tType);
        }
        GuideConditionBase guideCondition = guideComp as GuideConditionBase;
        orgState = guideCondition.isMeet;
        if (guideCondition.isConditionMeet())
        {
            // The list is re-sorted before the event is posted, so handlers that read MeetCondtion
            // or GetGuideScript see the new order.
            if (!orgState && AddCondtion(MeetCondtion, id))
            {
                MeetCondtion.Sort(prioritySort);
                SparkNotificationExtension.PostEvent(this, EVT_CONDTION_CHANGE, "OnCondtionChange", new CondtionChangeData() { id = id, isMeet = true });
            }
        }
        else
        {
            if (orgState && RemoveCondtion(MeetCondtion, id))
            {
                MeetCondtion.Sort(prioritySort);
                SparkNotificationExtension.PostEvent(this, EVT_CONDTION_CHANGE, "OnCondtionChange", new CondtionChangeData() { id = id, isMeet = false });
            }
        }
    }

    /// <summary>
    /// 更新全部引导添加状态
    /// </summary>
    public void UpdateAllCondtion()
    {
        // Unlike InitAllCondtion, this keeps the current list, and it may post one event per
        // changed condition, re-sorting after each.
        System.Array values = System.Enum.GetValues(typeof(GuideId));
        for (int i = 0; i < values.Length; i++)
        {
            UpdateCondtion((GuideId)values.GetValue(i));
        }
    }

    /// <summary>
    /// 更新角色提示入口显示，包括所有角色与装备相关的提示
    /// </summary>
    public void UpdateRedIconCondtion()
    {
        // Re-checks only a subset: upgrade conditions 1 and 3 for pets and heroes, and equipment
        // conditions 1 to 3. HeroUpgrade4/5, PetUpgrade4/5, EquipGet4 and PropUnlock are left as
        // they are and need UpdateCondtion or UpdateAllCondtion.
        UpdatePetCondtion();
        UpdateHeroCondtion();
        UpdateEquipCondtion();
    }

    /// <summary>
    /// 更新宠物提示入口显示
    /// </summary>
    public void UpdatePetCondtion()
    {
        GuideId[] petIds ={ GuideId.PetUpgrade1, GuideId.PetUpgrade3 };
        for (int i = 0; i < petIds.Length; i++)
        {
            UpdateCondtion(petIds[i]);
        }
    }

    /// <summary>
    /// 更新角色提示入口显示
    /// </summary>
    public void UpdateHeroCondtion()
    {
        GuideId[] heroIds ={ GuideId.HeroUpgrade1, GuideId.HeroUpgrade3 };
        for (int i = 0; i < heroIds.Length; i++)
        {
            UpdateCondtion(heroIds[i]);
        }
    }

    /// <summary>
    /// 更新装备提示入口显示
    /// </summary>
    public void UpdateEquipCondtion()
    {
        GuideId[] equipIds ={ GuideId.EquipGet1, GuideId.EquipGet2, GuideId.EquipGet3 };
        for (int i = 0; i < equipIds.Length; i++)
        {
            UpdateCondtion(equipIds[i]);
        }
    }
    #endregion
}
