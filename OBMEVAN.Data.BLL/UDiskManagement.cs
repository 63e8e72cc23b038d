using System.Data;
using OBMEVAN.Data.DAL;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Framework;

namespace OBMEVAN.Data.BLL
{
    /// <summary>
    /// The database reads of the U-disk management window.
    /// </summary>
    public class UDiskManagement
    {
        private readonly IUDiskManagement dal;

        public UDiskManagement(IApplication ia)
        {
            dal = DataAccess.CreateUDiskManagement();
        }

        /// <summary>
        /// The users whose name contains the text; all users for empty text.
        /// </summary>
        public DataSet GetUserListByWhere(string where)
        {
            return dal.GetUserListByWhere(where);
        }

        public DataSet GetTemplateListALL()
        {
            return dal.GetTemplateListALL();
        }

        public DataSet GetTimezoneListALL()
        {
            return dal.GetTimezoneListALL();
        }

        /// <summary>
        /// The door authorizations of the users; condition is SQL appended to the join, starting with "and".
        /// </summary>
        public DataSet GetCardauthorize(string condition)
        {
            return dal.GetCardauthorize(condition);
        }

        public DataSet getHolidayAll()
        {
            return dal.GetHolidays();
        }
    }
}
