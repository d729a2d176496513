/*
 * Holds one hero's spec, deserialized from the Hero config. It clamps a star to 1 through
 * limitStar before picking the unlocked skills or the init values for that star.
 */
using System.Collections.Generic;
using RalbeTia.GameConfig;

public class OneHeroSpecData
{
    public string ani { get; set; }

    public string name { get; set; }

    public int star { get; set; }

    public int limitStar { get; set; }

    public int costType { get; set; }

    public int costItem { get; set; }

    public int costValue { get; set; }

    public string method { get; set; }

    public int extraBP { get; set; }

    public List<int> speed { get; set; }

    public int fragment { get; set; }

    public int uniquePropId { get; set; }

    public List<int> skill { get; set; }

    public List<float> propRatio { get; set; }

    public List<int> initialValue { get; set; }

    public int attackBonus { get; set; }

    public int hitBonus { get; set; }

    public string description { get; set; }

    /// <summary>
    /// The star is raised to 1 first and then capped at limitStar, so limitStar wins when it is
    /// below 1.
    /// </summary>
    public List<int> GetUnlockSkill(int star)
    {
        if (star < 1)
        {
            star = 1;
        }
        if (star > limitStar)
        {
            star = limitStar;
        }
        List<int> list = new List<int>();
        for (int i = 0; i < skill.Count; i++)
        {
            // Example: at star 3, skills with unlocktips 1 to 3 are included.
            if (star >= HeroSkillConfig.Instance.get(skill[i]).unlocktips)
            {
                list.Add(skill[i]);
            }
        }
        return list;
    }

    /// <summary>
    /// initialValue stores two numbers per star. HeroAttribute uses element 0 as stamina and
    /// element 1 as attack.
    /// </summary>
    public int[] GetHeroInitValue(int star)
    {
        if (star < 1)
        {
            star = 1;
        }
        if (star > limitStar)
        {
            star = limitStar;
        }
        // Example: star 3 gives 5, which reads indices 4 and 5.
        int num = 2 * star - 1;
        int[] array = new int[2];
        array[0] = initialValue[num - 1];
        array[1] = initialValue[num];
        return array;
    }
}
