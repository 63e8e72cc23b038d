/*
 * A named table structure description, which is looked up by StructName.
 */
namespace OBMEVAN.Data.Model
{
    /// <summary>
    /// 表结构描述
    /// </summary>
    public class StructDescription
    {
        public string StructName { get; set; }
        public string Description { get; set; }
    }
}
