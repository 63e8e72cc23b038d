/*
 * Reads access-control data from an OLE DB database through DbHelperOleDb: users, fingerprint
 * templates, time segments, per-user door authorizations and holidays. Each method builds one SQL
 * string, passes it to the helper and returns the DataSet or scalar it gives back. No state is
 * kept between calls, so the methods can be called in any order.
 */
using System;
using System.Text;
using System.Data.OleDb;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.IDAL;
using System.Data;
namespace OBMEVAN.Data.OleDbDAL.DAL
{
   public class UDiskManagementDAL:IUDiskManagement
    {
       public UDiskManagementDAL()
       { }

       /// <summary>
       /// 获取全部人员数据
       /// </summary>
       public DataSet GetUserListAll()
       {
             StringBuilder strSql = new StringBuilder();
                      strSql.Append("select USERID,Badgenumber,name,cardno,acc_startdate,acc_enddate,AccGroup,password,privilege,TimeZones from UserINFO");
            return DbHelperOleDb.Query(strSql.ToString());
        }
       /// <summary>
       /// 依条件查询人员
       /// </summary>
       public DataSet GetUserListByWhere(string where)
       {
           StringBuilder strSql = new StringBuilder();
           strSql.Append("select USERID,Badgenumber,name,cardno,acc_startdate,acc_enddate,AccGroup,password,privilege,TimeZones from UserINFO  ");
           // An empty string skips the filter and returns every user. Null passes this check and
           // becomes an empty pattern below.
           if (where != "")
           {
               // Each single quote is doubled so the text stays inside the quoted LIKE literal;
               // for example O'Neil becomes name like '%O''Neil%'.
               string safeWhere = where == null ? "" : where.Replace("'", "''");
               strSql.Append(" where name like '%" + safeWhere + "%'");
           }
           return DbHelperOleDb.Query(strSql.ToString());
       }
       /// <summary>
       /// 根据工号查询姓名
       /// </summary>
       public string GetUserName(string badgeNumber)
       {
           StringBuilder strSql = new StringBuilder();
           strSql.Append("select name from UserINFO where Badgenumber=@p_Badgenumber ");
      
           // The badge number is bound as a VarChar parameter of length 20 rather than joined into
           // the SQL text.
           OleDbParameter[] parameters = {
					new OleDbParameter("@p_Badgenumber", OleDbType.VarChar,20)};
           parameters[0].Value =badgeNumber;

           // The scalar is cast to string, so a non-null value of any other type throws
           // InvalidCastException.
           return (string)DbHelperOleDb.GetSingle(strSql.ToString(), parameters);
        }
       /// <summary>
       /// 获取指纹数据
       /// </summary>
        public DataSet GetTemplateListALL()
        {
            StringBuilder strSql = new StringBuilder();
            // With the left join, templates whose UserID has no USERINFO row still appear, with a
            // null Badgenumber.
            strSql.Append("select template.USERID, Badgenumber,FingerID,Valid,Template4,Template3,Flag from  template left join  USERINFO on template.UserID=USERINFO.UserID");
            return DbHelperOleDb.Query(strSql.ToString());
        }
       /// <summary>
       /// 获取时间段数据
       /// </summary>
        public DataSet GetTimezoneListALL()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from acc_timeseg");
            return DbHelperOleDb.Query(strSql.ToString());
        }
       /// <summary>
       /// 获取人员门禁授权数据
       /// </summary>
        public DataSet GetCardauthorize(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" select UserInfo.Badgenumber,dg.accdoor_no_exp,leve.level_timeseg_id,dg.accdoor_device_id from  acc_levelset as leve, acc_levelset_emp as emp,UserInfo,acc_levelset_door_group as dg");
            // The id columns are compared through cint, so they match as integers. strWhere is
            // appended directly after the last condition, so a non-empty value must begin with a
            // connective such as " and ".
            strSql.Append(" where  leve.id=dg.acclevelset_id and cint(emp.acclevelset_id) = cint(dg.acclevelset_id) and cint(emp.employee_id)=cint(UserInfo.userid) and cint(leve.id)=cint(dg.acclevelset_id) "+strWhere);
            return DbHelperOleDb.Query(strSql.ToString());

        }
       /// <summary>
        /// 获取门禁节假日数据
       /// </summary>
        public DataSet GetHolidays()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select start_date,end_date,holiday_type,loop_by_year from acc_holidays");
            return DbHelperOleDb.Query(strSql.ToString());
        }




    }
}
