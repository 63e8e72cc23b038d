namespace OBMEVAN.Utils
{
    /// <summary>
    /// Readable texts for the negative answers of the device SDK (plcommpro) and of the U-disk
    /// readers that pass them on.
    /// </summary>
    public static class PullSDkErrorInfos
    {
        public static string GetInfo(int errorCode)
        {
            string text;
            switch (errorCode)
            {
                case -1: text = "not connected to the device (no or unknown connection handle)"; break;
                case -2: text = "missing argument (buffer or table name) or bad buffer size"; break;
                case -3: text = "the table description names no fields"; break;
                case -4: text = "a row holds a field that the table description lacks"; break;
                case -5: text = "the data does not fit the buffer"; break;
                case -6: text = "out of memory"; break;
                case -17: text = "the data file does not exist"; break;
                default: text = errorCode < 0 ? "unknown error" : "no error"; break;
            }
            return string.Format("{0} ({1})", text, errorCode);
        }
    }
}
