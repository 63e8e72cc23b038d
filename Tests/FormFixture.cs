using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using OBMEVAN.Access;
using OBMEVAN.Data.DBUtility;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OBMEVAN.Tests
{
    /// <summary>
    /// The window as the program starts it, on a temporary database and a temporary folder in
    /// REMOVABLE_DRIVES. Message boxes are answered from a timer and their texts kept.
    /// </summary>
    public sealed class FormFixture : IDisposable
    {
        public readonly string Drive = Path.Combine(Path.GetTempPath(), "obmevan-udisk-" + Guid.NewGuid().ToString("N"));
        readonly string database = Path.Combine(Path.GetTempPath(), "obmevan-form-" + Guid.NewGuid().ToString("N") + ".mdb");
        public ACCESSManagement Form;
        public readonly List<string> Messages = new List<string>();
        public DialogResult Answer = DialogResult.Yes;

        public FormFixture()
        {
            Directory.CreateDirectory(Drive);
            Environment.SetEnvironmentVariable("REMOVABLE_DRIVES", Drive);
            MainForm._ia = new MainForm();
            MainForm.ConnectionString = DbHelperOleDb.connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + database;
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
            File.Delete(database);
        }
    }
}
