/*
 * Reads machines through the data access object that DataAccess builds with the connection string
 * given to the constructor.
 */
using System.Collections.Generic;
using OBMEVAN.Data.DAL;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;

namespace OBMEVAN.Data.BLL
{
    /// <summary>
    /// 设备
    /// </summary>
    public class MachinesBll
    {
        private readonly IMachines dal;

        public MachinesBll(string connectionString)
        {
            dal = DataAccess.CreateMachines(connectionString);
        }

        /// <summary>
        /// The machines the where-clause selects (SQL).
        /// </summary>
        public List<Machines> GetModelList(string strWhere)
        {
            // The where-clause goes to the data access object as given; this class adds no filter
            // of its own.
            return dal.GetModelList(strWhere);
        }
    }
}
