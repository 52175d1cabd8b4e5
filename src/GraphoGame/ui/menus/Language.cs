/*
 * Loads a sheet on its first lookup and caches its key to text map, so later lookups read no
 * asset; a missing key returns the key itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GraphoGame.ui.menus
{
    /// <summary>
    /// UI texts from the Resources/Language/&lt;sheet&gt; text assets, one key=text line each.
    /// </summary>
    public static class Language
    {
        private const string DefaultSheet = "Default";

        private static readonly Dictionary<string, Dictionary<string, string>> sheets = new Dictionary<string, Dictionary<string, string>>();

        public static string Get(string key)
        {
            return Get(key, DefaultSheet);
        }

        public static string Get(string key, string sheet)
        {
            Dictionary<string, string> texts;
            if (!sheets.TryGetValue(sheet, out texts))
            {
                texts = new Dictionary<string, string>();
                foreach (string line in Resources.Load<TextAsset>("Language/" + sheet).text.Split('\n'))
                {
                    int split = line.IndexOf('=');
                    // Skips lines without '=' or starting with it; text after the first '=' may
                    // hold more '=', and Trim drops a trailing '\r'. A later duplicate key
                    // overwrites the earlier one.
                    if (split > 0)
                    {
                        texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                    }
                }
                sheets[sheet] = texts;
            }

            string text;
            // Example: an unknown "playerManager_daysPlayed" shows as that key.
            return texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
