/*
 * Sets the shared state in MainForm from the configuration file, then runs the ACCESSManagement
 * window on this thread until it closes.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace OBMEVAN.Access
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            MainForm._ia = new MainForm();
            // Throws before any window opens when the configuration has no "OleDb" entry.
            MainForm.ConnectionString = ConfigurationManager.ConnectionStrings["OleDb"].ConnectionString;
            MainForm.dataBaseType = ConfigurationManager.AppSettings["DataBaseType"];
            Application.EnableVisualStyles();
            Application.Run(new ACCESSManagement());
        }
    }
}
