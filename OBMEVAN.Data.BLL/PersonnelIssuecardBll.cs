/*
 * Deletes card issue records by id through the data access object that DataAccess creates.
 */
using OBMEVAN.Data.DAL;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Framework;

namespace OBMEVAN.Data.BLL
{
    /// <summary>
    /// 人员发卡记录
    /// </summary>
    public class PersonnelIssuecardBll
    {
        private readonly IPersonnelIssuecard dal;

        public PersonnelIssuecardBll(IApplication ia)
        {
            dal = DataAccess.CreatePersonnelIssuecard();
        }

        public bool Delete(int id)
        {
            // The result comes straight from the data access object.
            return dal.Delete(id);
        }
    }
}
