using OBMEVAN.Utils.LanguageManager;

namespace OBMEVAN.ConfigManager
{
    public static class ShowMsgInfos
    {
        /// <summary>
        /// The current language's text for key, else text (the code's own wording).
        /// </summary>
        public static string GetInfo(string key, string text)
        {
            return LanguageTable.Get(key) ?? text;
        }
    }
}
