/*
 * One person of the access system: ids, badge and card numbers, access dates and group, password,
 * privilege, time zones, department and gender.
 */
using System;

namespace OBMEVAN.Data.Model
{
    /// <summary>
    /// 人员
    /// </summary>
    public class UserInfo
    {
        private string timeZones = "";

        /// <summary>
        /// The database id: UserInfoBll.Add answers a new one, and UserInfoBll.GetUserID maps a
        /// badge number to it.
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// GetUserID looks a user up by this text and answers -1 when no user has it.
        /// </summary>
        public string BadgeNumber { get; set; }
        public string Name { get; set; }
        public string CardNo { get; set; }
        public DateTime? AccStartDate { get; set; }
        public DateTime? AccEndDate { get; set; }
        public int? AccGroup { get; set; }
        public string PassWord { get; set; }
        public int Privilege { get; set; }
        /// <summary>
        /// Never null: a reader that sets no time zones leaves empty text.
        /// </summary>
        public string TimeZones
        {
            get { return timeZones; }
            set { timeZones = value ?? ""; }
        }
        public int DefaultDeptId { get; set; }
        public string Gender { get; set; }
        public int? MorecardGroupId { get; set; }
    }
}
