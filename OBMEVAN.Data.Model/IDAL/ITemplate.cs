/*
 * Fingerprint template data access: lists a user's templates by user id, then adds or updates
 * them.
 */
using System.Collections.Generic;
using OBMEVAN.Data.Model;

namespace OBMEVAN.Data.IDAL
{
    /// <summary>
    /// 指纹模板
    /// </summary>
    public interface ITemplate
    {
        List<Template> GetModelList(int userId);
        int Add(Template model);
        bool Update(Template model);
    }
}
