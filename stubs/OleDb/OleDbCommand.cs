// Stand-in for System.Data.OleDb.OleDbCommand. OLE DB and the Access (Jet) engine are not
// available on Mono, so this hands the work on to SQLite through Mono.Data.Sqlite. Compiled into
// OBMEVAN.Data.OleDbDAL only when not building on Windows.
// As in OLE DB, parameters fill the SQL's placeholders (? or @name) in order; a parameter whose
// name matches an @name placeholder fills it wherever it stands.
using System.Collections.Generic;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal sealed class OleDbCommand : IDisposable
    {
        readonly string sql;
        readonly OleDbConnection connection;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            sql = cmdText;
            this.connection = connection;
        }

        public List<OleDbParameter> Parameters { get; } = new List<OleDbParameter>();

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = ToSqlite())
                return command.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand command = ToSqlite())
                return command.ExecuteScalar();
        }

        public void Dispose()
        {
        }

        /// <summary>The SQL with every placeholder turned into ?, and the values in placeholder order.</summary>
        internal SqliteCommand ToSqlite()
        {
            SqliteCommand command = new SqliteCommand(connection.Sqlite);
            StringBuilder text = new StringBuilder();
            int position = 0;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'' || c == '"' || c == '[')
                {
                    // A quoted text or name is copied as it is ('' inside one reads as two in a row).
                    int end = sql.IndexOf(c == '[' ? ']' : c, i + 1);
                    if (end < 0)
                        end = sql.Length - 1;
                    text.Append(sql, i, end - i + 1);
                    i = end;
                }
                else if (c == '?' || c == '@')
                {
                    int end = i + 1;
                    while (c == '@' && end < sql.Length && (char.IsLetterOrDigit(sql[end]) || sql[end] == '_'))
                        end++;
                    string name = sql.Substring(i, end - i).TrimStart('@');
                    OleDbParameter parameter = Parameters.Find(p => c == '@' && string.Equals((p.ParameterName ?? "").TrimStart('@'), name, StringComparison.OrdinalIgnoreCase))
                        ?? (position < Parameters.Count ? Parameters[position] : null);
                    if (parameter == null)
                        throw new InvalidOperationException("No value given for parameter " + (position + 1) + " of: " + sql);
                    command.Parameters.Add(new SqliteParameter { Value = parameter.Value ?? DBNull.Value });
                    text.Append('?');
                    position++;
                    i = end - 1;
                }
                else
                    text.Append(c);
            }
            command.CommandText = text.ToString();
            return command;
        }
    }
}
