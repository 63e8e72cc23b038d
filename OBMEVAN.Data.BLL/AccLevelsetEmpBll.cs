/*
 * Adds the people of an access level through the data access object that DataAccess creates for
 * the default database type.
 */
using OBMEVAN.Data.DAL;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
using OBMEVAN.Framework;

namespace OBMEVAN.Data.BLL
{
    /// <summary>
    /// 门禁权限组的人员
    /// </summary>
    public class AccLevelsetEmpBll
    {
        private readonly IAccLevelsetEmp dal;

        public AccLevelsetEmpBll(IApplication ia)
        {
            dal = DataAccess.CreateAccLevelsetEmp();
        }

        /// <summary>
        /// Answers the new id.
        /// </summary>
        public int Add(AccLevelsetEmp model)
        {
            // Hands the model on unchanged, so the id comes from the data access object.
            return dal.Add(model);
        }
    }
}
