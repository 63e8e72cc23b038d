/*
 * One holiday of the access system: a name, a type number, an optional date range and a
 * loop-by-year value.
 */
using System;

namespace OBMEVAN.Data.Model
{
    /// <summary>
    /// 门禁节假日
    /// </summary>
    public class AccHolidays
    {
        public string id { get; set; }
        public string holiday_name { get; set; }
        /// <summary>
        /// AccHolidaysBll.GetList parses its text into this number to select holidays.
        /// </summary>
        public int holiday_type { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? end_date { get; set; }
        public int loop_by_year { get; set; }
        public string create_operator { get; set; }
    }
}
