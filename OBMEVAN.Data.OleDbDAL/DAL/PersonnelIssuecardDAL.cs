/*
 * Deletes one personnel_issuecard row by id. The result is true when at least one row was removed,
 * and false when the id matched nothing.
 */
using System.Data.OleDb;
using System.Text;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.IDAL;
namespace OBMEVAN.Data.OleDbDAL.DAL
{
    public class PersonnelIssuecardDAL : IPersonnelIssuecard
    {
        public PersonnelIssuecardDAL()
        { }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from personnel_issuecard where id=@id");
            OleDbParameter[] parameters = {
                    new OleDbParameter("@id", OleDbType.Integer, 4)};
            parameters[0].Value = id;
            return DbHelperOleDb.ExecuteSql(strSql.ToString(), parameters) > 0;
        }
    }
}
