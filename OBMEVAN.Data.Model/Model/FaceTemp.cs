namespace OBMEVAN.Data.Model
{
    /// <summary>
    /// 面部模板
    /// </summary>
    public class FaceTemp
    {
        private string pin = "";

        public int UserId { get; set; }
        public int FaceId { get; set; }
        /// <summary>
        /// Never null: a reader that sets no pin leaves empty text.
        /// </summary>
        public string Pin
        {
            get { return pin; }
            set { pin = value ?? ""; }
        }
        public int Valid { get; set; }
        public int Size { get; set; }
        public int Reserve { get; set; }
        public int VFCOUNT { get; set; }
        public int ActiveTime { get; set; }
        public byte[] Template { get; set; }
        public byte FaceType { get; set; }
    }
}
