/*
 * Access level records: the level itself, and the rows that link a level to an employee and to a
 * door of a device.
 */
namespace OBMEVAN.Data.Model
{
    /// <summary>
    /// 门禁权限组
    /// </summary>
    public class AccLevelset
    {
    }

    /// <summary>
    /// 门禁权限组的人员
    /// </summary>
    public class AccLevelsetEmp
    {
        public int employee_id { get; set; }
        /// <summary>
        /// The same level id ties employee rows and door rows to one level.
        /// </summary>
        public int acclevelset_id { get; set; }
    }

    /// <summary>
    /// 门禁权限组的门
    /// </summary>
    public class AccLevelsetDoorGroup
    {
        public int accdoor_no_exp { get; set; }
        public int acclevelset_id { get; set; }
        public int accdoor_device_id { get; set; }
    }
}
