using System;

namespace OBMEVAN.Access
{
    public static class DeviceHelper
    {
        /// <summary>
        /// Packs a time period into one int as the device stores it: the start's HHMM in the high
        /// 16 bits, the end's HHMM in the low 16 bits (08:30-17:45 gives 830 &lt;&lt; 16 | 1745).
        /// Seconds are dropped.
        /// </summary>
        public static int ZKDateTimeConvert(DateTime start, DateTime end)
        {
            int startHhmm = (start.Hour * 100) + start.Minute;
            int endHhmm = (end.Hour * 100) + end.Minute;
            return (startHhmm << 0x10) | endHhmm;
        }
    }
}
