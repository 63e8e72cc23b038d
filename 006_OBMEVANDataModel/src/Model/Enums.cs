namespace OBMEVAN.Data.Model
{
    /// <summary>
    /// U盘数据格式: ZEMSDK_1_In_3 the .u files, StandaloneSDK (also called StandAlone) the .dat files.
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
