/*
 * Drives the business-layer classes against a temporary OLE DB database. Each test writes through
 * a Bll, then reads back through that Bll, the raw DataSets and UDiskManagement's export queries.
 * xUnit shares one TempDatabase across the class and runs the classes of the "Database" collection
 * one at a time, so the static connection string set in the constructor is not switched by another
 * class mid-test. Rows persist between tests, so each test uses its own badge numbers and ids. The
 * last test writes U-disk .dat files to a temporary folder instead of the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using OBMEVAN.Data;
using OBMEVAN.Data.BLL;
using OBMEVAN.Data.BLL.UDisk;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.Model;
using OBMEVAN.Data.Model.StdUDiskModel;
using Xunit;
using static OBMEVAN.Tests.FormFixture;

namespace OBMEVAN.Tests
{
    /// <summary>
    /// The business layer as the window calls it, on a temporary database: factory, DAL and SQL.
    /// </summary>
    [Collection("Database")]
    public class BllTests : IClassFixture<TempDatabase>
    {
        readonly TempDatabase db;

        public BllTests(TempDatabase db)
        {
            this.db = db;
            // DbHelperOleDb reads this static field on every call, so setting it before each test
            // body sends its queries to the fixture's database.
            DbHelperOleDb.connectionString = db.ConnectionString;
        }

        /// <summary>
        /// Flattens the first table of a query's DataSet so the tests can use LINQ's Single and
        /// Contains on its rows.
        /// </summary>
        static DataRow[] Rows(DataSet ds)
        {
            return ds.Tables[0].Rows.Cast<DataRow>().ToArray();
        }

        [Fact]
        public void UserInfo_AddedFoundByBadge_UpdatedAndReadBackWithDatesAndGroup()
        {
            // The cast picks the constructor that takes an IApplication; other tests pass the
            // "OleDb" name instead.
            UserInfoBll bll = new UserInfoBll((OBMEVAN.Framework.IApplication)null);
            UserInfo user = new UserInfo
            {
                BadgeNumber = "201", Name = "Ann", CardNo = "5001", PassWord = "pw", Privilege = 14, TimeZones = "1,0,0,1",
                AccGroup = 3, AccStartDate = new DateTime(2024, 1, 1), AccEndDate = new DateTime(2024, 12, 31), DefaultDeptId = 1, Gender = "M"
            };
            bll.Add(user);
            int id = bll.GetUserID("201");
            Assert.True(id > 0);

            UserInfo stored = bll.GetModel(id);
            // Joining the scalar fields into one string checks them all in one assertion;
            // Privilege 14, AccGroup 3 and DefaultDeptId 1 appear as plain numbers.
            Assert.Equal("201 Ann 5001 pw 14 1,0,0,1 3 1 M", string.Join(" ", stored.BadgeNumber, stored.Name, stored.CardNo, stored.PassWord,
                stored.Privilege, stored.TimeZones, stored.AccGroup, stored.DefaultDeptId, stored.Gender));
            Assert.Equal(new DateTime(2024, 12, 31), stored.AccEndDate);

            stored.AccStartDate = new DateTime(2025, 2, 3);
            // Clearing the end date checks that a null date is stored as an empty column and read
            // back as null rather than as a default date.
            stored.AccEndDate = null;
            stored.AccGroup = 5;
            Assert.True(bll.Update(stored));
            UserInfo updated = bll.GetModel(id);
            Assert.Equal(new DateTime(2025, 2, 3), updated.AccStartDate);
            Assert.Null(updated.AccEndDate);
            Assert.Equal(5, updated.AccGroup);
            Assert.Equal("Ann M", updated.Name + " " + updated.Gender);

            // The window's reads: the user grid, the name search and the attendance import.
            DataRow row = Rows(bll.GetAllList()).Single(r => r["Badgenumber"].ToString() == "201");
            // Raw rows keep the database's column names, such as Badgenumber, acc_startdate and
            // USERID, which differ in case and form from the model's properties.
            Assert.Equal(new DateTime(2025, 2, 3), (DateTime)row["acc_startdate"]);
            // The cleared end date is DBNull in the raw row, and DBNull's ToString gives the empty
            // string.
            Assert.Equal("", row["acc_enddate"].ToString());
            Assert.Equal("5 pw 14 1,0,0,1", string.Join(" ", row["AccGroup"], row["password"], row["privilege"], row["TimeZones"]));
            Assert.Equal(id.ToString(), row["USERID"].ToString());
            // The name search is expected to find Ann from the fragment "An".
            Assert.Contains(Rows(new UDiskManagement(null).GetUserListByWhere("An")), r => r["Badgenumber"].ToString() == "201");
            // An empty where clause is expected to list every user.
            Assert.Contains(new UserInfoBll("OleDb").GetModelList(""), u => u.BadgeNumber == "201" && u.Name == "Ann");
            // The filter is SQL text; its single match must carry the id that GetUserID returned.
            Assert.Equal(id, Assert.Single(bll.GetModelList("Badgenumber = '201'")).UserId);
        }

        [Fact]
        public void UserInfo_UnknownBadge_GivesMinusOne()
        {
            // An unknown badge gives -1, not 0, so callers can tell a missing user by the negative
            // id.
            Assert.Equal(-1, new UserInfoBll("OleDb").GetUserID("no-such-badge"));
        }

        [Fact]
        public void Templates_AddedListedForTheirUserOnly_AndUpdated()
        {
            UserInfoBll users = new UserInfoBll("OleDb");
            // Add answers the new user's id, which the templates below use as their USERID.
            int owner = users.Add(new UserInfo { BadgeNumber = "301", Name = "Owner" });
            int other = users.Add(new UserInfo { BadgeNumber = "302", Name = "Other" });
            TemplateBll bll = new TemplateBll(null);
            bll.Add(new Template { USERID = owner, FINGERID = 0, Valid = 1, Flag = 3, TEMPLATE3 = new byte[] { 1, 2 }, TEMPLATE4 = new byte[] { 3 } });
            bll.Add(new Template { USERID = owner, FINGERID = 6, Valid = 1, TEMPLATE4 = new byte[] { 9 } });
            bll.Add(new Template { USERID = other, FINGERID = 0, Valid = 1, TEMPLATE3 = new byte[] { 7 } });

            // The user id is passed as text. The list is expected in finger order, 0 then 6, and
            // without the other user's template.
            List<Template> list = bll.GetModelList(owner.ToString());
            Assert.Equal(new[] { 0, 6 }, list.Select(t => t.FINGERID));
            Assert.All(list, t => Assert.Equal(owner, t.USERID));
            Template first = list[0];
            Assert.True(first.TEMPLATEID > 0);
            Assert.Equal("1 3", first.Valid + " " + first.Flag);
            Assert.Equal(new byte[] { 1, 2 }, first.TEMPLATE3);
            // The second template was added with only TEMPLATE4, so its TEMPLATE3 reads back as
            // null.
            Assert.Null(list[1].TEMPLATE3);

            // As the window does: a new 10.0 template keeps the stored 9.0 one.
            Template fp10 = new Template { TEMPLATEID = first.TEMPLATEID, USERID = owner, FINGERID = 0, Valid = 0, Flag = 1, TEMPLATE4 = new byte[] { 4, 5 }, TEMPLATE3 = first.TEMPLATE3 };
            Assert.True(bll.Update(fp10));
            Template stored = bll.GetModelList(owner.ToString()).Single(t => t.FINGERID == 0);
            // TEMPLATE3 must still hold the bytes copied from first, while TEMPLATE4, Valid and
            // Flag hold the new values.
            Assert.Equal(new byte[] { 1, 2 }, stored.TEMPLATE3);
            Assert.Equal(new byte[] { 4, 5 }, stored.TEMPLATE4);
            Assert.Equal("0 1", stored.Valid + " " + stored.Flag);
            // The export query joins each template to its user's badge, so the row carries
            // Badgenumber beside Template4.
            Assert.Contains(Rows(new UDiskManagement(null).GetTemplateListALL()),
                r => r["Badgenumber"].ToString() == "301" && ((byte[])r["Template4"]).SequenceEqual(new byte[] { 4, 5 }));
        }

        /// <summary>
        /// Ten day kinds, three segments each, and a start and an end for each segment give the
        /// sixty time columns of a time segment.
        /// </summary>
        static readonly string[] Days = { "sunday", "monday", "tuesday", "wednesday", "thursday", "friday", "saturday", "holidaytype1", "holidaytype2", "holidaytype3" };

        static IEnumerable<string> TimeFields()
        {
            // The order is day, then segment, then start before end: sunday_start1, sunday_end1,
            // sunday_start2, and so on up to holidaytype3_end3.
            return Days.SelectMany(d => Enumerable.Range(1, 3).SelectMany(n => new[] { d + "_start" + n, d + "_end" + n }));
        }

        /// <summary>
        /// Gives each of the sixty fields its own time, the given minutes plus the field's index
        /// past midnight of a fixed day. With minutes 60, sunday_start1 is 01:00, sunday_end1 is
        /// 01:01 and holidaytype3_end3 (index 59) is 01:59.
        /// </summary>
        static AccTimeseg Segment(int id, int minutes)
        {
            AccTimeseg model = new AccTimeseg { id = id, timeseg_name = "seg" + id };
            int i = 0;
            foreach (string field in TimeFields())
                typeof(AccTimeseg).GetProperty(field).SetValue(model, (DateTime?)new DateTime(2024, 1, 1).AddMinutes(minutes + i++));
            return model;
        }

        static void AssertStoredTimes(int id, int minutes)
        {
            // Reads the segment back through the export query and compares all sixty columns, in
            // TimeFields order, with the times Segment wrote for the same minutes.
            DataRow row = Rows(new UDiskManagement(null).GetTimezoneListALL()).Single(r => r["id"].ToString() == id.ToString());
            Assert.Equal(TimeFields().Select((f, i) => new DateTime(2024, 1, 1).AddMinutes(minutes + i)), TimeFields().Select(f => (DateTime)row[f]));
        }

        [Fact]
        public void TimeSegment_AddedFoundByExists_UpdatedWithAllSixtyTimes()
        {
            AccTimesegBll bll = new AccTimesegBll(null);
            // Checking that id 7 is free first means a true Exists after Add comes from this Add.
            Assert.False(bll.Exists(7));
            Assert.True(bll.Add(Segment(7, 60)));
            Assert.True(bll.Exists(7));
            AssertStoredTimes(7, 60);

            // With minutes 500 the times run from 08:20 (index 0) to 09:19 (index 59). None of
            // them equals a time in the first set, so every column must have been rewritten.
            Assert.True(bll.Update(Segment(7, 500)));
            AssertStoredTimes(7, 500);
            // Segment writes the name seg7 again, so the update must keep it.
            Assert.Equal("seg7", Rows(new UDiskManagement(null).GetTimezoneListALL()).Single(r => r["id"].ToString() == "7")["timeseg_name"].ToString());
        }

        [Fact]
        public void Holidays_ListedByType_UpdatedAndAdded()
        {
            AccHolidaysBll bll = new AccHolidaysBll(null);
            int first = bll.Add(new AccHolidays { holiday_name = "New Year", holiday_type = 1, start_date = new DateTime(2024, 1, 1), end_date = new DateTime(2024, 1, 2), loop_by_year = 2, create_operator = "admin" });
            int second = bll.Add(new AccHolidays { holiday_name = "Summer", holiday_type = 2, start_date = new DateTime(2024, 7, 1), end_date = new DateTime(2024, 7, 31), loop_by_year = 1, create_operator = "ops" });
            // Add answers the new row's id, and the larger second id shows that each insert got
            // its own id.
            Assert.True(first > 0 && second > first);

            // GetList takes the holiday type as text, and only the first holiday is of type 1.
            DataRow row = Assert.Single(Rows(bll.GetList("1")));
            Assert.Equal(first + " New Year admin", row["id"] + " " + row["holiday_name"] + " " + row["create_operator"]);

            // The model's id is a string, so it is taken as the row's text.
            AccHolidays model = new AccHolidays { id = row["id"].ToString(), holiday_name = "New Year", holiday_type = 1, start_date = new DateTime(2025, 1, 1), end_date = new DateTime(2025, 1, 3), loop_by_year = 1, create_operator = "admin" };
            Assert.True(bll.Update(model));
            model.id = "99999";
            // Updating an id that has no row is expected to answer false.
            Assert.False(bll.Update(model));
            DataRow stored = Rows(new UDiskManagement(null).getHolidayAll()).Single(r => r["holiday_type"].ToString() == "1");
            Assert.Equal(new DateTime(2025, 1, 3), (DateTime)stored["end_date"]);
            Assert.Equal("1", stored["loop_by_year"].ToString());
            // The type 2 holiday must be untouched by the update of the type 1 one.
            Assert.Equal("Summer", Assert.Single(Rows(bll.GetList("2")))["holiday_name"].ToString());
        }

        [Fact]
        public void StructDescriptions_AddedAndUpdated_UnknownNameGivesNull()
        {
            StructDescriptionBll bll = new StructDescriptionBll(null);
            // A structure name with no description gives null rather than an empty model.
            Assert.Null(bll.GetModel("user"));
            Assert.True(bll.Add(new StructDescription { StructName = "user", Description = "user,PIN=i2" }));
            Assert.Equal("user,PIN=i2", bll.GetModel("user").Description);

            Assert.True(bll.Update(new StructDescription { StructName = "user", Description = "user,PIN=i4" }));
            Assert.Equal("user,PIN=i4", bll.GetModel("user").Description);
        }

        [Fact]
        public void LevelMembersAndDoors_Added_AreTheDoorAuthorizationsOfTheDevice()
        {
            // Exec fills the positional ? parameters in order, as OLE DB takes them; level 41 is
            // tied to time segment 7.
            Exec("insert into acc_levelset (id, level_name, level_timeseg_id) values (?,?,?)", 41, "Lab", 7);
            int user = new UserInfoBll("OleDb").Add(new UserInfo { BadgeNumber = "401", Name = "Lab user" });
            Assert.True(new AccLevelsetEmpBll(null).Add(new AccLevelsetEmp { employee_id = user, acclevelset_id = 41 }) > 0);
            Assert.True(new AccLevelsetDoorGroupBll(null).Add(new AccLevelsetDoorGroup { acclevelset_id = 41, accdoor_no_exp = 2, accdoor_device_id = 77 }) > 0);

            // The filter is appended after the query's own conditions, hence the leading "and" and
            // the dg alias. The row links the user's badge, the door number and the level's time
            // segment through level 41.
            DataRow row = Assert.Single(Rows(new UDiskManagement(null).GetCardauthorize("and dg.accdoor_device_id = 77")));
            Assert.Equal("401 2 7", row["Badgenumber"] + " " + row["accdoor_no_exp"] + " " + row["level_timeseg_id"]);
        }

        [Fact]
        public void IssuedCard_DeletedById()
        {
            Exec("insert into personnel_issuecard (id, UserID, cardno) values (?,?,?)", 51, 1, "9001");
            PersonnelIssuecardBll bll = new PersonnelIssuecardBll(null);
            // The first Delete removes the row inserted above; the second finds no row and answers
            // false.
            Assert.True(bll.Delete(51));
            Assert.False(bll.Delete(51));
        }

        [Fact]
        public void Machines_ListedByTheWindowsWhereClause_WithEveryMemberFilled()
        {
            // Two table descriptions separated by a newline. They are stored as bytes in
            // utabledesc and expected back as the same text in UDataTableDescription.
            string desc = "user=1,UID=i4,Pin=s\ntemplatev10=2,Pin=s";
            string machine = "insert into Machines (ID, MachineNumber, MachineAlias, device_type, device_name, sn, FirmwareVersion, utabledesc, IsTFTMachine, FpVersion, UserExtFmt) values (?,?,?,?,?,?,?,?,?,?,?)";
            // Machine 61 is an access device with a door group, added below. Machine 62 is an
            // access device without one, 63 is a parking device without one, and 64 has type 9.
            Exec(machine, 61, 1, "Front", (int)DeviceTypeName.ACCESS, "door-1", "SN61", "fw1", Encoding.Default.GetBytes(desc), 1, 10, 1);
            Exec(machine, 62, 2, "Back", (int)DeviceTypeName.ACCESS, "door-2", "SN62", "fw1", Encoding.Default.GetBytes(desc), 0, 9, 0);
            Exec(machine, 63, 3, "Gate", (int)DeviceTypeName.ParkingArea, "gate", "SN63", "fw2", Encoding.Default.GetBytes(desc), 0, 9, 0);
            Exec(machine, 64, 4, "Clock", 9, "clock", "SN64", "fw3", Encoding.Default.GetBytes(desc), 0, 9, 0);
            new AccLevelsetDoorGroupBll(null).Add(new AccLevelsetDoorGroup { acclevelset_id = 1, accdoor_no_exp = 1, accdoor_device_id = 61 });

            // The export tab's machine query, with the spaces before "or" put in; "and" binds first, as there.
            List<Machines> list = new MachinesBll(db.ConnectionString).GetModelList("id in(select distinct  accdoor_device_id from acc_levelset_door_group order by accdoor_device_id) and device_type = "
                + (int)DeviceTypeName.ACCESS
                + " or device_type ="
                + (int)DeviceTypeName.ACCESS_2D
                + " or device_type ="
                + (int)DeviceTypeName.ParkingArea);

            // Machine 61 passes both the in-list and the access test. Machine 62 fails the in-list
            // and is expected to match neither "or". Machine 63 matches the parking "or" alone,
            // and 64's type 9 is expected to match none.
            Assert.Equal(new[] { 61, 63 }, list.Select(m => m.ID).OrderBy(i => i));
            Machines front = list.Single(m => m.ID == 61);
            // IsTFTMachine stored as 1 reads back as True; the other members read back as
            // inserted.
            Assert.Equal("1 Front 1 door-1 SN61 fw1 True 10 1", string.Join(" ", front.MachineNumber, front.MachineAlias, front.device_type,
                front.device_name, front.sn, front.FirmwareVersion, front.IsTFTMachine, front.FpVersion, front.UserExtFmt));
            Assert.Equal(Encoding.Default.GetBytes(desc), front.utabledesc);
            Assert.Equal(desc, front.UDataTableDescription);
            // Machine 63 was stored with 0, so it reads back as False.
            Assert.False(list.Single(m => m.ID == 63).IsTFTMachine);
        }

        static DirectoryInfo TempDir()
        {
            // Each call makes a fresh folder named by a hyphen-free GUID, so runs and SDK types do
            // not share files.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obmevan-udisk-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// The one user to export: its UserId is expected as the record's PIN and its badge as
        /// PIN2.
        /// </summary>
        static readonly List<UserInfo> ExportUsers = new List<UserInfo>
        {
            new UserInfo { UserId = 5, BadgeNumber = "1005", Name = "Ann", CardNo = "77", PassWord = "1", Privilege = 0 },
        };

        [Fact]
        public void UDiskBll_EverySdkType_WritesTheDatFiles()
        {
            // Each SDK type gets its own folder and UDiskBll, so files written for one type cannot
            // satisfy the checks of the next.
            foreach (SDKType type in new[] { SDKType.ZEMSDK_1_In_3, SDKType.StandaloneSDK, SDKType.StandAlone })
            {
                DirectoryInfo dir = TempDir();
                try
                {
                    UDiskBll bll = new UDiskBll(type);
                    Machines machine = new Machines { IsTFTMachine = false, FpVersion = 9 };
                    Assert.True(bll.InitializeFiles(dir, machine));
                    Assert.True(File.Exists(Path.Combine(dir.FullName, "template.dat")));

                    // The export answers how many users it wrote; user.dat is then parsed back as
                    // fixed-size UserBW records.
                    Assert.Equal(1, bll.ExportUserInfo(ExportUsers, dir, machine));
                    UserBW record = Assert.Single(StructureHelper.Bytes2StructList<UserBW>(File.ReadAllBytes(Path.Combine(dir.FullName, "user.dat"))));
                    Assert.Equal("5 1005 Ann 77", record.PIN + " " + record.PIN2 + " " + record.Name + " " + record.CardNo);
                }
                finally
                {
                    // The folder and its files are deleted even when an assertion fails.
                    dir.Delete(true);
                }
            }
        }
    }
}
