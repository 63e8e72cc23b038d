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
            int num = (start.Hour * 100) + start.Minute;
            int num2 = (end.Hour * 100) + end.Minute;
            return (num << 0x10) | num2;
        }
    }
}
