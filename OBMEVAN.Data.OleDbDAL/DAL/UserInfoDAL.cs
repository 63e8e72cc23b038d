/*
 * Reads, inserts and updates USERINFO rows. Reads either return a raw DataSet or map rows to
 * UserInfo models through one converter, and only the columns named by the shared field list can
 * take that path. Add and Update share one parameter array in column order. Update adds USERID
 * last for its where clause, because OLE DB binds parameters by position. Badge-number lookup
 * turns a missing user into -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
namespace OBMEVAN.Data.OleDbDAL.DAL
{
    public class UserInfoDAL : IUserInfo
    {
        /// <summary>
        /// These are the columns DataRowToModel reads. Any query whose rows go through it must
        /// select at least these, or the converter fails on the missing column.
        /// </summary>
        private const string Fields = "USERID,Badgenumber,name,cardno,acc_startdate,acc_enddate,AccGroup,password,privilege,TimeZones,DefaultDeptId,Gender";

        public UserInfoDAL()
        { }

        /// <summary>
        /// 获取全部人员数据
        /// </summary>
        public DataSet GetAllList()
        {
            StringBuilder strSql = new StringBuilder();
            // This selects ten columns without DefaultDeptId or Gender, so its rows are returned
            // raw and must not be passed to DataRowToModel, which reads both.
            strSql.Append("select USERID,Badgenumber,name,cardno,acc_startdate,acc_enddate,AccGroup,password,privilege,TimeZones from USERINFO");
            return DbHelperOleDb.Query(strSql.ToString());
        }

        /// <summary>
        /// 根据工号获取人员编号, -1 when no user has the badge number
        /// </summary>
        public int GetUserID(string badgeNumber)
        {
            StringBuilder strSql = new StringBuilder();
            // More than one user can share a badge number; ordering by USERID puts the lowest id
            // in the first row.
            strSql.Append("select USERID from USERINFO where Badgenumber=@Badgenumber order by USERID");
            OleDbParameter[] parameters = {
                    new OleDbParameter("@Badgenumber", OleDbType.VarChar, 20)};
            parameters[0].Value = badgeNumber;
            object id = DbHelperOleDb.GetSingle(strSql.ToString(), parameters);
            // No match gives -1. Convert.ToInt32 accepts whatever numeric type the provider
            // returns for the key.
            return id == null ? -1 : Convert.ToInt32(id);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public UserInfo GetModel(int userId)
        {
            StringBuilder strSql = new StringBuilder();
            // The where clause is on the key, so at most one row is expected; the first one found
            // is used.
            strSql.Append("select " + Fields + " from USERINFO where USERID=@USERID");
            OleDbParameter[] parameters = {
                    new OleDbParameter("@USERID", OleDbType.Integer, 4)};
            parameters[0].Value = userId;
            DataSet ds = DbHelperOleDb.Query(strSql.ToString(), parameters);
            // An unknown id gives null, not an empty model.
            if (ds.Tables[0].Rows.Count > 0)
            {
                return DataRowToModel(ds.Tables[0].Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// 获得数据列表; strWhere is given SQL, empty for all users
        /// </summary>
        public List<UserInfo> GetModelList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select " + Fields + " from USERINFO");
            // Null, empty and whitespace-only conditions all select every user; anything else is
            // appended as SQL text after "where".
            if (!string.IsNullOrEmpty(strWhere) && strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            DataSet ds = DbHelperOleDb.Query(strSql.ToString());
            List<UserInfo> list = new List<UserInfo>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                list.Add(DataRowToModel(row));
            }
            return list;
        }

        /// <summary>
        /// 增加一条数据, answers the new user id (0 when nothing was added)
        /// </summary>
        public int Add(UserInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into USERINFO(");
            // USERID is left out of the column list, so the database supplies it. The table and
            // key column names go to Insert with the statement.
            strSql.Append("Badgenumber,name,cardno,acc_startdate,acc_enddate,AccGroup,password,privilege,TimeZones,DefaultDeptId,Gender)");
            strSql.Append(" values (");
            strSql.Append("@Badgenumber,@name,@cardno,@acc_startdate,@acc_enddate,@AccGroup,@password,@privilege,@TimeZones,@DefaultDeptId,@Gender)");
            return DbHelperOleDb.Insert(strSql.ToString(), "USERINFO", "USERID", GetParameters(model));
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(UserInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update USERINFO set ");
            strSql.Append("Badgenumber=@Badgenumber,");
            strSql.Append("name=@name,");
            strSql.Append("cardno=@cardno,");
            strSql.Append("acc_startdate=@acc_startdate,");
            strSql.Append("acc_enddate=@acc_enddate,");
            strSql.Append("AccGroup=@AccGroup,");
            strSql.Append("password=@password,");
            strSql.Append("privilege=@privilege,");
            strSql.Append("TimeZones=@TimeZones,");
            strSql.Append("DefaultDeptId=@DefaultDeptId,");
            strSql.Append("Gender=@Gender");
            strSql.Append(" where USERID=@USERID");
            // Eleven shared values in SET order are followed by USERID as the twelfth, matching
            // the trailing where clause.
            List<OleDbParameter> parameters = new List<OleDbParameter>(GetParameters(model));
            OleDbParameter id = new OleDbParameter("@USERID", OleDbType.Integer, 4);
            id.Value = model.UserId;
            parameters.Add(id);
            return DbHelperOleDb.ExecuteSql(strSql.ToString(), parameters.ToArray()) > 0;
        }

        /// <summary>
        /// The values of the written columns, in the order Add and Update name them.
        /// </summary>
        private static OleDbParameter[] GetParameters(UserInfo model)
        {
            OleDbParameter[] parameters = {
                    new OleDbParameter("@Badgenumber", OleDbType.VarChar, 20),
                    new OleDbParameter("@name", OleDbType.VarChar, 40),
                    new OleDbParameter("@cardno", OleDbType.VarChar, 20),
                    new OleDbParameter("@acc_startdate", OleDbType.Date, 8),
                    new OleDbParameter("@acc_enddate", OleDbType.Date, 8),
                    new OleDbParameter("@AccGroup", OleDbType.Integer, 4),
                    new OleDbParameter("@password", OleDbType.VarChar, 20),
                    new OleDbParameter("@privilege", OleDbType.Integer, 4),
                    new OleDbParameter("@TimeZones", OleDbType.VarChar, 50),
                    new OleDbParameter("@DefaultDeptId", OleDbType.Integer, 4),
                    new OleDbParameter("@Gender", OleDbType.VarChar, 8)};
            // Text, dates and AccGroup become DBNull when null, which stores SQL NULL. Privilege,
            // TimeZones and DefaultDeptId are assigned with no null mapping.
            parameters[0].Value = (object)model.BadgeNumber ?? DBNull.Value;
            parameters[1].Value = (object)model.Name ?? DBNull.Value;
            parameters[2].Value = (object)model.CardNo ?? DBNull.Value;
            parameters[3].Value = (object)model.AccStartDate ?? DBNull.Value;
            parameters[4].Value = (object)model.AccEndDate ?? DBNull.Value;
            parameters[5].Value = (object)model.AccGroup ?? DBNull.Value;
            parameters[6].Value = (object)model.PassWord ?? DBNull.Value;
            parameters[7].Value = model.Privilege;
            parameters[8].Value = model.TimeZones;
            parameters[9].Value = model.DefaultDeptId;
            parameters[10].Value = (object)model.Gender ?? DBNull.Value;
            return parameters;
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        private static UserInfo DataRowToModel(DataRow row)
        {
            UserInfo model = new UserInfo();
            // The numeric and date columns are tested with ToString() != "", because
            // DBNull.ToString() is "", so a NULL leaves the model's default. The text columns are
            // compared against DBNull directly.
            if (row["USERID"].ToString() != "")
            {
                model.UserId = int.Parse(row["USERID"].ToString());
            }
            if (row["Badgenumber"] != DBNull.Value)
            {
                model.BadgeNumber = row["Badgenumber"].ToString();
            }
            if (row["name"] != DBNull.Value)
            {
                model.Name = row["name"].ToString();
            }
            if (row["cardno"] != DBNull.Value)
            {
                model.CardNo = row["cardno"].ToString();
            }
            if (row["acc_startdate"].ToString() != "")
            {
                // Convert.ToDateTime takes the provider's date value as it is, with no parsing of
                // a formatted string.
                model.AccStartDate = Convert.ToDateTime(row["acc_startdate"]);
            }
            if (row["acc_enddate"].ToString() != "")
            {
                model.AccEndDate = Convert.ToDateTime(row["acc_enddate"]);
            }
            if (row["AccGroup"].ToString() != "")
            {
                model.AccGroup = int.Parse(row["AccGroup"].ToString());
            }
            if (row["password"] != DBNull.Value)
            {
                model.PassWord = row["password"].ToString();
            }
            if (row["privilege"].ToString() != "")
            {
                model.Privilege = int.Parse(row["privilege"].ToString());
            }
            // TimeZones is copied with no check, so a NULL column becomes "" rather than null.
            model.TimeZones = row["TimeZones"].ToString();
            if (row["DefaultDeptId"].ToString() != "")
            {
                model.DefaultDeptId = int.Parse(row["DefaultDeptId"].ToString());
            }
            if (row["Gender"] != DBNull.Value)
            {
                // Gender is the last column in Fields, and because GetModel and GetModelList both
                // select it, it is present on every row mapped here.
                model.Gender = row["Gender"].ToString();
            }
            return model;
        }
    }
}
