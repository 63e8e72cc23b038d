/*
 * Checks for, inserts and updates acc_timeseg rows, each holding a name, 60 time columns and an
 * id. A static list of column names is built once and drives both the SQL text and the parameter
 * array. Parameter values are read from the AccTimeseg properties of the same names by reflection.
 * Both statements place id last, so one parameter order serves Add and Update alike.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Text;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
namespace OBMEVAN.Data.OleDbDAL.DAL
{
    public class AccTimesegDAL : IAccTimeseg
    {
        /// <summary>
        /// The 60 time columns, named as the AccTimeseg properties: each day and holiday type
        /// with start1, end1, start2, end2, start3, end3.
        /// </summary>
        private static readonly string[] TimeFields = GetTimeFields();

        public AccTimesegDAL()
        { }

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from acc_timeseg where id=@id");
            OleDbParameter[] parameters = {
                    new OleDbParameter("@id", OleDbType.Integer, 4)};
            parameters[0].Value = id;
            // count(1) on the key answers whether a row with this id already exists, which Add
            // does not check.
            return DbHelperOleDb.Exists(strSql.ToString(), parameters);
        }

        /// <summary>
        /// 增加一条数据, with the id the model gives
        /// </summary>
        public bool Add(AccTimeseg model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into acc_timeseg(");
            // This yields columns timeseg_name,sunday_start1,sunday_end1,…,holidaytype3_end3,id.
            // id comes last so that GetParameters' order, which ends with id, lines up here just
            // as it does with Update's where clause.
            strSql.Append("timeseg_name," + string.Join(",", TimeFields) + ",id)");
            strSql.Append(" values (");
            strSql.Append("@timeseg_name,@" + string.Join(",@", TimeFields) + ",@id)");
            // The id is written from the model, not generated, so inserting an id that already
            // exists depends on the table's key constraint.
            return DbHelperOleDb.ExecuteSql(strSql.ToString(), GetParameters(model)) > 0;
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(AccTimeseg model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update acc_timeseg set ");
            strSql.Append("timeseg_name=@timeseg_name");
            foreach (string field in TimeFields)
            {
                // This appends one assignment per time column, 60 in all, in the same order
                // GetParameters adds their values.
                strSql.Append("," + field + "=@" + field);
            }
            strSql.Append(" where id=@id");
            return DbHelperOleDb.ExecuteSql(strSql.ToString(), GetParameters(model)) > 0;
        }

        /// <summary>
        /// timeseg_name, the time columns, then id: the order Add and Update name them.
        /// </summary>
        private static OleDbParameter[] GetParameters(AccTimeseg model)
        {
            List<OleDbParameter> parameters = new List<OleDbParameter>();
            OleDbParameter parameter = new OleDbParameter("@timeseg_name", OleDbType.VarChar, 50);
            parameter.Value = (object)model.timeseg_name ?? DBNull.Value;
            parameters.Add(parameter);
            foreach (string field in TimeFields)
            {
                parameter = new OleDbParameter("@" + field, OleDbType.Date, 8);
                // GetProperty is case-sensitive, so each column name must match an AccTimeseg
                // property exactly. A null time is sent as DBNull.
                parameter.Value = typeof(AccTimeseg).GetProperty(field).GetValue(model, null) ?? DBNull.Value;
                parameters.Add(parameter);
            }
            parameter = new OleDbParameter("@id", OleDbType.Integer, 4);
            parameter.Value = model.id;
            parameters.Add(parameter);
            return parameters.ToArray();
        }

        private static string[] GetTimeFields()
        {
            string[] days = { "sunday", "monday", "tuesday", "wednesday", "thursday", "friday", "saturday", "holidaytype1", "holidaytype2", "holidaytype3" };
            List<string> fields = new List<string>();
            foreach (string day in days)
            {
                // Each day contributes six names in the order start1, end1, start2, end2, start3,
                // end3. Ten days and holiday types give 60 names, sunday_start1 first and
                // holidaytype3_end3 last.
                for (int i = 1; i <= 3; i++)
                {
                    fields.Add(day + "_start" + i);
                    fields.Add(day + "_end" + i);
                }
            }
            return fields.ToArray();
        }
    }
}
