using System;
using System.IO;

namespace OBMEVAN.Utils
{
    public static class SysLogServer
    {
        private static readonly object Sync = new object();

        /// <summary>
        /// The program's log, log.txt beside the program.
        /// </summary>
        public static string LogFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt"); }
        }

        /// <summary>
        /// Appends one dated line; isError marks it as an error rather than a note. A log that
        /// cannot be written is skipped, so logging never stops the work that logs.
        /// </summary>
        public static void WriteLog(string message, bool isError)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}",
                DateTime.Now, isError ? "ERROR" : "INFO", message, Environment.NewLine);
            lock (Sync)
            {
                try
                {
                    File.AppendAllText(LogFile, line);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
