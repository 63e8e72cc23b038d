// Stand-in for System.Data.OleDb.OleDbConnection. OLE DB and the Access (Jet) engine are not
// available on Mono (its OleDb classes throw NotImplementedException), so this hands the work on
// to SQLite through Mono.Data.Sqlite. Compiled into OBMEVAN.Data.OleDbDAL only when not building
// on Windows.
// The connection string's Data Source is the database file (relative: beside the program); a
// missing file is created from the schema.sql that ships beside this assembly. Access's cint()
// is registered as an SQLite function.
using System.Data.Common;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal sealed class OleDbConnection : IDisposable
    {
        static OleDbConnection()
        {
            SqliteFunction.RegisterFunction(typeof(CInt));
        }

        readonly string file;
        internal readonly SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            if (!builder.TryGetValue("Data Source", out object source))
                throw new InvalidOperationException("The OLE DB connection string names no Data Source.");
            file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, source.ToString().Replace('\\', Path.DirectorySeparatorChar));
            Sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file }.ConnectionString);
        }

        public void Open()
        {
            bool create = !File.Exists(file);
            Sqlite.Open();
            if (create)
                CreateSchema();
        }

        public void Close()
        {
            Sqlite.Close();
        }

        public void Dispose()
        {
            Sqlite.Dispose();
        }

        void CreateSchema()
        {
            string dir = Path.GetDirectoryName(new Uri(typeof(OleDbConnection).Assembly.CodeBase).LocalPath);
            try
            {
                using (SqliteTransaction transaction = Sqlite.BeginTransaction())
                using (SqliteCommand command = new SqliteCommand(File.ReadAllText(Path.Combine(dir, "schema.sql")), Sqlite, transaction))
                {
                    command.ExecuteNonQuery();
                    transaction.Commit();
                }
            }
            catch
            {
                Sqlite.Close();
                File.Delete(file);
                throw;
            }
        }

        /// <summary>Access's CInt: the value rounded half to even, as an integer; Null stays Null.</summary>
        [SqliteFunction(Name = "cint", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class CInt : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] == null || args[0] is DBNull)
                    return DBNull.Value;
                return (int)Math.Round(Convert.ToDouble(args[0], CultureInfo.InvariantCulture), MidpointRounding.ToEven);
            }
        }
    }
}
