namespace OBMEVAN.Data.Model.PullSDK
{
    /// <summary>
    /// 事件类型
    /// </summary>
    public enum EventType
    {
        Normal = 0,
        EF_REMOTEOPENDOOR = 8,
        NULL = 255
    }

    /// <summary>
    /// 验证方式; the extended user format casts the device's code 0..20 directly.
    /// </summary>
    public enum VerifiedType
    {
        UserIDValid = 0,
        FP_ONLY = 1,
        PSW_ONLY = 3,
        CARD_ONLY = 4,
        NULL = 200
    }

    public enum FingerType
    {
        Commen = 0
    }

    public enum HolidayType
    {
        SingelUse = 0
    }

    public enum InAddrType
    {
        HD7220 = 0
    }

    public enum LoopType
    {
        SingelUse = 0
    }

    public enum OutAddrType
    {
        Lock1 = 1
    }

    public enum OutType
    {
        InBuiltRelay = 0
    }

    public enum ValidType
    {
        Unvalid = 0
    }

    /// <summary>
    /// 面部模板类型: General is the standard face, the one the window files as 1.
    /// </summary>
    public enum FaceType
    {
        General = 1
    }
}
