extern alias oledb;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using OBMEVAN.Access;
using OBMEVAN.Data.BLL;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.Model;
using Xunit;
using OleDbParameter = oledb::System.Data.OleDb.OleDbParameter;
using OleDbType = oledb::System.Data.OleDb.OleDbType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OBMEVAN.Tests
{
    /// <summary>
    /// A temporary database file, made the current one (DbHelperOleDb's connection string is
    /// static, so the tests run one at a time); the OLE DB stand-in creates it at first use.
    /// </summary>
    public class TempDatabase : IDisposable
    {
        public readonly string ConnectionString;
        readonly string file = Path.Combine(Path.GetTempPath(), "obmevan-" + Guid.NewGuid().ToString("N") + ".mdb");

        public TempDatabase()
        {
            ConnectionString = DbHelperOleDb.connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + file;
        }

        public void Dispose()
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// The window as the program starts it, on a temporary database and a temporary folder in
    /// REMOVABLE_DRIVES. Message boxes are answered from a timer and their texts kept.
    /// </summary>
    public sealed class FormFixture : IDisposable
    {
        public readonly string Drive = Path.Combine(Path.GetTempPath(), "obmevan-udisk-" + Guid.NewGuid().ToString("N"));
        readonly TempDatabase database = new TempDatabase();
        public ACCESSManagement Form;
        public readonly List<string> Messages = new List<string>();
        public DialogResult Answer = DialogResult.Yes;

        public FormFixture()
        {
            Directory.CreateDirectory(Drive);
            Environment.SetEnvironmentVariable("REMOVABLE_DRIVES", Drive);
            MainForm._ia = new MainForm();
            MainForm.ConnectionString = database.ConnectionString;
            MainForm.dataBaseType = "OleDb";
        }

        /// <summary>Opens the window, as Program.Main does, once the test has seeded the database.</summary>
        public ACCESSManagement Open()
        {
            Form = new ACCESSManagement();
            Form.Show();
            Application.DoEvents();
            return Form;
        }

        /// <summary>
        /// A device's table description in the stand-in's form, one line a table, with the fields
        /// the window's export writes; fp10 names the templatev10 table, else the 9.0 template one.
        /// </summary>
        public static string TableDescription(bool fp10)
        {
            return string.Join("\r\n",
                "user=1,UID=i4,CardNo=i4,Pin=s,Password=s,Group=i4,StartTime=i4,EndTime=i4,Name=s,Privilege=i4,SuperAuthorize=i4",
                "userauthorize=2,Pin=s,AuthorizeTimezoneId=i4,AuthorizeDoorId=i4",
                "holiday=3,Holiday=i4,HolidayType=i4,Loop=i4",
                "timezone=4,TimezoneId=i4," + string.Join(",", from d in new[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Hol1", "Hol2", "Hol3" }
                                                          from n in "123" select d + "Time" + n + "=i4"),
                fp10 ? "templatev10=6,Size=i4,UID=i4,Pin=s,FingerID=i4,Valid=i4,Template=s,Resverd=s,EndTag=i4"
                     : "template=7,Size=i4,Pin=s,FingerID=i4,Valid=i4,Template=s") + "\r\n";
        }

        /// <summary>9.0 (Template3) and 10.0 (Template4) fingerprint bytes of a finger.</summary>
        public static byte[] Fingerprint(int finger, bool fp10)
        {
            return Enumerable.Range(1, fp10 ? 80 : 50).Select(i => (byte)(i * (fp10 ? 3 : 1) + finger)).ToArray();
        }

        /// <summary>
        /// Seeds the access data: users 1001 (张三, card 123456, password 1234, finger 0),
        /// 1002 (Li Si, privilege 14, finger 6) and 1003 (王五, card 7788, no finger, no level);
        /// time zone 1 (every day and holiday type: 08:00-12:00, 13:00-17:30, 19:00-21:00);
        /// holidays 2024-10-01..03 (type 1, yearly) and 2025-01-01 (type 2); level 1 on zone 1
        /// for 1001 and 1002, with door 1 of the access machines ID 1 (number 5, fp10
        /// description), ID 2 (number 6, 9.0 description) and ID 3 (number 7, no description).
        /// </summary>
        public void SeedAccessData()
        {
            UserInfoBll users = new UserInfoBll(MainForm._ia);
            int zhang = users.Add(new UserInfo { BadgeNumber = "1001", Name = "张三", CardNo = "123456", PassWord = "1234", AccGroup = 1 });
            int li = users.Add(new UserInfo { BadgeNumber = "1002", Name = "Li Si", AccGroup = 1, Privilege = 14 });
            users.Add(new UserInfo { BadgeNumber = "1003", Name = "王五", CardNo = "7788", AccGroup = 1 });
            TemplateBll templates = new TemplateBll(MainForm._ia);
            foreach (var t in new[] { new { User = zhang, Finger = 0 }, new { User = li, Finger = 6 } })
                templates.Add(new Template { USERID = t.User, FINGERID = t.Finger, Valid = 1, Flag = 1,
                    TEMPLATE3 = Fingerprint(t.Finger, false), TEMPLATE4 = Fingerprint(t.Finger, true) });

            AccTimeseg zone = new AccTimeseg { id = 1, timeseg_name = "Office" };
            int[] hours = { 800, 1200, 1300, 1730, 1900, 2100 };
            foreach (PropertyInfo p in typeof(AccTimeseg).GetProperties().Where(p => p.PropertyType == typeof(DateTime?)))
            {
                int slot = (p.Name.Contains("_start") ? 0 : 1) + 2 * (p.Name.Last() - '1');
                p.SetValue(zone, new DateTime(2000, 1, 1, hours[slot] / 100, hours[slot] % 100, 0));
            }
            new AccTimesegBll(MainForm._ia).Add(zone);
            AccHolidaysBll holidays = new AccHolidaysBll(MainForm._ia);
            holidays.Add(new AccHolidays { holiday_name = "National Day", holiday_type = 1, loop_by_year = 1,
                start_date = new DateTime(2024, 10, 1), end_date = new DateTime(2024, 10, 3) });
            holidays.Add(new AccHolidays { holiday_name = "New Year", holiday_type = 2, loop_by_year = 0,
                start_date = new DateTime(2025, 1, 1), end_date = new DateTime(2025, 1, 1) });

            Exec("insert into acc_levelset (id, level_name, level_timeseg_id) values (?,?,?)", 1, "All doors", 1);
            foreach (int user in new[] { zhang, li })
                new AccLevelsetEmpBll(MainForm._ia).Add(new AccLevelsetEmp { acclevelset_id = 1, employee_id = user });
            string machine = "insert into Machines (ID, MachineNumber, MachineAlias, device_type, device_name, sn, FirmwareVersion, utabledesc, FpVersion) values (?,?,?,?,?,?,?,?,?)";
            Exec(machine, 1, 5, "Front", (int)DeviceTypeName.ACCESS, "Front door", "SN0005", "Ver 6.60", Encoding.Default.GetBytes(TableDescription(true)), 10);
            Exec(machine, 2, 6, "Back", (int)DeviceTypeName.ACCESS, "Back door", "SN0006", "Ver 6.60", Encoding.Default.GetBytes(TableDescription(false)), 9);
            Exec(machine, 3, 7, "Gate", (int)DeviceTypeName.ACCESS, "Gate", "SN0007", "Ver 6.60", DBNull.Value, 9);
            for (int id = 1; id <= 3; id++)
                new AccLevelsetDoorGroupBll(MainForm._ia).Add(new AccLevelsetDoorGroup { acclevelset_id = 1, accdoor_no_exp = 1, accdoor_device_id = id });
        }

        /// <summary>Runs SQL with positional parameters on the current database; asserts one row changed.</summary>
        public static void Exec(string sql, params object[] values)
        {
            Assert.Equal(1, DbHelperOleDb.ExecuteSql(sql, values.Select((v, i) => new OleDbParameter("@p" + i,
                v is int ? OleDbType.Integer : v is DateTime ? OleDbType.Date : v is byte[] ? OleDbType.Binary : OleDbType.VarChar, 0) { Value = v }).ToArray()));
        }

        public T Get<T>(string field)
        {
            return (T)typeof(ACCESSManagement).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        }

        /// <summary>Runs a private handler of the window, answering every message box it shows.</summary>
        public void Run(string handler, params object[] args)
        {
            MethodInfo method = typeof(ACCESSManagement).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            Answering(() => method.Invoke(Form, args.Length > 0 || method.GetParameters().Length == 0 ? args : new object[] { Form, EventArgs.Empty }));
        }

        /// <summary>Clicks a button of the window, through the handler its Click event is wired to.</summary>
        public void Click(string button)
        {
            Answering(() => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Get<Control>(button), new object[] { EventArgs.Empty }));
        }

        void Answering(Action action)
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    Messages.Add(string.Join(" ", box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                        .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box))));
                    Button button = AllControls(box).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == Answer.ToString())
                        ?? AllControls(box).OfType<Button>().First();
                    button.PerformClick();
                }
            };
            timer.Start();
            try
            {
                action();
                Application.DoEvents();
            }
            finally
            {
                timer.Stop();
            }
        }

        static IEnumerable<Control> AllControls(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
        }

        public void Dispose()
        {
            if (Form != null)
                Form.Dispose();
            Environment.SetEnvironmentVariable("REMOVABLE_DRIVES", null);
            Directory.Delete(Drive, true);
            database.Dispose();
        }
    }
}
