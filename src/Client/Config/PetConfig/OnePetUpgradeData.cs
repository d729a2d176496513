/*
 * Holds one pet's upgrade table, keyed by level as a string. It answers whether the user's gold
 * and items cover the cost of the next level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using RalbeTia.Models;
using RestSharp;

namespace RalbeTia.GameConfig
{
    public class OnePetUpgradeData : Dictionary<string, OneLevelUpgradeDataPet>
    {
        public int maxLevel
        {
            get
            {
                // The level count is taken from the number of keys, not from the highest key.
                return this.Keys.Count;
            }
        }

        #region get from config
        public OneLevelUpgradeDataPet GetOneLevelUpgradeData(int level)
        {
            var key = level.ToString();
            if (ContainsKey(key))
            {
                return this[key];
            }
            return null;
        }

        public bool IsUpgradeResEnough(int currentLevel)
        {
            // The cost is read from the entry for the next level; a missing entry throws
            // KeyNotFoundException. The cost and costValue lists are matched by index.
            var item = this[(currentLevel + 1).ToString()];
            var cost = item.cost;

            var costValue = item.costValue;
            var res = true;
            for (int i = 0; i < cost.Count; i++)
            {
                // Cost id 10000 is checked against the user's gold; every other id is checked
                // against an owned item's count.
                if (cost[i] == 10000)
                {
                    if (UserData.Instance.gold < costValue[i])
                    {
                        res = false;
                        break;
                    }
                }
                else {
                    // SingleOrDefault throws InvalidOperationException if two owned items share
                    // the id. An item that is not owned counts as not enough.
                    var target = UserData.Instance.Items.SingleOrDefault(s => { return s.itemId == cost[i]; });
                    if (target == null)
                    {
                        res = false;
                        break;
                    }
                    else if (target.count < costValue[i])
                    {
                        res = false;
                        break;
                    }
                }
            }
            if (!res)
            {
                return false;
            }
            else {
                return true;
            }
        }
    }

   
    #endregion
}
