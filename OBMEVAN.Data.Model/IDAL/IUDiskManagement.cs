using System.Data;

namespace OBMEVAN.Data.IDAL
{
    /// <summary>
    /// The database reads of the U-disk management window.
    /// </summary>
    public interface IUDiskManagement
    {
        DataSet GetUserListAll();
        DataSet GetUserListByWhere(string where);
        string GetUserName(string badgeNumber);
        DataSet GetTemplateListALL();
        DataSet GetTimezoneListALL();
        DataSet GetCardauthorize(string strWhere);
        DataSet GetHolidays();
    }
}
