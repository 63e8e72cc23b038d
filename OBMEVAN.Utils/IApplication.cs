namespace OBMEVAN.Framework
{
    /// <summary>
    /// The running program as the libraries see it; the program's MainForm implements it.
    /// </summary>
    public interface IApplication
    {
        /// <summary>
        /// The program's connection to a device, which the device-table DALs use.
        /// </summary>
        DeviceServer DevServer { get; }
    }
}
