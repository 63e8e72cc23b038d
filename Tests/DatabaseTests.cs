/*
 * Runs the read queries of UDiskManagementDAL and LevelDataClassDal against a database seeded once
 * per test class. SeededDatabase's base constructor points DbHelperOleDb at a fresh file before
 * its own inserts run. Each test's constructor points it there again, because the connection
 * string is static and another class of the collection may have replaced it. The seed holds three
 * users, one template, one time segment, one holiday and two access levels; the card-authorization
 * and level queries join the levels' doors back to the users.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.OleDbDAL;
using OBMEVAN.Data.OleDbDAL.DAL;
using Xunit;
using static OBMEVAN.Tests.FormFixture;

namespace OBMEVAN.Tests
{
    /// <summary>
    /// The database reads of OBMEVAN.Data.OleDbDAL on a temporary database file. DbHelperOleDb's connection string
    /// is static: test classes that use the database share the "Database" collection, so they
    /// never run at the same time.
    /// </summary>
    [Collection("Database")]
    public class DatabaseTests : IClassFixture<DatabaseTests.SeededDatabase>
    {
        /// <summary>
        /// Ann's access window is kept in fields so the asserts compare the dates read back with
        /// exactly what was inserted.
        /// </summary>
        static readonly DateTime AnnStart = new DateTime(2024, 1, 1, 8, 0, 0);
        static readonly DateTime AnnEnd = new DateTime(2024, 12, 31, 18, 0, 0);

        public sealed class SeededDatabase : TempDatabase
        {
            public SeededDatabase()
            {
                string user = "insert into USERINFO (USERID, Badgenumber, name, cardno, acc_startdate, acc_enddate, AccGroup, password, privilege, TimeZones) values (?,?,?,?,?,?,?,?,?,?)";
                Exec(user, 1, "101", "Ann", "5001", AnnStart, AnnEnd, 1, "pw1", 0, "1");
                // O'Brien has a quote in the name, DBNull start and end dates and privilege 14,
                // and later tests read each of these back.
                Exec(user, 2, "102", "O'Brien", "5002", DBNull.Value, DBNull.Value, 2, "", 14, "1");
                // Bob gets no access level below, so he appears in the user lists but not in the
                // card-authorization or level query.
                Exec(user, 3, "103", "Bob", "5003", DBNull.Value, DBNull.Value, 1, "", 0, "1");
                Exec("insert into template (USERID, FingerID, Valid, Flag, Template3, Template4) values (?,?,?,?,?,?)",
                    1, 6, 1, 1, new byte[] { 1, 2, 3 }, new byte[] { 4, 5 });
                // These time-of-day values sit on 1899-12-30, the zero day of OLE Automation
                // dates, so only their time part carries meaning.
                Exec("insert into acc_timeseg (id, timeseg_name, sunday_start1, sunday_end1) values (?,?,?,?)",
                    1, "Office hours", new DateTime(1899, 12, 30, 8, 0, 0), new DateTime(1899, 12, 30, 17, 30, 0));
                Exec("insert into acc_holidays (holiday_name, holiday_type, start_date, end_date, loop_by_year, create_operator) values (?,?,?,?,?,?)",
                    "New Year", 1, new DateTime(2024, 1, 1), new DateTime(2024, 1, 2), 2, "admin");
                Exec("insert into acc_levelset (id, level_name, level_timeseg_id) values (?,?,?)", 1, "Front", 1);
                Exec("insert into acc_levelset (id, level_name, level_timeseg_id) values (?,?,?)", 2, "Back", 1);
                Exec("insert into acc_levelset_emp (acclevelset_id, employee_id) values (?,?)", 1, 1);
                Exec("insert into acc_levelset_emp (acclevelset_id, employee_id) values (?,?)", 2, 2);
                // Level 1 (Ann) opens doors 1 and 2 on devices 10 and 20, and level 2 (O'Brien)
                // opens door 4 on device 20; the theory below filters these three rows by device.
                string door = "insert into acc_levelset_door_group (acclevelset_id, accdoor_no_exp, accdoor_device_id) values (?,?,?)";
                Exec(door, 1, 1, 10);
                Exec(door, 1, 2, 20);
                Exec(door, 2, 4, 20);
            }
        }

        readonly UDiskManagementDAL dal = new UDiskManagementDAL();

        public DatabaseTests(SeededDatabase db)
        {
            // This is set before every test, not only when the fixture is built, because the
            // shared static value may point at another class's database.
            DbHelperOleDb.connectionString = db.ConnectionString;
        }

        /// <summary>
        /// Flattens the first table of a result into an array so the tests can use LINQ on its
        /// rows.
        /// </summary>
        static DataRow[] Rows(DataSet ds)
        {
            return ds.Tables[0].Rows.Cast<DataRow>().ToArray();
        }

        [Fact]
        public void GetUserListAll_ReturnsEveryUserWithTheColumnsTheWindowReads()
        {
            DataTable users = dal.GetUserListAll().Tables[0];

            foreach (string column in new[] { "USERID", "Badgenumber", "name", "cardno", "acc_startdate", "acc_enddate", "AccGroup", "password", "privilege", "TimeZones" })
                Assert.True(users.Columns.Contains(column), column);
            // The badges are sorted before comparing because the query's row order is not
            // asserted.
            Assert.Equal(new[] { "101", "102", "103" }, Rows(users.DataSet).Select(r => r["Badgenumber"].ToString()).OrderBy(b => b));
            DataRow ann = users.Select("Badgenumber = '101'")[0];
            Assert.Equal(AnnStart, (DateTime)ann["acc_startdate"]);
            Assert.Equal(AnnEnd, (DateTime)ann["acc_enddate"]);
            Assert.Equal("5001", ann["cardno"].ToString());
            // A DBNull date reads back as an empty string through ToString.
            Assert.Equal("", users.Select("Badgenumber = '102'")[0]["acc_startdate"].ToString());
        }

        [Fact]
        public void GetUserListByWhere_FindsANameHoldingAQuote_AndAllForAnEmptyFilter()
        {
            // A partial name holding a single quote must still match exactly one user, O'Brien.
            DataRow found = Assert.Single(Rows(dal.GetUserListByWhere("O'Bri")));
            Assert.Equal("102", found["Badgenumber"].ToString());
            Assert.Equal("14", found["privilege"].ToString());

            Assert.Equal(3, Rows(dal.GetUserListByWhere("")).Length);
        }

        [Fact]
        public void GetUserName_FindsTheBadgeThroughItsParameter_AndNullForAnUnknownOne()
        {
            Assert.Equal("O'Brien", dal.GetUserName("102"));
            Assert.Null(dal.GetUserName("999"));
        }

        [Fact]
        public void TemplatesTimeSegmentsAndHolidays_ComeBackWithBlobsAndDates()
        {
            DataRow template = Assert.Single(Rows(dal.GetTemplateListALL()));
            Assert.Equal("101", template["Badgenumber"].ToString());
            Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])template["Template3"]);
            Assert.Equal(new byte[] { 4, 5 }, (byte[])template["Template4"]);
            Assert.Equal(6, Convert.ToInt32(template["FingerID"]));
            Assert.Equal(1, Convert.ToInt32(template["Valid"]));

            DataRow segment = Assert.Single(Rows(dal.GetTimezoneListALL()));
            Assert.Equal("1", segment["id"].ToString());
            Assert.Equal(new DateTime(1899, 12, 30, 17, 30, 0), (DateTime)segment["sunday_end1"]);
            // Ten day kinds times three slots make 30 start/end pairs, or 60 columns, and each
            // must exist even where the seed left it empty.
            foreach (string day in new[] { "sunday", "monday", "tuesday", "wednesday", "thursday", "friday", "saturday", "holidaytype1", "holidaytype2", "holidaytype3" })
                for (int n = 1; n <= 3; n++)
                    Assert.True(segment.Table.Columns.Contains(day + "_start" + n) && segment.Table.Columns.Contains(day + "_end" + n), day + n);

            DataRow holiday = Assert.Single(Rows(dal.GetHolidays()));
            Assert.Equal(new DateTime(2024, 1, 1), (DateTime)holiday["start_date"]);
            Assert.Equal(new DateTime(2024, 1, 2), (DateTime)holiday["end_date"]);
            Assert.Equal("1", holiday["holiday_type"].ToString());
            Assert.Equal("2", holiday["loop_by_year"].ToString());
        }

        [Theory]
        [InlineData("and dg.accdoor_device_id = 10", "101 door 1 dev 10")]
        [InlineData("and dg.accdoor_device_id = 20", "101 door 2 dev 20, 102 door 4 dev 20")]
        [InlineData("", "101 door 1 dev 10, 101 door 2 dev 20, 102 door 4 dev 20")]
        public void GetCardauthorize_JoinsLevelsDoorsAndUsers_ForTheDevice(string condition, string expected)
        {
            // The condition is passed as an SQL fragment beginning with 'and'; device 10 yields
            // one row, device 20 two, and the empty condition all three.
            DataRow[] rows = Rows(dal.GetCardauthorize(condition));

            Assert.Equal(expected, string.Join(", ", rows
                .Select(r => r["Badgenumber"] + " door " + r["accdoor_no_exp"] + " dev " + r["accdoor_device_id"]).OrderBy(s => s)));
            // Both levels use time segment 1, so every joined row carries it.
            Assert.All(rows, r => Assert.Equal("1", r["level_timeseg_id"].ToString()));
        }

        [Fact]
        public void LevelGetList_ListsEachMemberWithItsLevelAndTimeSegment()
        {
            // Bob has no level, so two rows come back, each joining the user, level and time
            // segment names.
            DataRow[] rows = Rows(new LevelDataClassDal().GetList());

            Assert.Equal(new[] { "101 Ann Front Office hours", "102 O'Brien Back Office hours" },
                rows.Select(r => r["Badgenumber"] + " " + r["Name"] + " " + r["level_name"] + " " + r["timeseg_name"]).OrderBy(s => s));
        }
    }
}
