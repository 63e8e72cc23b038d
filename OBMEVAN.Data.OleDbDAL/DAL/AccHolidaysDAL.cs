/*
 * Reads, updates and adds acc_holidays rows through DbHelperOleDb using parameterised SQL. Add and
 * Update share one parameter builder. OLE DB binds parameters by position rather than by name, so
 * the order of the @ placeholders in each statement must match the array order. Update therefore
 * appends the id parameter after the six shared ones, matching its trailing where clause.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
namespace OBMEVAN.Data.OleDbDAL.DAL
{
    public class AccHolidaysDAL : IAccHolidays
    {
        public AccHolidaysDAL()
        { }

        /// <summary>
        /// 获取该类型的节假日
        /// </summary>
        public DataSet GetList(int holidayType)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select id,holiday_name,holiday_type,start_date,end_date,loop_by_year,create_operator from acc_holidays where holiday_type=@holiday_type order by id");
            OleDbParameter[] parameters = {
                    new OleDbParameter("@holiday_type", OleDbType.Integer, 4)};
            // Only holidays of exactly this type are returned, in ascending id order; an unknown
            // type gives an empty table, not null.
            parameters[0].Value = holidayType;
            return DbHelperOleDb.Query(strSql.ToString(), parameters);
        }

        /// <summary>
        /// 更新一条数据, true when a row changed
        /// </summary>
        public bool Update(AccHolidays model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update acc_holidays set ");
            strSql.Append("holiday_name=@holiday_name,");
            strSql.Append("holiday_type=@holiday_type,");
            strSql.Append("start_date=@start_date,");
            strSql.Append("end_date=@end_date,");
            strSql.Append("loop_by_year=@loop_by_year,");
            strSql.Append("create_operator=@create_operator");
            strSql.Append(" where id=@id");
            // Update needs seven parameters: the six written columns in their SQL order, followed
            // by id for the where clause.
            OleDbParameter[] values = GetParameters(model);
            OleDbParameter[] parameters = new OleDbParameter[values.Length + 1];
            values.CopyTo(parameters, 0);
            parameters[values.Length] = new OleDbParameter("@id", OleDbType.Integer, 4);
            // model.id is text here, so a value that is not a whole number makes int.Parse throw a
            // FormatException before any SQL runs.
            parameters[values.Length].Value = int.Parse(model.id);
            // An id that matches no row affects zero rows and returns false rather than throwing.
            return DbHelperOleDb.ExecuteSql(strSql.ToString(), parameters) > 0;
        }

        /// <summary>
        /// 增加一条数据, answers the new id (0 when nothing was added)
        /// </summary>
        public int Add(AccHolidays model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into acc_holidays(");
            strSql.Append("holiday_name,holiday_type,start_date,end_date,loop_by_year,create_operator)");
            strSql.Append(" values (");
            strSql.Append("@holiday_name,@holiday_type,@start_date,@end_date,@loop_by_year,@create_operator)");
            // The insert names no id column, so the database supplies the key. The table and key
            // column names are passed to Insert with the statement.
            return DbHelperOleDb.Insert(strSql.ToString(), "acc_holidays", "id", GetParameters(model));
        }

        /// <summary>
        /// The values of the written columns, in the order Add and Update name them.
        /// </summary>
        private static OleDbParameter[] GetParameters(AccHolidays model)
        {
            OleDbParameter[] parameters = {
                    new OleDbParameter("@holiday_name", OleDbType.VarChar, 50),
                    new OleDbParameter("@holiday_type", OleDbType.Integer, 4),
                    new OleDbParameter("@start_date", OleDbType.Date, 8),
                    new OleDbParameter("@end_date", OleDbType.Date, 8),
                    new OleDbParameter("@loop_by_year", OleDbType.Integer, 4),
                    new OleDbParameter("@create_operator", OleDbType.VarChar, 50)};
            // A null name, date or operator is sent as DBNull, which stores SQL NULL. holiday_type
            // and loop_by_year are assigned as they are.
            parameters[0].Value = (object)model.holiday_name ?? DBNull.Value;
            parameters[1].Value = model.holiday_type;
            parameters[2].Value = (object)model.start_date ?? DBNull.Value;
            parameters[3].Value = (object)model.end_date ?? DBNull.Value;
            parameters[4].Value = model.loop_by_year;
            parameters[5].Value = (object)model.create_operator ?? DBNull.Value;
            return parameters;
        }
    }
}
