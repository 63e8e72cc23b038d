using System.Collections.Generic;
using System.Data;
using OBMEVAN.Data.DAL;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
using OBMEVAN.Framework;

namespace OBMEVAN.Data.BLL
{
    /// <summary>
    /// 人员
    /// </summary>
    public class UserInfoBll
    {
        private readonly IUserInfo dal;

        public UserInfoBll(IApplication ia)
        {
            dal = DataAccess.CreateUserInfo();
        }

        /// <summary>
        /// The users of the database of that type ("OleDb").
        /// </summary>
        public UserInfoBll(string dataBaseType)
        {
            dal = DataAccess.CreateUserInfo(dataBaseType);
        }

        public DataSet GetAllList()
        {
            return dal.GetAllList();
        }

        /// <summary>
        /// The user id of the badge number, -1 when no user has it.
        /// </summary>
        public int GetUserID(string badgeNumber)
        {
            return dal.GetUserID(badgeNumber);
        }

        public UserInfo GetModel(int userId)
        {
            return dal.GetModel(userId);
        }

        /// <summary>
        /// The users the where-clause selects (SQL); all users for empty text.
        /// </summary>
        public List<UserInfo> GetModelList(string strWhere)
        {
            return dal.GetModelList(strWhere);
        }

        public bool Update(UserInfo model)
        {
            return dal.Update(model);
        }

        /// <summary>
        /// Answers the new user id.
        /// </summary>
        public int Add(UserInfo model)
        {
            return dal.Add(model);
        }
    }
}
