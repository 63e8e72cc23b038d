/*
 * The data access contract for adding a person to an access level.
 */
using OBMEVAN.Data.Model;

namespace OBMEVAN.Data.IDAL
{
    /// <summary>
    /// 门禁权限组的人员
    /// </summary>
    public interface IAccLevelsetEmp
    {
        int Add(AccLevelsetEmp model);
    }
}
