/*
 * Wraps UnityEngine.Debug so that Log, LogWarning and LogWarningFormat write only while EnableLog
 * is true, whereas LogError always writes.
 */
using UnityEngine;

namespace Spark
{
    // The game's log: with EnableLog off (RMDEMO_Manager turns it off) only errors are written.
    public static class SparkLog
    {
        /// <summary>
        /// Static and shared by all callers; it starts true, so messages are written until
        /// something sets it false.
        /// </summary>
        public static bool EnableLog = true;

        public static void Log(object message)
        {
            if (EnableLog)
            {
                Debug.Log(message);
            }
        }

        public static void LogWarning(object message)
        {
            if (EnableLog)
            {
                Debug.LogWarning(message);
            }
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            if (EnableLog)
            {
                Debug.LogWarningFormat(format, args);
            }
        }

        public static void LogError(object message)
        {
            Debug.LogError(message);
        }
    }
}
