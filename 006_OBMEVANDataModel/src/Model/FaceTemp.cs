namespace OBMEVAN.Data.Model
{
    /// <summary>
    /// 面部模板
    /// </summary>
    public class FaceTemp
    {
        public int UserId { get; set; }
        public int FaceId { get; set; }
        public string Pin { get; set; }
        public int Valid { get; set; }
        public int Size { get; set; }
        public int Reserve { get; set; }
        public int VFCOUNT { get; set; }
        public int ActiveTime { get; set; }
        public byte[] Template { get; set; }
        public byte FaceType { get; set; }
    }
}
