using OBMEVAN.Data.DAL;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
using OBMEVAN.Framework;

namespace OBMEVAN.Data.BLL
{
    /// <summary>
    /// 门禁时间段
    /// </summary>
    public class AccTimesegBll
    {
        private readonly IAccTimeseg dal;

        public AccTimesegBll(IApplication ia)
        {
            dal = DataAccess.CreateAccTimeseg();
        }

        public bool Exists(int id)
        {
            return dal.Exists(id);
        }

        public bool Update(AccTimeseg model)
        {
            return dal.Update(model);
        }

        /// <summary>
        /// Adds the time segment with the id the model gives.
        /// </summary>
        public bool Add(AccTimeseg model)
        {
            return dal.Add(model);
        }
    }
}
