/*
 * Holiday data access: reads the holidays of one type number, updates one holiday and adds one.
 */
using System.Data;
using OBMEVAN.Data.Model;

namespace OBMEVAN.Data.IDAL
{
    /// <summary>
    /// 门禁节假日
    /// </summary>
    public interface IAccHolidays
    {
        DataSet GetList(int holidayType);
        bool Update(AccHolidays model);
        int Add(AccHolidays model);
    }
}
