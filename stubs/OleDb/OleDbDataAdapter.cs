// Stand-in for System.Data.OleDb.OleDbDataAdapter. OLE DB and the Access (Jet) engine are not
// available on Mono, so this hands the work on to SQLite through Mono.Data.Sqlite. Compiled into
// OBMEVAN.Data.OleDbDAL only when not building on Windows. Column types follow the declared SQLite
// types, so DATETIME columns fill as DateTime and BLOB columns as byte[].
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal sealed class OleDbDataAdapter
    {
        readonly OleDbCommand selectCommand;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        public int Fill(DataSet dataSet)
        {
            using (SqliteCommand command = selectCommand.ToSqlite())
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(command))
                return adapter.Fill(dataSet);
        }
    }
}
