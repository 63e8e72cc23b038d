using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace OBMEVAN.Utils.LanguageManager
{
    /// <summary>
    /// The current language's texts, shared by ShowMsgInfos and initLang: the key=value lines of
    /// the file that the appSettings entry LanguageFile names, relative to the program's folder.
    /// Read once; no setting or no file gives an empty table.
    /// </summary>
    public static class LanguageTable
    {
        private static readonly Lazy<Dictionary<string, string>> Texts =
            new Lazy<Dictionary<string, string>>(Load);

        /// <summary>
        /// The text for key, or null when the table has none (or an empty one).
        /// </summary>
        public static string Get(string key)
        {
            string text;
            return key != null && Texts.Value.TryGetValue(key, out text) && text.Length > 0 ? text : null;
        }

        private static Dictionary<string, string> Load()
        {
            Dictionary<string, string> texts = new Dictionary<string, string>(StringComparer.Ordinal);
            string setting = ConfigurationManager.AppSettings["LanguageFile"];
            if (string.IsNullOrEmpty(setting))
            {
                return texts;
            }
            // The setting may be written with Windows separators.
            string path = setting.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            if (!File.Exists(path))
            {
                return texts;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                {
                    texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1);
                }
            }
            return texts;
        }
    }
}
