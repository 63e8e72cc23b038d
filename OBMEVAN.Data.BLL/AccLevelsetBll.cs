using OBMEVAN.Framework;

namespace OBMEVAN.Data.BLL
{
    /// <summary>
    /// 门禁权限组. The window only creates it.
    /// </summary>
    public class AccLevelsetBll
    {
        public AccLevelsetBll(IApplication ia)
        {
        }
    }
}
