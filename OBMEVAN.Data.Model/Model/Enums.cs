namespace OBMEVAN.Data.Model
{
    /// <summary>
    /// U盘数据格式: the SDK a U disk was written for. UDiskBll reads and writes the .dat files for each of them.
    /// </summary>
    public enum SDKType
    {
        ZEMSDK_1_In_3 = 0,
        StandaloneSDK = 1,
        StandAlone = StandaloneSDK
    }

    /// <summary>
    /// 设备类型
    /// </summary>
    public enum DeviceTypeName
    {
        ACCESS = 1,
        ACCESS_2D = 2,
        ParkingArea = 3
    }
}
