/*
 * Hero, mount and prop guide conditions. Each isConditionMeet reads UserData, stores the answer in
 * isMeet and returns it. The other overrides supply the dialog line, the menu to open, and the
 * lose-screen tip image and text. Subclasses of HeroUpgrade1 and PetUpgrade1 override only the
 * check, and sometimes the dialog line, so they share their base's target menu and lose tip.
 * PopTargetMenuFromLoseMenu pops MainMenu first, then the condition's own target menu, and closes
 * LoseMenuLogicPVE last.
 */
using System.Linq;
using UnityEngine;
using RalbeTia.Models;

// GuideManager 的角色、坐骑、道具引导条件 (GuideId 的 HeroUpgrade*, PetUpgrade*, PropUnlock), 写法同 EquipGet1-4:
// 条件满足时主界面提示, 战败界面推荐去提升.
// 本客户端没有额外槽位和坐骑装备的数据, 这几条 (HeroUpgrade4/5, PetUpgrade3/4/5) 不会满足.

#region 角色
//当前英雄可升级
public class HeroUpgrade1 : GuideConditionBase
{
    public override bool isConditionMeet()
    {
        HeroData hero = UserData.Instance.CurrentHero;
        // With no current hero the && stops before CanUpgrade is called, so a missing hero simply
        // gives false.
        isMeet = hero != null && hero.CanUpgrade();
        return isMeet;
    }

    public override string ShowDialogText()
    {
        return "队长，我可以升级啦！";
    }

    public override void PopTargetMenu()
    {
        SparkSingleton<UIManager>.Instance.popMenu("HeroMenu");
    }

    public override Sprite GetLoseImg()
    {
        return SparkSingleton<PreLoadManager>.Instance.GetLoseTip("HeroUpgrade");
    }

    public override string GetLoseDesc()
    {
        return "升级角色可以大大提高战斗力！";
    }

    public override void PopTargetMenuFromLoseMenu()
    {
        // PopTargetMenu is virtual, but no subclass of HeroUpgrade1 overrides it, so every hero
        // condition opens HeroMenu from here.
        SparkSingleton<UIManager>.Instance.popMenu("MainMenu");
        PopTargetMenu();
        //关闭战败
        SparkSingleton<UIManager>.Instance.unpopMenu<LoseMenuLogicPVE>();
    }
}

//当前英雄可进化
public class HeroUpgrade2 : HeroUpgrade1
{
    public override bool isConditionMeet()
    {
        HeroData hero = UserData.Instance.CurrentHero;
        isMeet = hero != null && hero.CanEvo();
        return isMeet;
    }

    public override string ShowDialogText()
    {
        return "队长，我可以进化啦！";
    }
}

//可替换更好装备
public class HeroUpgrade3 : HeroUpgrade1
{
    public override bool isConditionMeet()
    {
        // Only the hero's presence is checked on the hero. Whether a better equip can be worn is
        // asked of UserData as a whole.
        isMeet = UserData.Instance.CurrentHero != null && UserData.Instance.CanWearEquip();
        return isMeet;
    }

    public override string ShowDialogText()
    {
        return "队长，有更好的装备可以换上！";
    }
}

//可开启更高级的额外槽位
public class HeroUpgrade4 : HeroUpgrade1
{
    public override bool isConditionMeet()
    {
        isMeet = false;
        return isMeet;
    }
}

//可替换、升级额外装备
public class HeroUpgrade5 : HeroUpgrade1
{
    public override bool isConditionMeet()
    {
        isMeet = false;
        return isMeet;
    }
}
#endregion

#region 坐骑
//当前坐骑可升级
public class PetUpgrade1 : GuideConditionBase
{
    public override bool isConditionMeet()
    {
        PetData pet = UserData.Instance.CurrentPet;
        isMeet = pet != null && pet.CanUpgrade();
        return isMeet;
    }

    public override string ShowDialogText()
    {
        return "队长，坐骑可以升级啦！";
    }

    public override void PopTargetMenu()
    {
        SparkSingleton<UIManager>.Instance.popMenu("PetMenu");
    }

    public override Sprite GetLoseImg()
    {
        return SparkSingleton<PreLoadManager>.Instance.GetLoseTip("PetUpgrade");
    }

    public override string GetLoseDesc()
    {
        return "升级坐骑可以大大提高战斗力！";
    }

    public override void PopTargetMenuFromLoseMenu()
    {
        SparkSingleton<UIManager>.Instance.popMenu("MainMenu");
        // As with the heroes, every PetUpgrade subclass keeps PetMenu as its target and the
        // PetUpgrade lose tip.
        PopTargetMenu();
        //关闭战败
        SparkSingleton<UIManager>.Instance.unpopMenu<LoseMenuLogicPVE>();
    }
}

//当前坐骑可进化
public class PetUpgrade2 : PetUpgrade1
{
    public override bool isConditionMeet()
    {
        PetData pet = UserData.Instance.CurrentPet;
        isMeet = pet != null && pet.CanEvo();
        return isMeet;
    }

    public override string ShowDialogText()
    {
        return "队长，坐骑可以进化啦！";
    }
}

//可替换更好装备
public class PetUpgrade3 : PetUpgrade1
{
    public override bool isConditionMeet()
    {
        isMeet = false;
        return isMeet;
    }
}

//可开启更多装备盒子
public class PetUpgrade4 : PetUpgrade1
{
    public override bool isConditionMeet()
    {
        isMeet = false;
        return isMeet;
    }
}

//可升级、替换额外装备
public class PetUpgrade5 : PetUpgrade1
{
    public override bool isConditionMeet()
    {
        isMeet = false;
        return isMeet;
    }
}
#endregion

#region 道具
//有道具可以购买解锁 (unlockType 1), 花费也够; 剧情解锁的 (unlockType 0) 通关时由服务器解锁
public class PropUnlock1 : GuideConditionBase
{
    public override bool isConditionMeet()
    {
        UserData user = UserData.Instance;
        // Any stops at the first locked prop that is also affordable. An empty Props list gives
        // false.
        isMeet = user.Props.Any(p => !p.unlocked && CanUnlock(user, p.propCfg));
        return isMeet;
    }

    private bool CanUnlock(UserData user, int propCfg)
    {
        // The config is looked up by the prop's config id as a string. An unknown id gives null
        // and counts as not unlockable, the same as a story unlock (unlockType 0).
        PropUnlockConfig.OnePropUnlockConfig config = PropUnlockConfig.Instance.get(propCfg.ToString());
        if (config == null || config.unlockType != 1)
        {
            return false;
        }
        // costType and costValue are parallel lists read by the same index. Every cost must be
        // covered, and an empty cost list means unlockable. Example: costs gold 500 and 3 of an
        // item, with 600 gold and 2 of that item: gold passes, the item fails, so false.
        for (int i = 0; i < config.costType.Count; i++)
        {
            // Gold is read from user.gold rather than the item count. Every other cost type is
            // counted in the items.
            int have = config.costType[i] == RalbeTia.ItemIds.GoldId ? user.gold : user.GetItemNum(config.costType[i]);
            if (have < config.costValue[i])
            {
                return false;
            }
        }
        return true;
    }

    public override string ShowDialogText()
    {
        return "有新道具可以解锁啦！";
    }

    public override void PopTargetMenu()
    {
        SparkSingleton<UIManager>.Instance.popMenu("PropUnlockMenu");
    }

    public override Sprite GetLoseImg()
    {
        return SparkSingleton<PreLoadManager>.Instance.GetLoseTip("PropUnlock");
    }

    public override string GetLoseDesc()
    {
        return "解锁更多道具, 比赛中更有优势！";
    }

    public override void PopTargetMenuFromLoseMenu()
    {
        SparkSingleton<UIManager>.Instance.popMenu("MainMenu");
        PopTargetMenu();
        //关闭战败
        SparkSingleton<UIManager>.Instance.unpopMenu<LoseMenuLogicPVE>();
    }
}
#endregion
