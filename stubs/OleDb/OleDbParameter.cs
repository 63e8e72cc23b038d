// Stand-in for System.Data.OleDb.OleDbParameter. OLE DB and the Access (Jet) engine are not
// available on Mono (its OleDbParameter constructor throws), so the value is handed on to SQLite,
// which stores it by the value's own type; the OLE DB type and size are not needed there.
// Compiled into OBMEVAN.Data.OleDbDAL only when not building on Windows.
namespace System.Data.OleDb
{
    internal sealed class OleDbParameter
    {
        public OleDbParameter(string name, OleDbType dataType, int size)
        {
            ParameterName = name;
        }

        public string ParameterName { get; }

        public object Value { get; set; }
    }
}
