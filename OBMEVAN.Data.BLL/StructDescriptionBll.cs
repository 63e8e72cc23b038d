/*
 * Reads, adds and updates table structure descriptions, keyed by name, by passing each call
 * straight to the data access object that DataAccess creates.
 */
using OBMEVAN.Data.DAL;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
using OBMEVAN.Framework;

namespace OBMEVAN.Data.BLL
{
    /// <summary>
    /// 表结构描述
    /// </summary>
    public class StructDescriptionBll
    {
        private readonly IStructDescription dal;

        public StructDescriptionBll(IApplication ia)
        {
            dal = DataAccess.CreateStructDescription();
        }

        /// <summary>
        /// The description of that name, null when there is none.
        /// </summary>
        public StructDescription GetModel(string structName)
        {
            return dal.GetModel(structName);
        }

        public bool Update(StructDescription model)
        {
            return dal.Update(model);
        }

        /// <summary>
        /// Add and Update are separate calls, so a caller that does not know whether the name
        /// exists can use GetModel's null result to choose.
        /// </summary>
        public bool Add(StructDescription model)
        {
            return dal.Add(model);
        }
    }
}
