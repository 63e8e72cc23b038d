using System.Collections.Generic;
using OBMEVAN.Data.DAL;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
using OBMEVAN.Framework;

namespace OBMEVAN.Data.BLL
{
    /// <summary>
    /// 指纹模板
    /// </summary>
    public class TemplateBll
    {
        private readonly ITemplate dal;

        public TemplateBll(IApplication ia)
        {
            dal = DataAccess.CreateTemplate();
        }

        /// <summary>
        /// The templates of the user whose id the text gives.
        /// </summary>
        public List<Template> GetModelList(string userId)
        {
            return dal.GetModelList(int.Parse(userId));
        }

        public bool Update(Template model)
        {
            return dal.Update(model);
        }

        /// <summary>
        /// Answers the new template id.
        /// </summary>
        public int Add(Template model)
        {
            return dal.Add(model);
        }
    }
}
