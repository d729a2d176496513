/*
 * Keeps per-user copies of config files under Application.persistentDataPath, in a folder named by
 * UserData.Instance.UserID. GetLocalFile seeds a missing copy from ConfigTool.GetConfigText and
 * reads it back through ConfigTool.GetFileText. SaveLocalFile overwrites the copy, and
 * ResetLocalFile replaces it with the ConfigTool default. All writes use UTF-8.
 */
using System.IO;
using System.Text;
using UnityEngine;
using RalbeTia.Models;

namespace RalbeTia.GameConfig
{
    public class LocalConfigFile
    {
        public string GetLocalFile(string fileName)
        {
            string configPath = Application.persistentDataPath + "/" + UserData.Instance.UserID;
            string configFile = configPath + "/" + fileName;
            if (!Directory.Exists(configPath))
            {
                Directory.CreateDirectory(configPath);
            }
            // Only a missing file is seeded, so content saved earlier survives later reads.
            if (!File.Exists(configFile))
            {
                string result = ConfigTool.GetConfigText(fileName);
                File.WriteAllText(configFile, result, Encoding.UTF8);
            }

            return ConfigTool.GetFileText(configFile);
        }

        public void SaveLocalFile(string content, string fileName)
        {
            string configPath = Application.persistentDataPath + "/" + UserData.Instance.UserID;
            string configFile = configPath + "/" + fileName;
            if (!Directory.Exists(configPath))
            {
                Directory.CreateDirectory(configPath);
            }
            File.WriteAllText(configFile, content, Encoding.UTF8);
        }

        public void ResetLocalFile(string fileName) {
            string configPath = Application.persistentDataPath + "/" + UserData.Instance.UserID;
            string configFile = configPath + "/" + fileName;
            // Unlike the other methods, this does not create the user folder. If that folder is
            // absent, or any step fails, the exception is swallowed and the file can be left
            // missing.
            try
            {
                File.Delete(configFile);
                string result = ConfigTool.GetConfigText(fileName);
                File.WriteAllText(configFile, result, Encoding.UTF8);

            }
            catch
            {

            }          
        }
    }
}
