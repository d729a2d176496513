/*
 * Builds the account level table on the first read of Instance by reading the "accountLevel"
 * config file into a dictionary keyed by level as a string, and passes Reload to ConfigTool under
 * the same key. GetExp adds up GetLevelUpExp from level 0 upward.
 */
using System.Collections.Generic;
using RestSharp.Deserializers;

namespace RalbeTia.GameConfig
{
    /// <summary>
    /// 账号等级经验: 等级(从0开始) -> 升到下一级所需经验. UserData.exp 是累计经验.
    /// </summary>
    public class AccountLevelConfig : Dictionary<string, int>
    {
        private static AccountLevelConfig instance;
        public static AccountLevelConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    Reload();
                    ConfigTool.AddReloadFun("accountLevel", Reload);
                }
                return instance;
            }
        }

        private static void Reload()
        {
            JsonDeserializer jsonDeserializer = new JsonDeserializer();
            string jsonString = SparkSingleton<PlayerPrefsManager>.Instance.GetCfgFile("accountLevel");
            instance = jsonDeserializer.Deserialize<AccountLevelConfig>(jsonString);
        }

        /// <summary>
        /// 从 level 升到 level + 1 所需经验
        /// </summary>
        public int GetLevelUpExp(int level)
        {
            int exp;
            // TryGetValue leaves exp at 0 when the key is missing, so a negative level or a level
            // past the table needs 0 exp instead of throwing.
            TryGetValue(level.ToString(), out exp);
            return exp;
        }

        /// <summary>
        /// 升过 level 时的累计经验 (GetExp(-1) 为 0)
        /// </summary>
        public int GetExp(int level)
        {
            int exp = 0;
            // Example: with entries "0": 100 and "1": 200, GetExp(1) = 100 + 200 = 300. GetExp(2)
            // is also 300 when there is no "2" entry. Each call sums again from level 0.
            for (int i = 0; i <= level; i++)
            {
                exp += GetLevelUpExp(i);
            }
            return exp;
        }
    }
}
