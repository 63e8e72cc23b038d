/*
 * Reads and writes rows of the device table "InOutFun" through m_devServer from the base type. It
 * turns ObjInOutFun models into the tab-separated Key=value text that SetDeviceData and
 * DeleteDeviceData take, with one CRLF-ended line per record in batch calls. GetList lets the base
 * GetList fetch generic rows and keeps only those that are ObjInOutFun. Every device call is
 * wrapped so that any exception comes back as the code -999 instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using OBMEVAN.Data.Model.PullSDK;
using System.Data.Common;
using OBMEVAN.Data.IDAL.PullSDK;

namespace OBMEVAN.MachinesManager.Data
{
    public class InOutFunDal : BaseServer, IInOutFun
    {
        /// <summary>
        /// Returned for any caught exception and for rejected input, so this value alone does not
        /// tell an empty batch apart from a failed device call.
        /// </summary>
        int m_errorNo = -999;
        /// <summary>
        /// Table name passed on every device call; all members act on this one table.
        /// </summary>
        private string tableName = "InOutFun";

        public InOutFunDal(OBMEVAN.Framework.IApplication ia) : base(ia) { }

        #region IInOutFun Members

        /// <summary>
        /// Builds one record as tab-separated Key=value pairs, with enums sent as their integer
        /// values and no trailing separator. Returns whatever SetDeviceData returns.
        /// </summary>
        public int Add(ObjInOutFun model)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("EventType=" + (int)model.EventType + "\t");
            sb.Append("InAddr=" + (int)model.InAddr + "\t");	
			sb.Append("Index=" + model.Index + "\t");	
			sb.Append("OutAddr=" + (int)model.OutAddr + "\t");	
			sb.Append("OutTime=" + model.OutTime + "\t");	
			sb.Append("OutType=" + (int)model.OutType + "\t");	
			sb.Append("Reserved=" + model.Reserved);			
            try
            {
                int ret = m_devServer.SetDeviceData(tableName, sb.ToString(), "");
                return ret;
            }
            catch
            {
                return m_errorNo;
            }
        }

        /// <summary>
        /// Sends all records in a single SetDeviceData call. A null or empty list returns -999
        /// without contacting the device.
        /// </summary>
        public int Add(List<ObjInOutFun> list)
        {
            if (list != null && list.Count > 0)
            {
                ObjInOutFun model = null;

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < list.Count; i++)
                {
                    model = list[i];
                    sb.Append("EventType=" + (int)model.EventType + "\t");
                    sb.Append("InAddr=" + (int)model.InAddr + "\t");	
			        sb.Append("Index=" + model.Index + "\t");	
			        sb.Append("OutAddr=" + (int)model.OutAddr + "\t");	
			        sb.Append("OutTime=" + model.OutTime + "\t");	
			        sb.Append("OutType=" + (int)model.OutType + "\t");	
			        // Each record ends in CRLF, which separates records in the batch text; fields
			        // inside a record stay tab-separated.
			        sb.Append("Reserved=" + model.Reserved + "\r\n");
                }
                try
                {
                    int result = m_devServer.SetDeviceData(tableName, sb.ToString(), "");
                    return result;
                }
                catch
                {
                    return m_errorNo;
                }
            }
            else
            {
                return m_errorNo;
            }
        }

        public List<ObjInOutFun> GetList(ref int ret)
        {
            // Empty filter and options ask for every row of the table.
            return GetList("", "", ref ret);
        }

        /// <summary>
        /// ret goes straight through to the base GetList and holds whatever that call sets.
        /// </summary>
        public List<ObjInOutFun> GetList(string filter, string options, ref int ret)
        {
            List<object> lst = GetList(filter, options, tableName, ref ret);
            // Returns null, not an empty list, when the base call yields null or no rows, so
            // callers must check for null.
            if (lst != null && lst.Count > 0)
            {
                List<ObjInOutFun> lstObj = new List<ObjInOutFun>();
                for (int i = 0; i < lst.Count; i++)
                {
                    // Rows that are not ObjInOutFun are dropped silently, so the result can be
                    // shorter than the fetched list, or even empty.
                    ObjInOutFun model = lst[i] as ObjInOutFun;
                    if (model != null)
                    {
                        lstObj.Add(model);
                    }
                }
                return lstObj;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Hands the base type a fresh empty ObjInOutFun each time it asks for a model of this
        /// table.
        /// </summary>
        public override object GetModelEvent()
        {
            ObjInOutFun model = new ObjInOutFun();
            return model;
        }

        /// <summary>
        /// Counts every row by passing an empty filter and empty options; a thrown exception gives
        /// -999.
        /// </summary>
        public int GetAllCount()
        {
            try
            {
                int count = m_devServer.GetDeviceDataCount(tableName, "", "");
                return count;
            }
            catch
            {
                return m_errorNo;
            }
        }

        public int GetAllCount(string filter, string options)
        {
            try
            {
                int ret = m_devServer.GetDeviceDataCount(tableName, filter, options);
                return ret;
            }
            catch
            {
                return m_errorNo;
            }
        }

        /// <summary>
        /// Deletes by the Index key alone; no other field of the model is sent. A null model
        /// returns -999.
        /// </summary>
        public int Delete(ObjInOutFun model)
        {
            if (model != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Index=" + model.Index);
                try
                {
                    int ret = m_devServer.DeleteDeviceData(tableName, sb.ToString(), "");
                    return ret;
                }
                catch
                {
                    return m_errorNo;
                }
            }
            else
            {
                return m_errorNo;
            }
        }

        public int Delete(List<ObjInOutFun> list)
        {
            if (list != null && list.Count > 0)
            {
                ObjInOutFun model = null;

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < list.Count; i++)
                {
                    model = list[i];
                    // Entries without an Index are skipped. If every entry lacks one, nothing is
                    // sent, since an empty filter would delete every rule.
                    if (!string.IsNullOrEmpty(model.Index))
                    {
                        // With Index values 3, "" and 7 the filter text becomes
                        // Index=3\r\nIndex=7\r\n, one line per kept entry.
                        sb.Append("Index=" + model.Index + "\r\n");
                    }
                }
                if (sb.Length == 0)
                {
                    return m_errorNo;
                }
                try
                {
                    int result = m_devServer.DeleteDeviceData(tableName, sb.ToString(), "");
                    return result;
                }
                catch
                {
                    return m_errorNo;
                }
            }
            else
            {
                return m_errorNo;
            }
        }

        /// <summary>
        /// Passes an empty filter, so the whole table is cleared in one call.
        /// </summary>
        public int Delete() {
            try
            {
                int ret = m_devServer.DeleteDeviceData(tableName, "", "");
                return ret;
            }
            catch
            {
                return m_errorNo;
            }
        }
        #endregion
    }
}
