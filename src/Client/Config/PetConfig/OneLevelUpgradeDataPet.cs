/*
 * Holds one pet upgrade level: the stat values stored in pairs by star, plus matching lists of
 * cost ids and cost amounts.
 */
using UnityEngine;
using System.Collections.Generic;


namespace RalbeTia.GameConfig
{
    public class OneLevelUpgradeDataPet
    {
        public List<int> upgradeValue { get; set; }
        public List<int> cost { get; set; }
        public List<int> costValue { get; set; }

        public int[] GetUpValue(int star, int maxStar)
        {
            // Star is clamped to 1..maxStar, then pair n sits at indices 2n-2 and 2n-1. For
            // example, star 2 reads indices 2 and 3.
            star = Mathf.Clamp(star, 1, maxStar);
            int i = 2 * star - 1;
            int[] val = new int[2];
            val[0] = upgradeValue[i - 1];
            val[1] = upgradeValue[i];
            return val;
        }
    }
}
