using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;

namespace OBMEVAN.Data.DBUtility
{
    /// <summary>
    /// Runs SQL on the OLE DB (Access) database, one connection per call.
    /// The members that take parameters are internal: only the DALs of this assembly use them,
    /// and off Windows OleDbParameter is the assembly's own internal stand-in.
    /// </summary>
    public static class DbHelperOleDb
    {
        /// <summary>From the program's configuration ("OleDb"); a program or test may set it.</summary>
        public static string connectionString = ConfigurationManager.ConnectionStrings["OleDb"]?.ConnectionString;

        public static DataSet Query(string sql)
        {
            return Query(sql, new OleDbParameter[0]);
        }

        internal static DataSet Query(string sql, params OleDbParameter[] parameters)
        {
            using (OleDbConnection connection = new OleDbConnection(connectionString))
            using (OleDbCommand command = Prepare(connection, sql, parameters))
            {
                DataSet ds = new DataSet();
                new OleDbDataAdapter(command).Fill(ds);
                return ds;
            }
        }

        /// <summary>The rows affected.</summary>
        internal static int ExecuteSql(string sql, params OleDbParameter[] parameters)
        {
            using (OleDbConnection connection = new OleDbConnection(connectionString))
            using (OleDbCommand command = Prepare(connection, sql, parameters))
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs an insert and answers the new row's id, the largest idColumn of table (0 when
        /// nothing was added).
        /// </summary>
        internal static int Insert(string sql, string table, string idColumn, params OleDbParameter[] parameters)
        {
            if (ExecuteSql(sql, parameters) <= 0)
            {
                return 0;
            }
            object id = GetSingle("select max(" + idColumn + ") from " + table);
            return id == null ? 0 : Convert.ToInt32(id);
        }

        /// <summary>The first column of the first row, or null when there is no row or it is empty.</summary>
        internal static object GetSingle(string sql, params OleDbParameter[] parameters)
        {
            using (OleDbConnection connection = new OleDbConnection(connectionString))
            using (OleDbCommand command = Prepare(connection, sql, parameters))
            {
                object value = command.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        /// <summary>Whether the count the SQL selects is above zero.</summary>
        internal static bool Exists(string sql, params OleDbParameter[] parameters)
        {
            object value = GetSingle(sql, parameters);
            return value != null && Convert.ToInt64(value) > 0;
        }

        static OleDbCommand Prepare(OleDbConnection connection, string sql, OleDbParameter[] parameters)
        {
            connection.Open();
            OleDbCommand command = new OleDbCommand(sql, connection);
            if (parameters != null)
                foreach (OleDbParameter parameter in parameters)
                    command.Parameters.Add(parameter);
            return command;
        }
    }
}
