using System.Collections.Generic;
using System.Text;
using OBMEVAN.Framework;

namespace OBMEVAN.MachinesManager
{
    /// <summary>
    /// Base of the device-table DALs: they reach the device through the program's device server.
    /// </summary>
    public abstract class BaseServer
    {
        private const int BufferSize = 4 * 1024 * 1024;

        protected DeviceServer m_devServer;

        protected BaseServer(IApplication ia)
        {
            m_devServer = ia.DevServer;
        }

        /// <summary>
        /// The model object that GetList fills for each row of the device table.
        /// </summary>
        public abstract object GetModelEvent();

        /// <summary>
        /// Reads the device table: a header line of column names, then one comma line a row. ret is
        /// the device's answer, negative on error (then null is returned).
        /// </summary>
        public List<object> GetList(string filter, string options, string tableName, ref int ret)
        {
            byte[] buffer = new byte[BufferSize];
            ret = m_devServer.GetDeviceData(buffer, tableName, "*", filter, options);
            if (ret < 0)
            {
                return null;
            }
            string[] lines = Encoding.Default.GetString(DataConvert.GetDataBuffer(buffer)).Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            List<object> list = new List<object>();
            for (int i = 1; i < lines.Length; i++)
            {
                object model = GetModelEvent();
                DataConvert.InitModel(model, lines[0], lines[i]);
                list.Add(model);
            }
            return list;
        }
    }
}
