namespace OBMEVAN.Data.Model
{
    /// <summary>
    /// 指纹模板: TEMPLATE3 holds the 9.0 template, TEMPLATE4 the 10.0 one.
    /// </summary>
    public class Template
    {
        public int TEMPLATEID { get; set; }
        public int USERID { get; set; }
        public int FINGERID { get; set; }
        public string Pin { get; set; }
        public int Valid { get; set; }
        public short Flag { get; set; }
        public byte[] TEMPLATE3 { get; set; }
        public byte[] TEMPLATE4 { get; set; }
    }
}
