/*
 * The data access contract for reading the machines that a where-clause selects.
 */
using System.Collections.Generic;
using OBMEVAN.Data.Model;

namespace OBMEVAN.Data.IDAL
{
    /// <summary>
    /// 设备
    /// </summary>
    public interface IMachines
    {
        List<Machines> GetModelList(string strWhere);
    }
}
