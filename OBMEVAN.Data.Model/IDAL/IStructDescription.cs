/*
 * Data access for table structure descriptions, which are looked up by name and added or updated
 * whole.
 */
using OBMEVAN.Data.Model;

namespace OBMEVAN.Data.IDAL
{
    /// <summary>
    /// 表结构描述
    /// </summary>
    public interface IStructDescription
    {
        StructDescription GetModel(string structName);
        bool Add(StructDescription model);
        bool Update(StructDescription model);
    }
}
