using System;
using System.Runtime.InteropServices;

namespace OBMEVAN.Framework
{
    /// <summary>
    /// The program's connection to an access-control device, over the device SDK plcommpro.dll.
    /// Until Connect succeeds the handle is empty and every call answers the SDK's error.
    /// </summary>
    public class DeviceServer
    {
        [DllImport("plcommpro.dll", EntryPoint = "Connect")]
        private static extern IntPtr Connect_(string Parameters);

        [DllImport("plcommpro.dll", EntryPoint = "Disconnect")]
        private static extern void Disconnect_(IntPtr h);

        [DllImport("plcommpro.dll", EntryPoint = "SetDeviceData")]
        private static extern int SetDeviceData_(IntPtr h, string tablename, string data, string options);

        [DllImport("plcommpro.dll", EntryPoint = "GetDeviceData")]
        private static extern int GetDeviceData_(IntPtr h, ref byte buffer, int buffersize, string tablename, string filename, string filter, string options);

        [DllImport("plcommpro.dll", EntryPoint = "GetDeviceDataCount")]
        private static extern int GetDeviceDataCount_(IntPtr h, string tablename, string filter, string options);

        [DllImport("plcommpro.dll", EntryPoint = "DeleteDeviceData")]
        private static extern int DeleteDeviceData_(IntPtr h, string tablename, string data, string options);

        private IntPtr handle = IntPtr.Zero;

        /// <summary>
        /// Parameters as the SDK takes them, e.g. "protocol=TCP,ipaddress=...,port=4370,timeout=2000,passwd=".
        /// </summary>
        public bool Connect(string parameters)
        {
            Disconnect();
            handle = Connect_(parameters);
            return handle != IntPtr.Zero;
        }

        public void Disconnect()
        {
            if (handle != IntPtr.Zero)
            {
                Disconnect_(handle);
                handle = IntPtr.Zero;
            }
        }

        public int SetDeviceData(string table, string data, string options)
        {
            return SetDeviceData_(handle, table, data, options);
        }

        /// <summary>
        /// Fills buffer with a header line of field names and one comma line a row; answers the row count, negative on error.
        /// </summary>
        public int GetDeviceData(byte[] buffer, string table, string fieldNames, string filter, string options)
        {
            return GetDeviceData_(handle, ref buffer[0], buffer.Length, table, fieldNames, filter, options);
        }

        public int GetDeviceDataCount(string table, string filter, string options)
        {
            return GetDeviceDataCount_(handle, table, filter, options);
        }

        public int DeleteDeviceData(string table, string data, string options)
        {
            return DeleteDeviceData_(handle, table, data, options);
        }
    }
}
