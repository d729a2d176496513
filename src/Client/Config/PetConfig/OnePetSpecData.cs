/*
 * Holds one pet's spec from config. It resolves a view name, the unlocked skills, pairs of initial
 * values and a duration for a given star. Skill unlocks compare the star with each skill's
 * unlocktips from SkillConfigData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using RalbeTia.Models;

public class OnePetSpecData
{
    public string ani { get; set; }
    public string name { get; set; }
    public int star { get; set; }
    public int limitStar { get; set; }
    public int costType { get; set; }
    public string method { get; set; }
    public int costItem { get; set; }
    public int costValue { get; set; }
    public int extraBP { get; set; }
    public int fragment { get; set; }
    public List<int> skillId { get; set; }
    public List<int> initialValue { get; set; }
    public List<float> duration { get; set; }
    public string description { get; set; }

    #region get from config
    public string GetPetView(int star)
    {
        // A star outside 1..limitStar falls back to view suffix 1.
        if (star < 1 || star > limitStar)
            return ani + "1";
        int count = 0;
        // The suffix is the number of skills unlocked at this star. With three skills that unlock
        // at stars 1, 3 and 5, star 4 gives ani + "2".
        for (int i = 0; i < skillId.Count; i++)
        {
            if (star >= SkillConfigData.Instance.GetOneSkillSpecData(skillId[i]).unlocktips)
                count += 1;
        }
        // Zero unlocked skills still give suffix 1, never 0.
        if (count == 0)
            count = 1;
        return ani + count.ToString();
    }

    public List<int> GetUnlockSKill(int star)
    {
        // Only the top is capped; a star below every unlocktips gives an empty list.
        if (star > limitStar) star = limitStar;
        List<int> result = new List<int>();
        for (int i = 0; i < skillId.Count; i++)
        {
            if (star >= SkillConfigData.Instance.GetOneSkillSpecData(skillId[i]).unlocktips)
                result.Add(skillId[i]);
        }
        return result;
    }

    public int[] GetInitValue(int star)
    {
        // Same pair layout as the upgrade values: star 3 reads initialValue[4] and [5].
        star = Mathf.Clamp(star, 1, limitStar);
        int i = 2 * star - 1;
        int[] val = new int[2];
        val[0] = initialValue[i - 1];
        val[1] = initialValue[i];
        return val;
    }

    public float GetDuration(int star)
    {
        star = Mathf.Clamp(star, 1, limitStar);
        // One duration per star; a clamped star 1 reads index 0.
        return duration[star - 1];
    }
    #endregion
}
