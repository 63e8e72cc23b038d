/*
 * The data access contract for adding a door to an access level.
 */
using OBMEVAN.Data.Model;

namespace OBMEVAN.Data.IDAL
{
    /// <summary>
    /// 门禁权限组的门
    /// </summary>
    public interface IAccLevelsetDoorGroup
    {
        int Add(AccLevelsetDoorGroup model);
    }
}
