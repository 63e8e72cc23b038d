/*
 * Adds the doors of an access level through the data access object that DataAccess creates for the
 * default database type.
 */
using OBMEVAN.Data.DAL;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
using OBMEVAN.Framework;

namespace OBMEVAN.Data.BLL
{
    /// <summary>
    /// 门禁权限组的门
    /// </summary>
    public class AccLevelsetDoorGroupBll
    {
        private readonly IAccLevelsetDoorGroup dal;

        public AccLevelsetDoorGroupBll(IApplication ia)
        {
            dal = DataAccess.CreateAccLevelsetDoorGroup();
        }

        /// <summary>
        /// Answers the new id.
        /// </summary>
        public int Add(AccLevelsetDoorGroup model)
        {
            // Hands the model on unchanged, so the id comes from the data access object.
            return dal.Add(model);
        }
    }
}
