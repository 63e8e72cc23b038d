/*
 * Drives the access window's U-disk jobs through its own button handlers and public update
 * methods, then checks the window's grid tables and the temporary database. xUnit builds a new
 * instance for each test, so each test gets a new FormFixture, reseeds the database and reopens
 * the window, and Dispose removes the drive folder and the database afterwards. Device and
 * WriteUDisk lay out the drive with PullUDiskDal and StdUDiskDal before a button is clicked. Rows
 * and Db turn table rows into space-joined strings, so expectations compare as plain string
 * arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using OBMEVAN.Access;
using OBMEVAN.Data.BLL;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.Model;
using OBMEVAN.MachinesManager.UDisk;
using Xunit;

namespace OBMEVAN.Tests
{
    /// <summary>
    /// The window's reading of the U disk, import into the software and attendance logs, through
    /// its own handlers, on the data of FormFixture.SeedAccessData.
    /// </summary>
    public class FormImportTests : IDisposable
    {
        /// <summary>
        /// The table description given to every machine folder made by Device: six tables joined by
        /// CRLF with no trailing line break. It includes transaction but has no timezone or
        /// userauthorize tables.
        /// </summary>
        static readonly string Desc = string.Join("\r\n",
            "user=1,UID=i4,CardNo=i4,Pin=s,Password=s,Group=i4,StartTime=i4,EndTime=i4,Name=s,Privilege=i4",
            "templatev10=2,UID=i4,Pin=s,FingerID=i4,Valid=i4,Template=s,Size=i4",
            "ssrface7=3,UID=i4,Pin=s,FaceID=i4,Valid=i4,Reserved=i4,ActiveTime=i4,VfCount=i4,Size=i4,Face=s",
            "face=4,PIN=s,FaceID=i4,Valid=i4,Face=s",
            "holiday=5,Holiday=i4,HolidayType=i4,Loop=i4",
            "transaction=6,Cardno=i4,Pin=s,Verified=i4,DoorID=i4,EventType=i4,InOutState=i4,Time_second=i4");

        /// <summary>
        /// Field initializers run before the constructor, so the fixture's database and drive exist
        /// before seeding.
        /// </summary>
        readonly FormFixture f = new FormFixture();
        /// <summary>
        /// Used only to write .u files for the window to read back, never to check results.
        /// </summary>
        readonly PullUDiskDal pull = new PullUDiskDal();
        /// <summary>
        /// Only FpVersion is set; machine 1's template, face and holiday exports go through it, and
        /// its listed row is expected to show the 10.0 type.
        /// </summary>
        readonly Machines fp10 = new Machines { FpVersion = 10 };

        public FormImportTests()
        {
            // Seeding comes before Open, because the fixture opens the window on the data that is
            // already stored.
            f.SeedAccessData();
            f.Open();
        }

        public void Dispose()
        {
            // Also clears REMOVABLE_DRIVES, so the next test's fixture sets its own folder.
            f.Dispose();
        }

        /// <summary>
        /// The lines of the window's wait form; Single throws unless that form holds exactly one
        /// ListBox.
        /// </summary>
        string[] Infos => f.Get<WaitForm>("m_wait").Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray();

        static string[] Rows(DataTable table, params string[] columns)
        {
            // Each named column is rendered with ToString, so DBNull gives an empty field, and
            // byte arrays become Base64; for example, the bytes {1, 2} give "AQI=".
            return table.Rows.Cast<DataRow>().Select(r => string.Join(" ", columns.Select(c => r[c] is byte[] ? Convert.ToBase64String((byte[])r[c]) : r[c]))).ToArray();
        }

        static string[] Db(string sql, params string[] columns)
        {
            // Runs on the database whose connection string TempDatabase set statically, and
            // renders the first result table.
            return Rows(DbHelperOleDb.Query(sql).Tables[0], columns);
        }

        /// <summary>A machine folder as the .u manager makes it (every described table, empty), with these users.</summary>
        DirectoryInfo Device(int number, params UserInfo[] users)
        {
            // device_type 2 and this description are all that the folder's files need; the folder
            // name "<number>_udata" places it under the drive.
            Machines m = new Machines { MachineNumber = number, sn = "SN" + number, device_type = 2, UDataTableDescription = Desc };
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(f.Drive, number + "_udata"));
            // The test fails at once if the empty table files cannot be created.
            Assert.True(pull.InitializeFiles(dir, m));
            // With no users, for example Device(4), this leaves the user.u that the read treats as
            // having no data.
            pull.ExportUserInfo(users.ToList(), dir, m);
            return dir;
        }

        static UserInfo User(int id, string badge, string name, string card, int privilege = 0)
        {
            // Privilege defaults to 0, and MorecardGroupId is fixed at 1 for every drive user.
            return new UserInfo { UserId = id, BadgeNumber = badge, Name = name, CardNo = card, MorecardGroupId = 1, Privilege = privilege };
        }

        DataTable Table(string field, params object[][] rows)
        {
            // Clone copies only the schema, so the window's own table stays unchanged; a row with
            // fewer values than columns leaves the rest at their defaults.
            DataTable table = f.Get<DataTable>(field).Clone();
            foreach (object[] row in rows)
                table.Rows.Add(row);
            return table;
        }

        /// <summary>
        /// Machine 1: 1001 Ann (fingers 0 and 6, two faces in face.u, twelve in ssrface7.u) and
        /// 1002 Bob, a holiday 2026-05-01..03; machine 3: 1005 Cy; machine 4 with no users; a folder
        /// 2 without tabledesc.u; at the root, as the window's .DAT export writes them (user id =
        /// badge), user.dat with 1001 Ann and 1007 Dee, Dee's 9.0 finger 2 and a face of Ann.
        /// </summary>
        void WriteUDisk()
        {
            // Machine 1: badge 1001 with privilege 14, and badge 1002 whose card is "0".
            DirectoryInfo one = Device(1, User(1, "1001", "Ann", "123456", 14), User(2, "1002", "Bob", "0"));
            // Ten-version fingers 0 and 6 of badge 1001, with two bytes and one byte of template
            // data.
            pull.ExportFingerPrint(new List<Template> { new Template { USERID = 1, Pin = "1001", FINGERID = 0, Flag = 1, TEMPLATE4 = new byte[] { 1, 2 } },
                new Template { USERID = 1, Pin = "1001", FINGERID = 6, Flag = 1, TEMPLATE4 = new byte[] { 3 } } }, one, fp10);
            // Written by hand as tab-separated key=value lines: two faces of badge 1001.
            File.WriteAllText(Path.Combine(one.FullName, "face.u"), "PIN=1001\tFaceID=0\r\nPIN=1001\tFaceID=1");
            // Twelve ssrface7 faces of badge 1001, each with a one-byte template.
            pull.ExportFaceTemplate(Enumerable.Range(0, 12).Select(i => new FaceTemp { UserId = 1, Pin = "1001", FaceId = i, Template = new byte[] { 5 } }).ToList(), one, fp10);
            // A type-2 holiday; the import test expects it to replace the stored type-2 holiday.
            pull.ExportHoliday(new List<AccHolidays> { new AccHolidays { holiday_type = 2, loop_by_year = 0, start_date = new DateTime(2026, 5, 1), end_date = new DateTime(2026, 5, 3) } }, one, fp10);
            Device(3, User(3, "1005", "Cy", "55"));
            Device(4);
            // Folder 2 gets only a copy of machine 1's user.u and no tabledesc.u, which produces
            // the info that ends in "(2)".
            File.Copy(Path.Combine(one.FullName, "user.u"), Path.Combine(Directory.CreateDirectory(Path.Combine(f.Drive, "2_udata")).FullName, "user.u"));
            StdUDiskDal std = new StdUDiskDal();
            DirectoryInfo root = new DirectoryInfo(f.Drive);
            Machines fp9 = new Machines { FpVersion = 9 };
            // The .DAT users are written at the drive root, with internal ids equal to their
            // badges.
            std.ExportUserInfo(new List<UserInfo> { User(1001, "1001", "Ann", "123456"), User(1007, "1007", "Dee", "") }, root, fp9);
            // A seven-byte 9.0 finger 2 for the user whose id is 1007.
            std.ExportFingerPrint(new List<Template> { new Template { USERID = 1007, FINGERID = 2, Valid = 1, TEMPLATE3 = new byte[] { 1, 2, 3, 4, 5, 6, 7 } } }, root, fp9);
            std.ExportFaceTemplate(new List<FaceTemp> { new FaceTemp { UserId = 1001, FaceType = 1, Template = new byte[] { 5 } } }, root, fp9);
        }

        [Fact]
        public void ReadUDisk_ListsTheUsersOfEachFolderAndOfTheDatFilesWithTheirCounts()
        {
            WriteUDisk();
            string[] columns = { "PIN", "PIN2", "Name", "CardNo", "SuperAuthorize", "FaceCount", "DivceNume", "gCDeviceType", "FileType" };
            // btnX1 is the read button; Click goes through OnClick and answers any message box.
            f.Click("btnX1");
            string[] first = Rows(f.Get<DataTable>("dataSource"), columns);
            // The first read leaves no file open, so a second one lists the same rows.
            f.Click("btnX1");

            DataTable review = f.Get<DataTable>("dataSource");
            // The grid is bound to the very same table object, not a copy.
            Assert.Same(review, f.Get<GridControl>("grd_view").DataSource);
            Assert.Equal(first, Rows(review, columns));
            // The .u files have no PIN2, so the PIN stands in, and the ssrface7.u faces count in twelves;
            // the .DAT rows are the users of user.dat, with the 9.0 fingers of template.dat.
            Assert.Equal(new[] { "1001 1001 Ann 123456 2 2 1 10.0 .U", "1002 1002 Bob  0 0 1  .U", "1005 1005 Cy 55  0 3  .U",
                "1001 1001 Ann 123456 0 0  9.0 .DAT", "1007 1007 Dee  1 0  9.0 .DAT" }, first);
            Assert.Contains("请先到设备下载表描述(2)", Infos);
            // "No data" only for machine 4, whose user.u is empty.
            Assert.Single(Infos, "没有数据导入");
            Assert.True(f.Get<Control>("btnX3").Enabled);
            Assert.Empty(f.Messages);

            // In a user.dat whose internal ids differ from the badges, fingerprints count by badge.
            DirectoryInfo root = new DirectoryInfo(f.Drive);
            Machines fp9 = new Machines { FpVersion = 9 };
            StdUDiskDal std = new StdUDiskDal();
            // Overwrites user.dat: id 7 now carries badge 1001, and id 1001 carries badge 1007.
            std.ExportUserInfo(new List<UserInfo> { User(7, "1001", "Ann", ""), User(1001, "1007", "Dee", "") }, root, fp9);
            std.ExportFingerPrint(new List<Template> { new Template { USERID = 7, FINGERID = 2, Valid = 1, TEMPLATE3 = new byte[] { 1, 2, 3, 4, 5, 6, 7 } } }, root, fp9);
            f.Click("btnX1");
            // The finger stored under USERID 7 counts for the row whose PIN is 7, and the row with
            // PIN 1001 shows 0.
            Assert.Equal(new[] { "7 1001 Ann  1 0  9.0 .DAT", "1001 1007 Dee  0 0  9.0 .DAT" },
                Rows(f.Get<DataTable>("dataSource"), columns).Where(r => r.EndsWith(".DAT")));
            Assert.Empty(f.Messages);
        }

        [Fact]
        public void ImportIntoSoftware_AddsOrUpdatesTheCheckedUsersWithFingerprintsAndHolidays()
        {
            WriteUDisk();
            // With no arguments given, Run passes the window and EventArgs.Empty to the handler.
            f.Run("btnX1_Click");
            foreach (DataRow row in f.Get<DataTable>("dataSource").Rows)
                row["Check"] = new[] { "1001 1 .U", "1005 3 .U", "1007  .DAT" }.Contains(row["PIN2"] + " " + row["DivceNume"] + " " + row["FileType"]);
            f.Click("btnX3");

            // Badge 1001 gets the drive's name and privilege; unchecked 1002 keeps its stored row;
            // the new users 1005 and 1007 get DefaultDeptId 1 and Gender M.
            Assert.Equal(new[] { "1001 Ann 123456 14 0 ", "1002 Li Si  14 0 ", "1003 王五 7788 0 0 ", "1005 Cy 55 0 1 M", "1007 Dee  0 1 M" },
                Db("select * from USERINFO order by USERID", "Badgenumber", "name", "cardno", "privilege", "DefaultDeptId", "Gender"));
            // Finger 0 of 1001 keeps its 9.0 template; 1002's finger is left alone; the .DAT user 1007 gets its 9.0 finger.
            Assert.Equal(new[] { "1 0 " + Convert.ToBase64String(FormFixture.Fingerprint(0, false)) + " AQI=", "2 6 " + Convert.ToBase64String(FormFixture.Fingerprint(6, false))
                + " " + Convert.ToBase64String(FormFixture.Fingerprint(6, true)), "1 6  Aw==", "5 2 AQIDBAUGBw== " }, Db("select * from template order by TEMPLATEID", "USERID", "FingerID", "Template3", "Template4"));
            // The drive's type-2 holiday takes the place of the stored type-2 one, keeping its name.
            Assert.Equal(new[] { "National Day 1 2024-10-01 2024-10-03 1", "New Year 2 2026-05-01 2026-05-03 0" },
                Db("select holiday_name, holiday_type, date(start_date) s, date(end_date) e, loop_by_year from acc_holidays order by id", "holiday_name", "holiday_type", "s", "e", "loop_by_year"));
            Assert.All(new[] { "用户保存完成", "指纹保存完成", "节假日保存完成" }, i => Assert.Contains(i, Infos));

            foreach (DataRow row in f.Get<DataTable>("dataSource").Rows)
                row["Check"] = false;
            // With nothing checked, the import shows exactly one message box and stores nothing.
            f.Click("btnX3");
            Assert.Contains("请选择用户数据！", Assert.Single(f.Messages));
        }

        [Fact]
        public void UpdateUsersAndTemplates_TakeTheRowsOfTheCheckedPinsOfThatMachine()
        {
            // Each entry is "badge+machine number"; 1002 is picked only on machine 8.
            ArrayList picked = new ArrayList { "1001+9", "77+9", "1002+8", "4242+9" };
            // UID, PIN, PIN2, Name, CardNo, StartTime, EndTime, SuperAuthorize, Group, Password, Privilege, Reserved, TimeZones
            DataTable users = Table("m_userData", new object[] { 1, "1001", "", " Ann ", "0", "20260102", "0", 0, 2, "pw", 3, 0, "1" },
                new object[] { 7, "1007", "77", "Dee", "9", "", "", 0, 1, "", 0 }, new object[] { 2, "1002", "", "Bob", "9", "", "", 0, 1, "", 0 });
            // The 1001 row's name " Ann " is stored trimmed, StartTime in yyyymmdd form becomes
            // acc_startdate, and the 1007 row is matched by its PIN2 "77".
            Assert.Equal(1, f.Form.updateUserData("9", users, picked));
            // PIN2 is matched (PIN when empty) but PIN is the badge; card 0 is no card; 1002 is on another machine.
            Assert.Equal(new[] { "1001 Ann  2 2026-01-02  3 pw 1 0 ", "1002 Li Si  1   14   0 ", "1003 王五 7788 1   0   0 ", "1007 Dee 9 1   0   1 M" },
                Db("select u.*, date(acc_startdate) s from USERINFO u order by USERID", "Badgenumber", "name", "cardno", "AccGroup", "s", "acc_enddate", "privilege", "password", "TimeZones", "DefaultDeptId", "Gender"));
            // Expects 0 for a table whose only row, the picked 4242, carries just UID 0 and PIN.
            Assert.Equal(0, f.Form.updateUserData("9", Table("m_userData", new object[] { 0, "4242" }), picked));

            // UID, Pin, Size, FingerID, Valid, Resverd, EndTag, Template
            picked.Add("1002+9");
            // The Template column is Base64 text: "BwcH" is the bytes 7, 7, 7. With the flag
            // false, it is stored as Template3.
            Assert.Equal(1, f.Form.updateTemplate("9", Table("m_Templatetable", new object[] { "", "1002", "", 6, 1, "", "", "BwcH" },
                new object[] { "", "4242", "", 1, 1, "", "", "AQ==" }), false, picked));
            // A 9.0 template replaces Template3 and keeps Template4; a template of an unknown user is dropped.
            Assert.Equal(new[] { "2 6 BwcH " + Convert.ToBase64String(FormFixture.Fingerprint(6, true)) },
                Db("select * from template order by TEMPLATEID", "USERID", "FingerID", "Template3", "Template4").Skip(1));
            // Expects 0 when the Template text "!" is not Base64 and the flag is true.
            Assert.Equal(0, f.Form.updateTemplate("9", Table("m_Templatetable", new object[] { "", "1002", "", 6, 1, "", "", "!" }), true, picked));
        }

        [Fact]
        public void UpdateHolidayAndTimezone_WriteOneHolidayATypeAndTheZonesOtherThanTheFirstStoredOne()
        {
            string holidaysSql = "select h.*, date(start_date) s, date(end_date) e from acc_holidays h";
            DbHelperOleDb.ExecuteSql("delete from acc_holidays");
            // Rows are Holiday (yyyymmdd), HolidayType and Loop; the two type-3 days become one
            // holiday that spans both.
            Assert.Equal(1, f.Form.updateHoliday(Table("holidayTable", new object[] { "20260101", "3", "1" }, new object[] { "20260102", "3", "1" }, new object[] { "20260301", "2", "0" })));
            // One holiday a type, of that type, named by its first day, with the loop of its own rows.
            Assert.Equal(new[] { "2026/01/01 3 2026-01-01 2026-01-02 1", "2026/03/01 2 2026-03-01 2026-03-01 0" },
                Db(holidaysSql, "holiday_name", "holiday_type", "s", "e", "loop_by_year"));
            // An empty table is expected to give 0.
            Assert.Equal(0, f.Form.updateHoliday(Table("holidayTable")));

            // An export with no holidays writes an empty holiday line, which reads back as a 0 holiday.
            DbHelperOleDb.ExecuteSql("delete from acc_holidays");
            // Gives holidayToU the holiday fields; the holiday table was emptied just before, so
            // the export has no rows.
            f.Get<Hashtable>("hashlist").Add("holiday", "holiday=3,Holiday=i4,HolidayType=i4,Loop=i4");
            string file = Path.Combine(f.Drive, "holiday.u");
            Assert.Equal(1, f.Form.holidayToU(file));
            DataTable read = Table("holidayTable");
            f.Form.GetUData(file, read, "holiday");
            // The empty line is read back as one type-0, non-looping holiday on a fixed day.
            Assert.Equal(1, f.Form.updateHoliday(read));
            Assert.Equal(new[] { "2012/01/01 0 2012-01-01 2012-01-01 0" },
                Db(holidaysSql, "holiday_name", "holiday_type", "s", "e", "loop_by_year"));

            DataTable zones = f.Get<DataTable>("m_TimezoneTable").Clone();
            foreach (int id in new[] { 1, 2 })
            {
                DataRow row = zones.Rows.Add();
                foreach (DataColumn c in zones.Columns)
                    row[c] = 0;
                row["TimezoneId"] = id;
                // The start sits in the high 16 bits and the end in the low 16 bits: 900 << 16 =
                // 58982400, and OR 1730 gives 58984130, read as 09:00 to 17:30.
                row["MonTime1"] = (900 << 16) | 1730;
            }
            string zonesSql = "select z.*, time(monday_start1) s, time(monday_end1) e from acc_timeseg z order by id";
            Assert.Equal(1, f.Form.updateTimezone(zones));
            // Zone 1, the first stored one, is left alone; the others are named after their own id.
            Assert.Equal(new[] { "1 Office 08:00:00 12:00:00", "2 2 09:00:00 17:30:00" }, Db(zonesSql, "id", "timeseg_name", "s", "e"));
            // (1000 << 16) | 1100 = 65537100, read as 10:00 to 11:00. Row [1] is still id 2, so
            // the second call updates zone 2 in place instead of adding a row.
            zones.Rows[1]["MonTime1"] = (1000 << 16) | 1100;
            f.Form.updateTimezone(zones);
            Assert.Equal("2 2 10:00:00 11:00:00", Db(zonesSql, "id", "timeseg_name", "s", "e")[1]);

            DbHelperOleDb.ExecuteSql("delete from acc_timeseg");
            // With no stored zone, the call still returns 1 but writes no zone.
            Assert.Equal(1, f.Form.updateTimezone(zones));
            Assert.Empty(Db(zonesSql));
        }

        [Fact]
        public void AttendanceLogs_FillTheGridFromTransactionFilesAndAttlogDat_AndDeleteAsksFirst()
        {
            // Desc includes transaction, so this folder starts with an empty transaction.u, which
            // the next line overwrites.
            DirectoryInfo one = Device(1);
            // 2026/05/01 08:30:00 in the device's seconds since 2000, with 31-day months
            long time = (((26 * 12 + 4) * 31 * 24 + 8) * 60 + 30) * 60L;
            File.WriteAllText(Path.Combine(one.FullName, "transaction.u"), "Cardno=0\tPin=1001\tVerified=1\tDoorID=1\tEventType=0\tInOutState=0\tTime_second=" + time
                + "\r\nPin=1009\tVerified=4\tTime_second=" + (time + 61));
            // Folder 2 has a transaction.u but no tabledesc.u.
            File.Copy(Path.Combine(one.FullName, "transaction.u"), Path.Combine(Directory.CreateDirectory(Path.Combine(f.Drive, "2_udata")).FullName, "transaction.u"));
            Device(3);
            // Folder 4 has a description but no transaction.u.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(f.Drive, "4_udata")).FullName, "tabledesc.u"), Desc);
            DatLogTests.WriteAttLog(Path.Combine(f.Drive, "7_attlog.dat"), "1002\t2026-12-02 17:45:10\t4\t1\t1\r\n");
            f.Click("buttonX4");

            DataTable logs = f.Get<DataTable>("m_AttLogtable");
            Assert.Same(logs, f.Get<GridControl>("gridControl1").DataSource);
            // Names come from USERINFO, so 1009 has none. The .DAT time is the DateTime's default
            // string, while the .U times use the yyyy/MM/dd form.
            Assert.Equal(new[] { "1001 张三 2026/05/01 08:30:00 FP 1  UnKnown .U", "1009  2026/05/01 08:31:01 RF 1  UnKnown .U",
                "1002 Li Si " + new DateTime(2026, 12, 2, 17, 45, 10) + " FingerPrint 4 O UnKnown .DAT" },
                Rows(logs, "pin", "name", "time_second", "verified", "machine", "status", "macType", "FileType"));
            Assert.Contains("请先到设备下载表描述(2)", Infos);
            // Machine 3's transaction.u is empty, machine 4 has none.
            Assert.Contains("U-Disk data can not be found(4)", Infos);
            Assert.Empty(f.Messages);

            GridView view = f.Get<GridView>("gridView3");
            // Clears the grid's default selection first, so that only row 1, the 1009 log, is
            // picked.
            view.GridControl.Controls.OfType<DataGridView>().Single().ClearSelection();
            view.SelectRow(1);
            f.Answer = DialogResult.No;
            f.Click("buttonX3");
            // Answering No leaves all three rows in place.
            Assert.Equal(3, logs.Rows.Count);
            f.Answer = DialogResult.Yes;
            f.Click("buttonX3");
            Assert.Equal(new[] { "1001", "1002" }, Rows(logs, "pin"));
            // Each Delete click shows the confirmation once, whatever the answer.
            Assert.Equal(2, f.Messages.Count(m => m.Contains("确定要删除选定的记录?")));
        }

        [Fact]
        public void WithoutUDiskOrItsData_TheJobsSaySo()
        {
            // The drive folder has no machine folders yet, so exactly one message is shown.
            f.Click("buttonX4");
            Assert.Contains("U-Disk data can not be found", Assert.Single(f.Messages));

            // A table description line without '=' stops the reading with the error shown and the wait window closed.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(f.Drive, "8_udata")).FullName, "tabledesc.u"), "user");
            foreach (string button in new[] { "btnX1", "buttonX4" })
            {
                f.Click(button);
                Assert.False(f.Get<WaitForm>("m_wait").Visible);
            }
            // Skip(1) passes over the first message; the next two come from the two reads.
            Assert.All(f.Messages.Skip(1), m => Assert.Contains("ArgumentOutOfRange", m));

            Environment.SetEnvironmentVariable("REMOVABLE_DRIVES", null);
            foreach (string button in new[] { "btnX1", "btnX3", "buttonX4" })
                f.Click(button);
            Assert.All(f.Messages.Skip(3), m => Assert.Contains("找不到U盘设备", m));
            Assert.Equal(6, f.Messages.Count);
        }

        [Fact]
        public void PublicCalls_StoreDescriptionLinesAndLinkAuthorizedUsersToLevelsAndDoors()
        {
            new StructDescriptionBll(MainForm._ia).Add(new StructDescription { StructName = "user=1", Description = "user=1,Pin=s" });
            string file = Path.Combine(f.Drive, "desc.txt");
            File.WriteAllText(file, "user=1,Pin=s,Name=s\r\nholiday=5,Holiday=i4\r\n");
            // Replaces the stored "user=1" line and adds holiday=5; order by StructName puts
            // holiday first.
            f.Form.setStruct(file, "tabledesc");
            Assert.Equal(new[] { "holiday=5 holiday=5,Holiday=i4", "user=1 user=1,Pin=s,Name=s" }, Db("select * from StructDescription order by StructName", "StructName", "Description"));

            // Pin, AuthorizeTimezoneId (the level), AuthorizeDoorId, Device_id (empty: device 1)
            Assert.Equal(1, f.Form.updateUserauthorize(Table("m_Userauthorize", new object[] { "1001", 1, 2, "" }, new object[] { "4242", 3, 1, "7" })));
            // The unknown badge 4242 is created as USERID 4.
            Assert.Equal("4 4242", Db("select * from USERINFO order by USERID", "USERID", "Badgenumber").Last());
            // The seeded links (1,1) and (1,2) stay, and 1001's level 1 is added again as a second
            // (1,1) row rather than merged.
            Assert.Equal(new[] { "1 1", "1 2", "1 1", "3 4" }, Db("select * from acc_levelset_emp order by id", "acclevelset_id", "employee_id"));
            // Level 1 gains door 2 of device 1, and level 3 gains door 1 of device 7.
            Assert.Equal(new[] { "1 1 1", "1 1 2", "1 1 3", "1 2 1", "3 1 7" },
                Db("select * from acc_levelset_door_group order by id", "acclevelset_id", "accdoor_no_exp", "accdoor_device_id"));
        }
    }
}
