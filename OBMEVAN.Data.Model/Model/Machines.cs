namespace OBMEVAN.Data.Model
{
    /// <summary>
    /// 设备
    /// </summary>
    public class Machines
    {
        public int ID { get; set; }
        public int MachineNumber { get; set; }
        public string MachineAlias { get; set; }
        public int device_type { get; set; }
        public string device_name { get; set; }
        public string sn { get; set; }
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// The device's table description as stored; UDataTableDescription is the same as text.
        /// </summary>
        public byte[] utabledesc { get; set; }
        public string UDataTableDescription { get; set; }
        public bool IsTFTMachine { get; set; }
        public int FpVersion { get; set; }
        public int UserExtFmt { get; set; }
    }
}
