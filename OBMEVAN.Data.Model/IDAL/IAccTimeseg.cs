/*
 * Time segment data access by id: checks whether one exists, adds one and updates one.
 */
using OBMEVAN.Data.Model;

namespace OBMEVAN.Data.IDAL
{
    /// <summary>
    /// 门禁时间段
    /// </summary>
    public interface IAccTimeseg
    {
        bool Exists(int id);
        bool Add(AccTimeseg model);
        bool Update(AccTimeseg model);
    }
}
