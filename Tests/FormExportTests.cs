/*
 * Drives the ACCESSManagement window's export end to end. Each test seeds and opens a fresh
 * FormFixture, ticks people in the left table, moves them right and clicks the export button. The
 * results are read from the temporary drive: .U tables are decoded through each machine folder's
 * own tabledesc.u, and .DAT files are read back through StdUDiskDal. Infos gives the wait window's
 * progress lines, and f.Messages the captured message boxes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using OBMEVAN.Access;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.Model;
using OBMEVAN.MachinesManager.UDisk;
using Xunit;

namespace OBMEVAN.Tests
{
    /// <summary>
    /// The window's export to the U disk (.U folders per machine, .DAT files at the root), through
    /// its own button, on the data of FormFixture.SeedAccessData.
    /// </summary>
    public class FormExportTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so every test gets its own database, drive folder
        /// and window, and Dispose removes them.
        /// </summary>
        readonly FormFixture f = new FormFixture();

        public FormExportTests()
        {
            f.SeedAccessData();
            f.Open();
        }

        public void Dispose()
        {
            f.Dispose();
        }

        /// <summary>
        /// Single fails unless the wait window holds exactly one ListBox; its items are the
        /// export's progress lines.
        /// </summary>
        string[] Infos => f.Get<WaitForm>("m_wait").Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray();

        void Export(params string[] pins)
        {
            DataTable left = f.Get<DataTable>("m_datatable");
            foreach (DataRow row in left.Rows)
                row["Check"] = pins.Contains(row["PIN"].ToString()) ? "True" : "False";
            // With no pins nothing is moved, so the right list stays empty for the failure test.
            if (pins.Length > 0)
                f.Run("btn_right_Click");
            f.Click("buttonX2");
        }

        string[] Folder(string folder)
        {
            return Directory.GetFiles(Path.Combine(f.Drive, folder)).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        /// <summary>A table's file decoded through the machine folder's own tabledesc.u, one text a row.</summary>
        string[] Read(string folder, string table, string file, params string[] columns)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(f.Drive, folder));
            // A negative result from ImportUData fails the test; the field layout comes from the
            // dictionary parsed out of that same folder's tabledesc.u.
            Assert.True(RemovableDiskDataManager.ImportUData(Path.Combine(dir.FullName, file),
                RemovableDiskDataManager.GetTableDescDictionary(dir)[table], out DataTable dt, Encoding.Default) >= 0);
            return dt.Rows.Cast<DataRow>().Select(r => string.Join(" ", columns.Select(c => r[c]))).ToArray();
        }

        static string Zone(int start, int end)
        {
            // Packs a slot into one integer with the start in the high 16 bits: Zone(800, 1200) is
            // 800 * 65536 + 1200 = 52430000.
            return ((start << 16) | end).ToString();
        }

        [Fact]
        public void ExportU_WritesTheFp10MachinesTablesForItsAuthorizedPersonnel()
        {
            // 1003 has no access level, so machine 5's user and authorization tables hold only
            // 1001 and 1002.
            Export("1001", "1002", "1003");

            Assert.Equal(new[] { "firstcard.u", "holiday.u", "inoutfun.u", "multimcard.u", "options.u", "tabledesc.u", "templatev10.u",
                "timezone.u", "user.u", "userauthorize.u" }, Folder("5_udata"));
            Assert.Equal(FormFixture.TableDescription(true), File.ReadAllText(Path.Combine(f.Drive, "5_udata", "tabledesc.u")));
            Assert.Contains("SN=SN0005", File.ReadAllText(Path.Combine(f.Drive, "5_udata", "options.u")));
            Assert.Equal(new[] { "1001 张三 123456 1234 0", "1002 Li Si 0  14" }, Read("5_udata", "user", "user.u", "Pin", "Name", "CardNo", "Password", "Privilege"));
            Assert.Equal(new[] { "1001 1 1", "1002 1 1" }, Read("5_udata", "userauthorize", "userauthorize.u", "Pin", "AuthorizeTimezoneId", "AuthorizeDoorId"));
            // Finger 0 belongs to 1001 and finger 6 to 1002, so 1001 + n / 6 gives the pin; each
            // fp10 template is 80 bytes.
            Assert.Equal(new[] { 0, 6 }.Select(n => string.Join(" ", 1001 + n / 6, n, 80, Convert.ToBase64String(FormFixture.Fingerprint(n, true)))),
                Read("5_udata", "templatev10", "templatev10.u", "Pin", "FingerID", "Size", "Template"));
            // A sample of columns stands for all of them: every day and holiday type got the same
            // three slots, the third being 19:00-21:00.
            Assert.Equal(new[] { string.Join(" ", "1", Zone(800, 1200), Zone(1300, 1730), Zone(1900, 2100), Zone(1900, 2100), Zone(1900, 2100)) },
                Read("5_udata", "timezone", "timezone.u", "TimezoneId", "SunTime1", "SatTime2", "SatTime3", "Hol1Time3", "Hol3Time3"));
            // The three-day yearly holiday becomes one row per day with loop 1, and the single-day
            // one becomes a single row with loop 0.
            Assert.Equal(new[] { "20241001 1 1", "20241002 1 1", "20241003 1 1", "20250101 2 0" }, Read("5_udata", "holiday", "holiday.u", "Holiday", "HolidayType", "Loop"));
            Assert.Equal(new[] { "用户导出完成", "用户权限导出完成", "用户指纹数据导出完成", "时间段导出完成", "节假日导完成" }, Infos);
            // Without rdbFP9 checked, machine 6, which has a 9.0 description, gets an empty
            // folder.
            Assert.Empty(Folder("6_udata"));
            Assert.Empty(f.Messages);
        }

        [Fact]
        public void ExportU_Fp9WritesOnlyThe90Machine_AndReportsTheOneWithoutDescription()
        {
            f.Get<RadioButton>("rdbFP9").Checked = true;
            // A second-type machine with no door in an access level is not exported.
            FormFixture.Exec("insert into Machines (ID, MachineNumber, device_type, utabledesc, FpVersion) values (?,?,?,?,?)",
                4, 8, (int)DeviceTypeName.ACCESS_2D, Encoding.Default.GetBytes(FormFixture.TableDescription(false)), 9);
            Export("1001", "1002");

            Assert.False(Directory.Exists(Path.Combine(f.Drive, "8_udata")));
            Assert.Empty(Folder("5_udata"));
            // Under FP9, machine 5 (fp10 description) and machine 7 (no description) get empty
            // folders.
            Assert.Empty(Folder("7_udata"));
            Assert.Contains("template.u", Folder("6_udata"));
            Assert.DoesNotContain("templatev10.u", Folder("6_udata"));
            Assert.Equal(new[] { 0, 6 }.Select(n => string.Join(" ", 1001 + n / 6, n, 50, Convert.ToBase64String(FormFixture.Fingerprint(n, false)))),
                Read("6_udata", "template", "template.u", "Pin", "FingerID", "Size", "Template"));
            // The 9.0 user file carries the password packed two digits a byte.
            Assert.Equal(new[] { "1001 !C", "1002 " }, Read("6_udata", "user", "user.u", "Pin", "Password"));
            // The last progress line names machine 7, whose row has no table description.
            Assert.Equal("请先到设备下载表描述(7)", Infos.Last());
        }

        [Fact]
        public void ExportU_ReportsUnauthorizedAndEmptyLists_NoMachineAndNoDrive()
        {
            // 1003 alone has no access level, so nothing is written for machine 5 and only its
            // failure line is listed.
            Export("1003");
            Assert.False(File.Exists(Path.Combine(f.Drive, "5_udata", "user.u")));
            Assert.Equal(new[] { "用户导出失败(5)" }, Infos);

            // Emptying the right list gives a different single line, again for machine 5 only.
            f.Run("btn_leftAll_Click");
            f.Click("buttonX2");
            Assert.Equal(new[] { "没有数据导出(5)" }, Infos);

            // A file where machine 6's folder goes: the error is shown and the wait window closed.
            Directory.Delete(Path.Combine(f.Drive, "6_udata"), true);
            File.WriteAllText(Path.Combine(f.Drive, "6_udata"), "");
            f.Click("buttonX2");
            Assert.False(f.Get<WaitForm>("m_wait").Visible);

            // With no machines, and then with no REMOVABLE_DRIVES, each click ends in its own
            // message box, so there are three in all counting the folder error.
            DbHelperOleDb.ExecuteSql("delete from Machines");
            f.Click("buttonX2");
            Environment.SetEnvironmentVariable("REMOVABLE_DRIVES", null);
            f.Click("buttonX2");
            Assert.Equal(3, f.Messages.Count);
            Assert.Contains("6_udata", f.Messages[0]);
            Assert.Contains("所选的用户，未进行权限分配，请先给用户分配权限", f.Messages[1]);
            Assert.Contains("找不到U盘设备", f.Messages[2]);
        }

        [Fact]
        public void ExportDat_WritesTheRightListsUsersAndFingerprintsAtTheDriveRoot()
        {
            // The .DAT export writes flat files at the drive root, and no per-machine folders are
            // created.
            f.Get<ComboBox>("comBoxFileType").Text = ".DAT";
            Export("1001", "1002", "1003");

            StdUDiskDal dal = new StdUDiskDal();
            dal.ImportUserInfo(out List<UserInfo> users);
            // Unlike the .U tables, the .DAT user list includes 1003, who has no access level.
            Assert.Equal(new[] { "1001 张三 123456", "1002 Li Si ", "1003 王五 7788" }, users.Select(u => string.Join(" ", u.BadgeNumber, u.Name, u.CardNo)));
            dal.ImportFingerPrint(9, out List<Template> templates);
            Assert.Equal(new[] { 0, 6 }.Select(n => string.Join(" ", 1001 + n / 6, n, Convert.ToBase64String(FormFixture.Fingerprint(n, false)))),
                templates.Select(t => string.Join(" ", t.USERID, t.FINGERID, Convert.ToBase64String(t.TEMPLATE3))));
            Assert.Equal(new[] { "用户导出完成", "用户指纹数据导出完成" }, Infos);
            Assert.Empty(Directory.GetDirectories(f.Drive));
        }

        [Fact]
        public void ExportDat_WithAnEmptyRightList_FailsWithoutWriting()
        {
            f.Get<ComboBox>("comBoxFileType").Text = ".DAT";
            Export();
            Assert.Equal(new[] { "用户导出失败" }, Infos);
            Assert.Empty(Directory.GetFiles(f.Drive));
        }
    }
}
