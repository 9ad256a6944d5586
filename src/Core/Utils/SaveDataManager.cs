/*
 * Wraps PlayerPrefs so that grouped values share one key space. GetKey joins group and key with a
 * dot, and bools are stored as the ints 1 or 0. The ungrouped int methods bypass GetKey.
 */
using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// Saved values in groups, each group and key stored as one PlayerPrefs key.
    /// </summary>
    public static class SaveDataManager
    {
        private static string GetKey(string group, string key)
        {
            // Group "audio" and key "enabled" become the key "audio.enabled".
            return group + "." + key;
        }

        public static bool GetBool(string group, string key, bool defaultValue)
        {
            // Any stored non-zero int reads as true; when the key is absent, the default goes in
            // as 1 or 0 and comes back unchanged.
            return PlayerPrefs.GetInt(GetKey(group, key), defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string group, string key, bool value)
        {
            PlayerPrefs.SetInt(GetKey(group, key), value ? 1 : 0);
        }

        public static string GetString(string group, string key, string defaultValue)
        {
            return PlayerPrefs.GetString(GetKey(group, key), defaultValue);
        }

        public static void SetString(string group, string key, string value)
        {
            PlayerPrefs.SetString(GetKey(group, key), value);
        }

        public static void DeleteKey(string group, string key)
        {
            PlayerPrefs.DeleteKey(GetKey(group, key));
        }

        /// <summary>
        /// The key is used as given, with no group: a value written by SetBool with group "g" and
        /// key "k" is read here as "g.k".
        /// </summary>
        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }
    }
}
