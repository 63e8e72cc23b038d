/*
 * One finger vein template of a user, with its size and duress flag, as held in the lists that the
 * U-disk import and export methods use.
 */
namespace OBMEVAN.Data.Model
{
    /// <summary>
    /// 指静脉模板
    /// </summary>
    public class FingerVein
    {
        public string Pin { get; set; }
        public int FingerID { get; set; }
        public int Size { get; set; }
        public int DuressFlag { get; set; }
        public string UserCode { get; set; }
        public byte[] Template { get; set; }
    }
}
