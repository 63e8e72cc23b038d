/*
 * Maps each kind of record to its data access class and returns a new instance on every call, so
 * no two business objects share one. Only the machines factory gets a connection string from its
 * caller; the others take none here.
 */
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.OleDbDAL.DAL;

namespace OBMEVAN.Data.DAL
{
    /// <summary>
    /// Creates the DALs of a database type. Only "OleDb" has DALs, so every type gets those.
    /// </summary>
    public static class DataAccess
    {
        /// <summary>
        /// The default database type of every factory method, and the same text as the
        /// connection-string name that Program reads.
        /// </summary>
        public const string OleDb = "OleDb";

        public static IUDiskManagement CreateUDiskManagement(string dataBaseType = OleDb)
        {
            return new UDiskManagementDAL();
        }

        public static IUserInfo CreateUserInfo(string dataBaseType = OleDb)
        {
            return new UserInfoDAL();
        }

        public static ITemplate CreateTemplate(string dataBaseType = OleDb)
        {
            return new TemplateDAL();
        }

        public static IAccTimeseg CreateAccTimeseg(string dataBaseType = OleDb)
        {
            return new AccTimesegDAL();
        }

        public static IAccHolidays CreateAccHolidays(string dataBaseType = OleDb)
        {
            return new AccHolidaysDAL();
        }

        public static IStructDescription CreateStructDescription(string dataBaseType = OleDb)
        {
            return new StructDescriptionDAL();
        }

        public static IAccLevelsetEmp CreateAccLevelsetEmp(string dataBaseType = OleDb)
        {
            return new AccLevelsetEmpDAL();
        }

        public static IAccLevelsetDoorGroup CreateAccLevelsetDoorGroup(string dataBaseType = OleDb)
        {
            return new AccLevelsetDoorGroupDAL();
        }

        public static IPersonnelIssuecard CreatePersonnelIssuecard(string dataBaseType = OleDb)
        {
            return new PersonnelIssuecardDAL();
        }

        /// <summary>
        /// The only factory that takes a connection string; MachinesBll passes its own constructor
        /// argument straight through to MachinesDAL.
        /// </summary>
        public static IMachines CreateMachines(string connectionString, string dataBaseType = OleDb)
        {
            return new MachinesDAL(connectionString);
        }
    }
}
