using System.Collections.Generic;
using System.Data;
using OBMEVAN.Data.Model;

namespace OBMEVAN.Data.IDAL
{
    /// <summary>
    /// 人员
    /// </summary>
    public interface IUserInfo
    {
        DataSet GetAllList();
        /// <summary>
        /// The user id of the badge number, -1 when no user has it.
        /// </summary>
        int GetUserID(string badgeNumber);
        UserInfo GetModel(int userId);
        List<UserInfo> GetModelList(string strWhere);
        int Add(UserInfo model);
        bool Update(UserInfo model);
    }
}
