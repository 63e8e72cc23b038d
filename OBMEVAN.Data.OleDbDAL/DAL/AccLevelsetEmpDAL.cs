/*
 * Adds rows to acc_levelset_emp, linking a level set to an employee. The new row's id is answered,
 * or 0 when nothing was added.
 */
using System;
using System.Data.OleDb;
using System.Text;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
namespace OBMEVAN.Data.OleDbDAL.DAL
{
    public class AccLevelsetEmpDAL : IAccLevelsetEmp
    {
        public AccLevelsetEmpDAL()
        { }

        /// <summary>
        /// 增加一条数据, answers the new id (0 when nothing was added)
        /// </summary>
        public int Add(AccLevelsetEmp model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into acc_levelset_emp(acclevelset_id,employee_id)");
            strSql.Append(" values (@acclevelset_id,@employee_id)");
            OleDbParameter[] parameters = {
                    new OleDbParameter("@acclevelset_id", OleDbType.Integer, 4),
                    new OleDbParameter("@employee_id", OleDbType.Integer, 4)};
            // The values are assigned in the column-list order acclevelset_id, employee_id,
            // because OLE DB binds them by position.
            parameters[0].Value = model.acclevelset_id;
            parameters[1].Value = model.employee_id;
            return DbHelperOleDb.Insert(strSql.ToString(), "acc_levelset_emp", "id", parameters);
        }
    }
}
