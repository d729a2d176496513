/*
 * Fills a description panel for one of three kinds of entry, chosen by type in setInfo: 0 is an
 * exclusive prop, 1 a hero skill, 2 a pet skill. The three labels are found by child name on the
 * first call and reused after that. For skills, holderId looks up the player's hero or pet to
 * decide whether an unlock-star hint is shown.
 */
using System;
using Random = UnityEngine.Random;
using RalbeTia.Models;
using RalbeTia.GameConfig;
using UnityEngine;

public class DescribeBorderMenuLoigc : SparkBehaviour
{
    private UILabel Des;
    private UILabel Title;
    private UILabel UnlockTips;

    public void setInfo(int id, int type, int holderId)
    {
        if (Des == null)
        {
            Des = this.transform.Find("describe").GetComponent<UILabel>();
        }
        if (Title == null)
        {
            Title = this.transform.Find("title").GetComponent<UILabel>();
        }
        if (UnlockTips == null)
        {
            UnlockTips = this.transform.Find("unlockTips").GetComponent<UILabel>();
        }

        // Any other type leaves the labels as they were.
        switch (type)
        {
            case 0: InitHeroUniqueSkill(id); break;
            case 1: DesOfSkill(id, holderId); break;
            case 2: DesOfPetSkill(id, holderId); break;
        }
    }

    private void InitHeroUniqueSkill(int Id)
    {
        OnePropSpecData _onePropSpecData = PropConfigData.Instance.GetOnePropSpecData(Id);
        Title.text = _onePropSpecData.name + "（专属道具）";
        Des.text = _onePropSpecData.description;
        UnlockTips.text = string.Empty;
    }

    private void DesOfSkill(int id, int holderId)
    {
        OneSkillData _one = HeroSkillConfig.Instance.get(id);
        Title.text = _one.name;
        Des.text = _one.desc;
        HeroData hd = UserData.Instance.GetHeroDataByCfgId(holderId);
        // For a hero the player does not own, the hint shows whenever unlocktips is non-zero, and
        // the method returns early, so it never gets the passive suffix.
        if (hd == null)
        {
            if (_one.unlocktips == 0)
            {
                UnlockTips.text = string.Empty;
            }
            else
            {
                UnlockTips.text = this.Num2NumCode(_one.unlocktips) + "星解锁";
            }
            return;
        }
        else
        {
            // For an owned hero, the hint shows only below the required star: with unlocktips 3,
            // star 2 shows it and star 3 clears it.
            if (hd.star < _one.unlocktips)
            {
                UnlockTips.text = this.Num2NumCode(_one.unlocktips) + "星解锁";
            }
            else
            {
                UnlockTips.text = string.Empty;
            }
        }
        // Only an owned hero that meets the requirement reaches here with an empty hint, and only
        // then is the passive-skill suffix added.
        if (UnlockTips.text == string.Empty)
        {
            Title.text += "（被动技能）";
        }
    }

    private void DesOfPetSkill(int id, int holderId)
    {
        OneSkillSpecData _one = SkillConfigData.Instance.GetOneSkillSpecData(id);

        Title.text = _one.name;
        Des.text = _one.description;

        PetData pd = UserData.Instance.GetPetDataByCfgId(holderId);

        if (pd == null)
        {
            if (_one.unlocktips == 0)
            {
                UnlockTips.text = string.Empty;
            }
            else
            {
                UnlockTips.text = this.Num2NumCode(_one.unlocktips) + "星解锁";
            }
        }
        else
        {
            // Pet skills follow the same hint rule but never add a suffix.
            if (_one.unlocktips == 0)
            {
                UnlockTips.text = string.Empty;
            }
            else if (pd.star < _one.unlocktips)
            {
                UnlockTips.text = this.Num2NumCode(_one.unlocktips) + "星解锁";
            }
            else
            {
                UnlockTips.text = string.Empty;
            }
        }
    }
}
