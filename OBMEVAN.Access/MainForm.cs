using OBMEVAN.Framework;

namespace OBMEVAN.Access
{
    /// <summary>
    /// The program's shared state, set at start: its settings and, as the program's
    /// IApplication, its connection to a device.
    /// </summary>
    public class MainForm : IApplication
    {
        public static IApplication _ia;
        public static string ConnectionString;
        public static string dataBaseType;

        private readonly DeviceServer devServer = new DeviceServer();

        public DeviceServer DevServer
        {
            get { return devServer; }
        }
    }
}
