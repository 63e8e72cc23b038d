/*
 * Exercises the U-disk code against a fresh temporary folder per test, which the constructor
 * registers through REMOVABLE_DRIVES so that drive scans find it; 1_udata inside it is machine 1's
 * data folder. PullUDiskDal tests write .u tables of tab-separated name=value fields under a table
 * description, then read them back through the import methods or ImportUData. StdUDiskDal tests
 * round-trip .dat files in the drive root and parse an attendance log. RemovableDiskDataManager
 * tests cover finding folders, preparing them and decode errors. The last tests run InOutFunDal
 * over a device connection and check DataConvert.InitModel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using OBMEVAN.Data.Model;
using OBMEVAN.Data.Model.PullSDK;
using OBMEVAN.Framework;
using OBMEVAN.MachinesManager;
using OBMEVAN.MachinesManager.Data;
using OBMEVAN.MachinesManager.UDisk;
using OBMEVAN.Utils;
using Xunit;

namespace OBMEVAN.Tests
{
    /// <summary>
    /// The U-disk managers of OBMEVAN.MachinesManager on a temporary folder that REMOVABLE_DRIVES makes a removable
    /// drive, and InOutFunDal on the stand-in device. Tests that set REMOVABLE_DRIVES share the
    /// collection, since the variable is the process's.
    /// </summary>
    [Collection("RemovableDrives")]
    public class UDiskTests : IDisposable
    {
        /// <summary>
        /// Each line is one table, written as name=number followed by its fields and their type
        /// codes. The timezone line is TimezoneId plus three fields for each of the ten day names,
        /// 31 columns in day-major order: SunTime1, SunTime2, SunTime3, MonTime1 and so on. The ten
        /// tables here are why a freshly made folder ends up with ten table files.
        /// </summary>
        private static readonly string TableDesc = string.Join("\r\n",
            "user=1,UID=i4,CardNo=i4,Pin=s,Password=s,Group=i4,StartTime=i4,EndTime=i4,Name=s,Privilege=i4",
            "templatev10=2,UID=i4,Pin=s,FingerID=i4,Valid=i4,Template=s,Size=i4",
            "fvtemplate=3,PIN2=s,FingerID=i4,Duress=i4,UserCode=s,Fv=s,Size=i4",
            "ssrface7=4,UID=i4,Pin=s,FaceID=i4,Valid=i4,Reserved=i4,ActiveTime=i4,VfCount=i4,Size=i4,Face=s",
            "timezone=5,TimezoneId=i4," + string.Join(",", from d in new[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Hol1", "Hol2", "Hol3" }
                                                          from n in "123" select d + "Time" + n + "=i4"),
            "holiday=6,Holiday=i4,HolidayType=i4,Loop=i4",
            "userauthorize=7,Pin=s,AuthorizeTimezoneId=i4,AuthorizeDoorId=i4",
            "firstcard=8,Pin=s,DoorID=i4,TimezoneID=i4",
            "multimcard=9,Index=i4,DoorId=i4,Group1=i4,Group2=i4,Group3=i4,Group4=i4,Group5=i4",
            "inoutfun=10,Index=i4,EventType=i4,InAddr=i4,OutType=i4,OutAddr=i4,OutTime=i4,Reserved=s");

        /// <summary>
        /// Connection parameters that DevServer.Connect takes in the InOutFunDal device test.
        /// </summary>
        private const string DeviceParameters = "protocol=TCP,ipaddress=127.0.0.1,port=4370,timeout=2000,passwd=";

        /// <summary>
        /// A new Guid per test instance means no two tests share a folder. Dispose deletes the
        /// folder recursively.
        /// </summary>
        private readonly string drive = Path.Combine(Path.GetTempPath(), "udisk_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Machine 1's data folder, which GetMachineDirectory returns for Machine() and from which
        /// the import methods read.
        /// </summary>
        private readonly DirectoryInfo dev;
        private readonly PullUDiskDal pull = new PullUDiskDal();
        private readonly StdUDiskDal std = new StdUDiskDal();

        public UDiskTests()
        {
            dev = Directory.CreateDirectory(Path.Combine(drive, "1_udata"));
            Environment.SetEnvironmentVariable("REMOVABLE_DRIVES", drive);
        }

        public void Dispose()
        {
            // The variable is cleared before the folder is deleted, so no later drive scan can
            // point at a path that is gone.
            Environment.SetEnvironmentVariable("REMOVABLE_DRIVES", null);
            Directory.Delete(drive, true);
        }

        private sealed class App : IApplication
        {
            /// <summary>
            /// The setter lets a test build an App whose DevServer is null.
            /// </summary>
            public DeviceServer DevServer { get; set; } = new DeviceServer();
        }

        private static Machines Machine(int number = 1, string desc = null)
        {
            // desc replaces the description only when it is not null, so an empty string passes
            // through as it is. MachineNumber picks the folder n_udata, and the other fields end
            // up in options.u.
            return new Machines { MachineNumber = number, sn = "SN" + number, device_type = 2, MachineAlias = "Door",
                                  FirmwareVersion = "1.0", UDataTableDescription = desc ?? TableDesc, FpVersion = 10 };
        }

        private static DirectoryInfo Write(DirectoryInfo dir, string file, string text)
        {
            File.WriteAllText(Path.Combine(dir.FullName, file), text);
            // Returning the folder lets several writes to one folder be nested on a single line.
            return dir;
        }

        private static string Text(DirectoryInfo dir, string file)
        {
            return File.ReadAllText(Path.Combine(dir.FullName, file));
        }

        private DirectoryInfo Folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(drive, name));
        }

        /// <summary>The rows of a table file as ImportUData reads them: values by ',', rows by '|'.</summary>
        private string Read(string table)
        {
            DataTable dt;
            // The description comes from dev's tabledesc.u, so the table read must be listed
            // there.
            string desc = RemovableDiskDataManager.GetTableDescDictionary(dev)[table];
            // A negative return is an error code, so only a non-negative result counts as a
            // successful read.
            Assert.True(RemovableDiskDataManager.ImportUData(Path.Combine(dev.FullName, table + ".u"), desc, out dt, Encoding.UTF8) >= 0);
            return string.Join("|", dt.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray)));
        }

        private static ObjInOutFun Fun(string index)
        {
            // InAddr and OutType are left at their unset values, which the inoutfun file later
            // shows by name.
            return new ObjInOutFun { Index = index, EventType = EventType.EF_REMOTEOPENDOOR, OutAddr = OutAddrType.Lock1, OutTime = 5 };
        }

        // ---- PullUDiskDal (.u files) ----

        [Fact]
        public void Pull_ExportedUsersComeBackThroughImport()
        {
            // Export needs tabledesc.u on the drive first; without it the export throws, as a
            // later test shows.
            Write(dev, "tabledesc.u", TableDesc);
            var users = new List<UserInfo>
            {
                new UserInfo { UserId = 5, BadgeNumber = "1005", Name = "Ann", CardNo = "123456", PassWord = "pw", MorecardGroupId = 2,
                               AccStartDate = new DateTime(2026, 1, 2), AccEndDate = new DateTime(2026, 12, 31), Privilege = 14 },
                new UserInfo { UserId = 6, BadgeNumber = "1006", Name = "Bob", CardNo = "0" },
            };
            // Both users are written. The first fills every mapped field, while the second has
            // only a badge, a name and a card of "0".
            Assert.Equal(2, pull.ExportUserInfo(users, dev, Machine()));

            List<UserInfo> back;
            // ImportUserInfo takes no folder and finds dev through the drive scan, returning the
            // rows in the order written.
            Assert.Equal(2, pull.ImportUserInfo(out back));
            UserInfo a = back[0], b = back[1];
            // MorecardGroupId goes out in the file and comes back as AccGroup.
            Assert.Equal(new object[] { 5, "1005", "Ann", "123456", "pw", 2, new DateTime(2026, 1, 2), new DateTime(2026, 12, 31), 14 },
                         new object[] { a.UserId, a.BadgeNumber, a.Name, a.CardNo, a.PassWord, a.AccGroup, a.AccStartDate, a.AccEndDate, a.Privilege });
            // A card "0" means no card; no group reads back as 0 (a number in the file); no dates mean no limits.
            Assert.Equal(new object[] { 6, "1006", "", 0, null, null }, new object[] { b.UserId, b.BadgeNumber, b.CardNo, b.AccGroup, b.AccStartDate, b.AccEndDate });
        }

        [Fact]
        public void Pull_ExportedFingerprintsVeinsAndFacesComeBackThroughImport()
        {
            Write(dev, "tabledesc.u", TableDesc);
            Machines m = Machine();
            // Entries without template data (and faces other than type 0) are not written.
            Assert.Equal(1, pull.ExportFingerPrint(new List<Template> { new Template { USERID = 5, Pin = "1005", FINGERID = 6, Flag = 3, TEMPLATE4 = new byte[] { 1, 2, 3 } },
                                                                    new Template { USERID = 6, FINGERID = 1, TEMPLATE3 = new byte[] { 1 } } }, dev, m));
            // The second vein has no template and is skipped.
            Assert.Equal(1, pull.ExportFingerVein(new List<FingerVein> { new FingerVein { Pin = "1005", FingerID = 2, DuressFlag = 1, UserCode = "u1", Template = new byte[] { 9, 8 } },
                                                                     new FingerVein { Pin = "1006" } }, dev, m));
            // The second face is of type 1, so it is skipped even though it carries a template.
            Assert.Equal(1, pull.ExportFaceTemplate(new List<FaceTemp> { new FaceTemp { UserId = 5, Pin = "1005", FaceId = 50, Valid = 1, Size = 3, Reserve = 4, ActiveTime = 7, VFCOUNT = 2, Template = new byte[] { 4, 5, 6 } },
                                                                     new FaceTemp { UserId = 6, FaceType = 1, Template = new byte[] { 1 } } }, dev, m));

            List<Template> fps;
            List<FingerVein> veins;
            List<FaceTemp> faces;
            // ImportFingerPrint's argument picks the version; with 10 it reads templatev10.u into
            // TEMPLATE4.
            Assert.Equal(1, pull.ImportFingerPrint(10, out fps));
            Assert.Equal(1, pull.ImportFingerVein(out veins));
            Assert.Equal(1, pull.ImportFaceTemplate(out faces));
            Template t = fps[0];
            // Flag 3 sets bit 0x10 of the finger on the drive; import masks it off and reads Flag from Valid.
            Assert.Equal(new object[] { 5, "1005", 6, 3, (short)3, "AQID" }, new object[] { t.USERID, t.Pin, t.FINGERID, t.Valid, t.Flag, Convert.ToBase64String(t.TEMPLATE4) });
            FingerVein v = veins[0];
            // Size is derived from the template's byte count, 2, and is not a value given on
            // export.
            Assert.Equal(new object[] { "1005", 2, 2, 1, "u1", "CQg=" }, new object[] { v.Pin, v.FingerID, v.Size, v.DuressFlag, v.UserCode, Convert.ToBase64String(v.Template) });
            FaceTemp f = faces[0];
            Assert.Equal(new object[] { 5, "1005", 50, 1, 3, 4, 7, 2, "BAUG" },
                         new object[] { f.UserId, f.Pin, f.FaceId, f.Valid, f.Size, f.Reserve, f.ActiveTime, f.VFCOUNT, Convert.ToBase64String(f.Template) });
        }

        [Fact]
        public void Pull_FingerprintVersionPicksTheTemplateAndImportDropsUnreadableRows()
        {
            Write(dev, "tabledesc.u", TableDesc);
            Machines m = Machine();
            // Version 9 exports TEMPLATE3 and ignores TEMPLATE4, so only the first template, which
            // has a TEMPLATE3, is written.
            m.FpVersion = 9;
            Assert.Equal(1, pull.ExportFingerPrint(new List<Template> { new Template { USERID = 5, FINGERID = 1, Flag = 1, TEMPLATE3 = new byte[] { 7 }, TEMPLATE4 = new byte[] { 8 } },
                                                                    new Template { USERID = 6, TEMPLATE4 = new byte[] { 8 } } }, dev, m));
            // Two rows are appended after the exported one: one with a non-numeric UID and one
            // with an empty template.
            File.AppendAllText(Path.Combine(dev.FullName, "templatev10.u"), "\r\nUID=x\tFingerID=1\tValid=1\tTemplate=AQ==\r\nUID=7\tFingerID=1\tValid=1\tTemplate=");

            List<Template> fps;
            // Reading as version 9 finds no rows in this file. Reading as version 10 keeps only
            // the exported row, with its TEMPLATE3 bytes now in TEMPLATE4.
            Assert.Equal(0, pull.ImportFingerPrint(9, out fps));
            Assert.Equal(1, pull.ImportFingerPrint(10, out fps));
            Assert.Equal(new byte[] { 7 }, fps[0].TEMPLATE4);
        }

        [Fact]
        public void Pull_AccessTablesWriteFilesThatImportUDataReads()
        {
            Write(dev, "tabledesc.u", TableDesc);
            Machines m = Machine();
            DateTime day = new DateTime(2026, 5, 1);
            var seg = new AccTimeseg { id = 1, sunday_start1 = day.AddHours(8.5), sunday_end1 = day.AddHours(17.75), monday_start1 = day.AddHours(9) };
            Assert.True(pull.ExportTimeZone(new List<AccTimeseg> { seg }, dev, m) > 0);
            // The first holiday runs over three days, and the second ends a day before it starts.
            Assert.True(pull.ExportHoliday(new List<AccHolidays> { new AccHolidays { holiday_type = 2, loop_by_year = 1, start_date = day, end_date = day.AddDays(2) },
                                                                   new AccHolidays { holiday_type = 3, start_date = day, end_date = day.AddDays(-1) } }, dev, m) > 0);
            Assert.True(pull.ExportAuthorize(new List<ObjUserAuthorize> { new ObjUserAuthorize { Pin = "1005", AuthorizeTimezoneId = 1, AuthorizeDoorId = 15 } }, dev, m) > 0);
            Assert.True(pull.ExportFirstCard(new List<ObjFirstCard> { new ObjFirstCard { Pin = "1005", DoorID = 2, TimezoneID = 1 } }, dev, m) > 0);
            // Groups 3 to 5 are left unset and read back as 0.
            Assert.True(pull.ExportMultiCard(new List<ObjMultimCard> { new ObjMultimCard { Index = "1", DoorId = 2, Group1 = 3, Group2 = 4 } }, dev, m) > 0);
            Assert.True(pull.ExportInOutFun(new List<ObjInOutFun> { Fun("1") }, dev, m) > 0);

            // 08:30-17:45 packs as (830 << 16) | 1745; a range without its end is 0.
            Assert.Equal("1,54396625,0,0,0" + string.Concat(Enumerable.Repeat(",0", 26)), Read("timezone"));
            // One row a day, both ends included; a holiday that ends before it starts gives none.
            Assert.Equal("20260501,2,1|20260502,2,1|20260503,2,1", Read("holiday"));
            Assert.Equal("1005,1,15", Read("userauthorize"));
            Assert.Equal("1005,2,1", Read("firstcard"));
            Assert.Equal("1,2,3,4,0,0,0", Read("multimcard"));
            // InAddr and OutType come back as the text of their unset values, and Reserved as an
            // empty last value.
            Assert.Equal("1,EF_REMOTEOPENDOOR,HD7220,InBuiltRelay,Lock1,5,", Read("inoutfun"));
        }

        [Fact]
        public void Pull_InitializeFilesCreatesDescriptionOptionsAndEmptyTables()
        {
            var dir = new DirectoryInfo(Path.Combine(drive, "2_udata"));
            // With an empty description, InitializeFiles fails before creating the folder.
            Assert.False(pull.InitializeFiles(dir, Machine(2, "")));
            Assert.False(Directory.Exists(dir.FullName));

            Assert.True(pull.InitializeFiles(dir, Machine(2)));
            Assert.Equal(TableDesc, Text(dir, "tabledesc.u"));
            // options.u has seven lines: type, number, alias, serial number and firmware from the
            // machine, then user and finger counts of 0.
            Assert.Equal("MachineType=2\r\nDeviceID=2\r\nDeviceName=Door\r\nSN=SN2\r\nFirmVer=1.0\r\nUserCnt=0\r\nFingerCnt=0", Text(dir, "options.u"));
            // Every table that the description names gets an empty file.
            Assert.All(RemovableDiskDataManager.ConstructTableDescDic(TableDesc).Keys, t => Assert.Equal("", Text(dir, t + ".u")));

            // A description already on the drive is kept, and its tables are emptied.
            Write(Write(Write(dir, "tabledesc.u", "user=1,Pin=s"), "options.u", "SN=OLD"), "user.u", "Pin=1");
            Assert.True(pull.InitializeFiles(dir, Machine(2)));
            Assert.Equal(new[] { "user=1,Pin=s", "SN=OLD", "" }, new[] { Text(dir, "tabledesc.u"), Text(dir, "options.u"), Text(dir, "user.u") });
        }

        [Fact]
        public void Pull_ExportNeedsATableDescriptionUnlessThereIsNothingToWrite()
        {
            var rows = new List<ObjFirstCard> { new ObjFirstCard { Pin = "1" } };
            // Export throws ArgumentException both without tabledesc.u and when the description
            // lacks firstcard. An empty list returns 0 even with that incomplete description.
            Assert.Throws<ArgumentException>(() => pull.ExportFirstCard(rows, dev, Machine()));
            Write(dev, "tabledesc.u", "user=1,Pin=s");
            Assert.Throws<ArgumentException>(() => pull.ExportFirstCard(rows, dev, Machine()));
            Assert.Equal(0, pull.ExportFirstCard(new List<ObjFirstCard>(), dev, Machine()));
        }

        // ---- StdUDiskDal (.dat files on the drive root) ----

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Std_UsersRoundTrip(bool tft)
        {
            // The Std format writes its files to the drive root, not to a machine folder.
            var root = new DirectoryInfo(drive);
            Machines m = Machine();
            m.IsTFTMachine = tft;
            var users = new List<UserInfo>
            {
                new UserInfo { UserId = 5, BadgeNumber = "1005", Name = "Ann", PassWord = "12", CardNo = "123456", Privilege = 14, AccGroup = 3 },
                new UserInfo { UserId = 6, BadgeNumber = "", Name = "Bob", CardNo = "" },
            };
            // The second user counts as written, even with a blank badge and card.
            Assert.Equal(2, std.ExportUserInfo(users, root, m));

            List<UserInfo> back;
            // The tft flag given to import matches the machine setting that was used on export.
            Assert.Equal(2, std.ImportUserInfo(out back, 9, tft));
            UserInfo a = back[0];
            // Every user is written with group 1 and time zones 1 ({1,0,0,1} on TFT).
            Assert.Equal(new object[] { 5, "1005", "Ann", "12", "123456", 14, 1, tft ? "1,0,0,1" : "1" },
                         new object[] { a.UserId, a.BadgeNumber, a.Name, a.PassWord, a.CardNo, a.Privilege, a.AccGroup, a.TimeZones });
            // Without a badge the PIN stands in; card 0 is no card.
            Assert.Equal(new[] { "6", "" }, new[] { back[1].BadgeNumber, back[1].CardNo });
        }

        [Theory]
        [InlineData(9)]
        [InlineData(10)]
        public void Std_FingerprintsRoundTrip(int version)
        {
            var root = new DirectoryInfo(drive);
            Machines m = Machine();
            m.FpVersion = version;
            // InitializeFiles creates only the template files of the machine's version, plus
            // user.dat and ssrface.dat for both versions.
            Assert.True(std.InitializeFiles(root, m));
            Assert.Equal(new[] { version != 10, version == 10, version == 10, true, true },
                         new[] { "template.dat", "template.fp10", "template.fp10.1", "user.dat", "ssrface.dat" }.Select(f => File.Exists(Path.Combine(drive, f))));

            // Seven data bytes followed by six zeros show how each format treats trailing zeros.
            byte[] tpl = { 1, 2, 3, 4, 5, 6, 7, 0, 0, 0, 0, 0, 0 };
            // The second template has no data, so only one is written.
            Assert.Equal(1, std.ExportFingerPrint(new List<Template> { new Template { USERID = 5, FINGERID = 6, Flag = 3, Valid = 1, TEMPLATE3 = tpl, TEMPLATE4 = tpl },
                                                                   new Template { USERID = 6, FINGERID = 2 } }, root, m));
            List<Template> back;
            Assert.Equal(1, std.ImportFingerPrint(version, out back));
            Template t = back[0];
            Assert.Equal(new[] { 5, 6 }, new[] { t.USERID, t.FINGERID });
            if (version == 10)
            {
                // fp10 keeps Flag as Valid and the template as given.
                Assert.Equal(new object[] { 3, (short)3, tpl }, new object[] { t.Valid, t.Flag, t.TEMPLATE4 });
            }
            else
            {
                // v9 keeps Valid, and six trailing zero bytes are taken for padding.
                Assert.Equal(new object[] { 1, "5", tpl.Take(7).ToArray() }, new object[] { t.Valid, t.Pin, t.TEMPLATE3 });
            }
        }

        [Fact]
        public void Std_GeneralFacesRoundTrip()
        {
            var root = new DirectoryInfo(drive);
            var faces = new List<FaceTemp>
            {
                new FaceTemp { UserId = 5, FaceId = 50, Valid = 1, Reserve = 2, ActiveTime = 7, VFCOUNT = 3, Template = new byte[] { 1, 2, 3 }, FaceType = 1 },
                new FaceTemp { UserId = 5, FaceId = 0, Template = new byte[] { 4 }, FaceType = 1 },
                new FaceTemp { UserId = 70000, Template = new byte[] { 4 }, FaceType = 1 },
                new FaceTemp { UserId = 6, Template = new byte[] { 4 }, FaceType = 0 },
            };
            // The count takes a face 50 for 15 and a face under 15 for 1; faces past 16-bit PINs or of
            // another type are left out.
            Assert.Equal(16, std.ExportFaceTemplate(faces, root, Machine()));

            List<FaceTemp> back;
            // Both faces of user 5 come back in the order written.
            Assert.Equal(2, std.ImportFaceTemplate(out back));
            FaceTemp f = back[0];
            Assert.Equal(new object[] { 5, 50, 1, 2, 7, 3, 3, (byte)FaceType.General, new byte[] { 1, 2, 3 } },
                         new object[] { f.UserId, f.FaceId, f.Valid, f.Reserve, f.ActiveTime, f.VFCOUNT, f.Size, f.FaceType, f.Template.Take(f.Size).ToArray() });
            // The face written with id 0 keeps id 0.
            Assert.Equal(new[] { 5, 0 }, new[] { back[1].UserId, back[1].FaceId });
        }

        [Fact]
        public void Std_ImportTransactionMapsStatesAndVerification()
        {
            string file = Path.Combine(drive, "1_attlog.txt");
            // The log has five records and an empty line. The last record has only three fields
            // and is dropped, which leaves 4. The literal t is kept as the time text.
            File.WriteAllText(file, "1\t2026-05-01 08:00:00\t1\t0\t0\t0\r\n2\tt\t1\t5\t1\t0\n\n3\tt\t1\t7\t2\t0\r\n4\tt\t1\t3\t25\t0\r\n5\t6\t7\r\n");
            List<ObjTransAction> back;
            // A state of 5 gives (5 << 4) | 1 = 81, so 5 counts as out, and 7 gives 112 | 2 = 114.
            // Verification codes 0, 1 and 2 map to PSW_ONLY, FP_ONLY and CARD_ONLY, and 25 maps to
            // NULL.
            Assert.Equal(4, std.ImportTransaction(file, out back, Machine()));
            // The in/out state is (state << 4) | in 0, out 1, other 2; state 7 is a remote door opening.
            Assert.Equal("1:2026-05-01 08:00:00:0:PSW_ONLY:NULL|2:t:81:FP_ONLY:NULL|3:t:114:CARD_ONLY:EF_REMOTEOPENDOOR|4:t:48:NULL:NULL",
                         string.Join("|", back.Select(t => string.Join(":", t.Pin, t.Time_second, t.InOutState, t.Verified, t.EventType))));
            // No record carries a card number, and every DoorID is 1.
            Assert.All(back, t => Assert.Equal("/1", t.Cardno + "/" + t.DoorID));

            // The extended user format takes the device's code as it is, 0 when past 20.
            Machines ext = Machine();
            ext.UserExtFmt = 1;
            std.ImportTransaction(file, out back, ext);
            // Code 25 becomes 0 and takes code 0's name, while code 2 has no name in this mapping
            // and prints as 2.
            Assert.Equal("UserIDValid,FP_ONLY,2,UserIDValid", string.Join(",", back.Select(t => t.Verified)));
        }

        // ---- RemovableDiskDataManager ----

        [Fact]
        public void GetOptionDic_KeysFoldersBySerialNumber()
        {
            // Only the first non-empty SN line of a file is used.
            Write(dev, "options.u", "DeviceID=1\r\nSN=abc1\r\nSN=other");
            // An empty SN line is passed over in favour of the next one.
            Write(Folder("2_udata"), "options.u", "SN=\r\nSN=xyz2");
            // A folder without options.u is left out of the dictionary.
            Folder("3_udata");
            // This folder is left out even though it has an SN.
            Write(Folder("a_b_udata"), "options.u", "SN=zzz");

            var dic = RemovableDiskDataManager.GetOptionDic(RemovableDiskDataManager.GetRemovableDiskList()[0]);
            // Keys are the serial numbers in upper case, and each value points at its folder.
            Assert.Equal(new[] { "ABC1:1_udata", "XYZ2:2_udata" }, dic.Select(p => p.Key + ":" + p.Value.Directory.Name).OrderBy(s => s));
        }

        [Fact]
        public void GetMachineDirectory_EmptiesOldDataButKeepsDescriptionAndOptions()
        {
            // The description lists user and holiday, but holiday.u does not exist yet.
            Write(Write(Write(Write(dev, "tabledesc.u", "user=1,Pin=s\r\nholiday=6,Holiday=i4"), "options.u", "SN=OLD"), "user.u", "Pin=1"), "note.txt", "keep");
            var di = RemovableDiskDataManager.GetRemovableDiskList()[0];

            Assert.Equal(dev.FullName, RemovableDiskDataManager.GetMachineDirectory(Machine(), di).FullName);
            // Table files named by the folder's own description are emptied or created empty,
            // while other files keep their content.
            Assert.Equal(new[] { "user=1,Pin=s\r\nholiday=6,Holiday=i4", "SN=OLD", "", "", "keep" },
                         new[] { "tabledesc.u", "options.u", "user.u", "holiday.u", "note.txt" }.Select(f => Text(dev, f)));

            // A new folder needs the machine's description.
            Assert.Null(RemovableDiskDataManager.GetMachineDirectory(Machine(3, ""), di));
            Assert.False(Directory.Exists(Path.Combine(drive, "3_udata")));
            DirectoryInfo made = RemovableDiskDataManager.GetMachineDirectory(Machine(2), di);
            Assert.Equal(TableDesc, Text(made, "tabledesc.u"));
            Assert.Contains("\r\nSN=SN2\r\n", Text(made, "options.u"));
            // The count is ten table files plus tabledesc.u and options.u.
            Assert.Equal(10, made.GetFiles("*.u").Length - 2);
        }

        [Fact]
        public void GetData_LogsADecodeErrorAndSkipsThatFolder()
        {
            Write(dev, "tabledesc.u", TableDesc);
            // One user is written to machine 1's folder.
            pull.ExportUserInfo(new List<UserInfo> { new UserInfo { UserId = 1, BadgeNumber = "1001" } }, dev, Machine());
            // The same row with a field the description lacks cannot be decoded; a folder without a description is not read.
            DirectoryInfo bad = Write(Write(Folder("2_udata"), "tabledesc.u", TableDesc), "user.u", Text(dev, "user.u") + "\tShoeSize=44");
            // Folder 3 holds a valid user file but no description.
            Write(Folder("3_udata"), "user.u", Text(dev, "user.u"));

            List<UserInfo> users;
            // Only folder 1's user is imported. Folder 2's decode failure is logged and skipped
            // rather than thrown, and folder 3 is not read.
            Assert.Equal(1, pull.ImportUserInfo(out users));
            Assert.Equal("1001", users[0].BadgeNumber);
            string badFile = Path.Combine(bad.FullName, "user.u");
            // The log line names the file that failed and carries the code -4.
            Assert.Contains(File.ReadAllLines(SysLogServer.LogFile), l => l.Contains("ResolveUDataError:File=" + badFile) && l.Contains("(-4)"));

            DataTable dt;
            // A missing file returns -17, and an empty file returns 0 rows.
            Assert.Equal(-17, RemovableDiskDataManager.ImportUData(Path.Combine(drive, "none.u"), TableDesc, out dt, null));
            Write(dev, "user.u", "");
            Assert.Equal(0, RemovableDiskDataManager.ImportUData(Path.Combine(dev.FullName, "user.u"), TableDesc, out dt, null));
            // The zeros after the decoded text are no row, even of a one-field table.
            Write(dev, "user.u", "Pin=7\t");
            Assert.Equal(1, RemovableDiskDataManager.ImportUData(Path.Combine(dev.FullName, "user.u"), "user=1,Pin=s", out dt, null));
            Assert.Equal(new[] { "7" }, dt.Rows.Cast<DataRow>().Select(r => r[0].ToString()));
        }

        // ---- InOutFunDal on the stand-in device, and DataConvert ----

        [Fact]
        public void InOutFun_AddsListsCountsAndDeletesOnTheDevice()
        {
            var app = new App();
            // The connection must succeed before the DAL is used. The finally block disconnects
            // even when an assertion fails.
            Assert.True(app.DevServer.Connect(DeviceParameters));
            try
            {
                var dal = new InOutFunDal(app);
                Assert.Equal(0, dal.Add(Fun("1")));
                Assert.Equal(0, dal.Add(new List<ObjInOutFun> { Fun("2"), Fun("3"), Fun("4") }));
                int ret = 0;
                // GetList reports the count through ret and lists the entries in the order they
                // were added.
                List<ObjInOutFun> list = dal.GetList(ref ret);
                Assert.Equal(4, ret);
                Assert.Equal("1,2,3,4", string.Join(",", list.Select(f => f.Index)));
                Assert.Equal(new object[] { EventType.EF_REMOTEOPENDOOR, OutAddrType.Lock1, 5 }, new object[] { list[3].EventType, list[3].OutAddr, list[3].OutTime });
                // GetAllCount takes a filter string; without one it counts all four entries.
                Assert.Equal(new[] { 4, 1 }, new[] { dal.GetAllCount(), dal.GetAllCount("Index=2", "") });

                Assert.Equal(0, dal.Delete(Fun("1")));
                // Entries without an Index are left out of the batch's filter.
                Assert.Equal(0, dal.Delete(new List<ObjInOutFun> { Fun("2"), new ObjInOutFun(), Fun("3") }));
                // A batch with no Index at all deletes nothing.
                Assert.Equal(-999, dal.Delete(new List<ObjInOutFun> { new ObjInOutFun() }));
                // Only 4 remains after entries 1, 2 and 3 are deleted.
                Assert.Equal("4", dal.GetList("", "", ref ret).Single().Index);
                // Delete with no arguments clears every entry, after which GetList returns null
                // rather than an empty list.
                Assert.Equal(0, dal.Delete());
                Assert.Equal(0, dal.GetAllCount());
                Assert.Null(dal.GetList(ref ret));
            }
            finally
            {
                app.DevServer.Disconnect();
            }
        }

        [Fact]
        public void InOutFun_ErrorsComeBackAsCodes()
        {
            // Not connected: the device's own code is passed on.
            var dal = new InOutFunDal(new App());
            int ret = 0;
            // Without Connect, Add returns -1 and GetList returns null with -1 in ret.
            Assert.Equal(-1, dal.Add(Fun("1")));
            Assert.Null(dal.GetList(ref ret));
            Assert.Equal(-1, ret);
            // Nothing to send, or a call that throws: -999.
            Assert.Equal(new[] { -999, -999, -999 }, new[] { dal.Add(new List<ObjInOutFun>()), dal.Delete((ObjInOutFun)null), dal.Delete((List<ObjInOutFun>)null) });
            var broken = new InOutFunDal(new App { DevServer = null });
            // With DevServer null, each call fails inside the DAL, which answers -999.
            Assert.Equal(new[] { -999, -999, -999 }, new[] { broken.Add(Fun("1")), broken.GetAllCount(), broken.Delete() });
        }

        [Fact]
        public void InitModel_FillsPropertiesFromBothRecordForms()
        {
            var a = new ObjInOutFun { Reserved = "old" };
            // This is the first record form: a comma list of names and a matching comma list of
            // values.
            DataConvert.InitModel(a, "index,EventType,OutAddr,OutTime,Reserved", "7,8,nope,x,");
            // Names match in any case; bad enum text falls back, a bad number and an empty value change nothing.
            Assert.Equal(new object[] { "7", EventType.EF_REMOTEOPENDOOR, OutAddrType.Lock1, 0, "old" }, new object[] { a.Index, a.EventType, a.OutAddr, a.OutTime, a.Reserved });
            // With fewer values than names, Index is not set to 9 and stays 7.
            DataConvert.InitModel(a, "Index,OutTime", "9");
            Assert.Equal("7", a.Index);

            var b = new ObjInOutFun { EventType = EventType.EF_REMOTEOPENDOOR };
            // This is the second record form: a leading ~ followed by tab-separated name=value
            // pairs.
            DataConvert.InitModel(b, "~Index=9\tEventType=junk\tOutType=0\tOutTime=12\tReserved=a=b");
            // Unknown enum text here sets EventType.Normal instead of keeping the previous value,
            // and a value that itself contains = leaves Reserved null.
            Assert.Equal(new object[] { "9", EventType.Normal, 12, null }, new object[] { b.Index, b.EventType, b.OutTime, b.Reserved });
        }
    }
}
