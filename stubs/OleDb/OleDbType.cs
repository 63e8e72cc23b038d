// Stand-in for System.Data.OleDb.OleDbType (the values are OLE DB's). OLE DB and the Access (Jet)
// engine are not available on Mono; the stand-in hands the work on to SQLite, which keeps values
// by their own type. Compiled into OBMEVAN.Data.OleDbDAL only when not building on Windows.
namespace System.Data.OleDb
{
    internal enum OleDbType
    {
        Integer = 3,
        Date = 7,
        Binary = 128,
        VarChar = 200,
    }
}
