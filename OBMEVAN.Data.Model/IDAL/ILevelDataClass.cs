using System.Data;

namespace OBMEVAN.Data.IDAL
{
    /// <summary>
    /// Access levels and their members.
    /// </summary>
    public interface ILevelDataClass
    {
        DataSet GetList();
    }
}
