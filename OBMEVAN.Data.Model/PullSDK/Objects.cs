/*
 * Plain data classes for the access-control tables and records exchanged through the PullSDK
 * namespace: user door authorisations, first-card and multi-card opening rules, input/output
 * linkage settings, and transaction records. They hold values only and have no behaviour. Typed
 * fields use the enums declared in the same namespace, while the transaction record keeps its
 * time, in/out state, card number and door as strings.
 */
namespace OBMEVAN.Data.Model.PullSDK
{
    /// <summary>
    /// 门禁权限: a user's time zone on a door.
    /// </summary>
    public class ObjUserAuthorize
    {
        public string Pin { get; set; }
        public int AuthorizeTimezoneId { get; set; }
        public int AuthorizeDoorId { get; set; }
    }

    /// <summary>
    /// 首卡开门
    /// </summary>
    public class ObjFirstCard
    {
        public string Pin { get; set; }
        public int DoorID { get; set; }
        public int TimezoneID { get; set; }
    }

    /// <summary>
    /// 多卡开门
    /// </summary>
    public class ObjMultimCard
    {
        public string Index { get; set; }
        public int DoorId { get; set; }
        public int Group1 { get; set; }
        public int Group2 { get; set; }
        public int Group3 { get; set; }
        public int Group4 { get; set; }
        /// <summary>
        /// Group1 to Group5 are five separate integer slots on the one door row, not a list, so a
        /// rule with fewer groups leaves the rest at their default of 0.
        /// </summary>
        public int Group5 { get; set; }
    }

    /// <summary>
    /// 联动设置 (input/output function)
    /// </summary>
    public class ObjInOutFun
    {
        public string Index { get; set; }
        public EventType EventType { get; set; }
        public InAddrType InAddr { get; set; }
        public OutType OutType { get; set; }
        public OutAddrType OutAddr { get; set; }
        public int OutTime { get; set; }
        public string Reserved { get; set; }
    }

    /// <summary>
    /// 门禁记录
    /// </summary>
    public class ObjTransAction
    {
        public string Pin { get; set; }
        public string Time_second { get; set; }
        public string InOutState { get; set; }
        public string Cardno { get; set; }
        public string DoorID { get; set; }
        /// <summary>
        /// The enum is cast from the device code, so this can hold a number with no named member,
        /// such as 2.
        /// </summary>
        public VerifiedType Verified { get; set; }
        public EventType EventType { get; set; }
    }
}
