/*
 * Data access for device linkage settings: adds, lists, counts and deletes ObjInOutFun records one
 * at a time, in lists or all at once. Some overloads also take filter and options text, and
 * GetList returns a status through ret.
 */
using System.Collections.Generic;
using OBMEVAN.Data.Model.PullSDK;

namespace OBMEVAN.Data.IDAL.PullSDK
{
    /// <summary>
    /// 设备联动设置
    /// </summary>
    public interface IInOutFun
    {
        int Add(ObjInOutFun model);
        int Add(List<ObjInOutFun> list);
        List<ObjInOutFun> GetList(ref int ret);
        List<ObjInOutFun> GetList(string filter, string options, ref int ret);
        int GetAllCount();
        int GetAllCount(string filter, string options);
        int Delete(ObjInOutFun model);
        int Delete(List<ObjInOutFun> list);
        int Delete();
    }
}
