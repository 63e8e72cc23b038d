using System.Data;
using OBMEVAN.Data.DAL;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
using OBMEVAN.Framework;

namespace OBMEVAN.Data.BLL
{
    /// <summary>
    /// 门禁节假日
    /// </summary>
    public class AccHolidaysBll
    {
        private readonly IAccHolidays dal;

        public AccHolidaysBll(IApplication ia)
        {
            dal = DataAccess.CreateAccHolidays();
        }

        /// <summary>
        /// The holidays of the type the text gives (a number, not a where-clause).
        /// </summary>
        public DataSet GetList(string holidayType)
        {
            return dal.GetList(int.Parse(holidayType));
        }

        /// <summary>
        /// Whether a row changed.
        /// </summary>
        public bool Update(AccHolidays model)
        {
            return dal.Update(model);
        }

        /// <summary>
        /// Answers the new id, 0 when nothing was added.
        /// </summary>
        public int Add(AccHolidays model)
        {
            return dal.Add(model);
        }
    }
}
