namespace OBMEVAN.ConfigManager
{
    /// <summary>
    /// Permission checks. This program has no user accounts, so every part is permitted.
    /// </summary>
    public static class SysInfos
    {
        /// <summary>
        /// The personnel part of the program, as a permission to ask about.
        /// </summary>
        public const string Personnel = "Personnel";

        public static bool IsOwerControlPermission(string part)
        {
            return true;
        }
    }
}
