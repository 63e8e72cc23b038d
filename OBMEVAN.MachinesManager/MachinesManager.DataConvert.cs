/*
 * Turns raw device replies into model objects. GetDataBuffer trims a zero-padded byte buffer down
 * to its payload. The two InitModel overloads split text into name/value pairs and match each
 * name, ignoring case, against the object's public properties through reflection. They then hand
 * the value to SetKValue, which converts the text to the property's type: Int32, String, DateTime
 * or one of a fixed set of PullSDK enums. Properties of any other type are left untouched, and
 * parse failures are swallowed.
 */
using System;
using System.Reflection;
using OBMEVAN.Data.Model.PullSDK;

namespace OBMEVAN.MachinesManager
{
    public class DataConvert
    {
        /// <summary>
        /// Finds the end of the payload by counting consecutive zero bytes; at the sixth zero in a
        /// row, everything from the start of that run is cut off. Example: 41 42 00 00 00 00 00 00
        /// reaches the sixth zero at i = 7, so actualcount = 7 + 1 - 6 = 2 and only 41 42 are
        /// returned. Runs of five or fewer zeros inside the data are kept. A buffer without such a
        /// run, an empty one or null is returned as it is, not copied.
        /// </summary>
        public static byte[] GetDataBuffer(byte[] buffer)
        {
            if (buffer != null && buffer.Length > 0)
            {
                int EmptyLength = 0;//记录空字符的连接个数
                for (int i = 0; i < buffer.Length; i++)
                {
                    if (buffer[i] == 0)
                    {
                        EmptyLength++;
                        //先暂定超过5个空字符，就认为是数据包的末尾地方

                        if (EmptyLength > 5)
                        {
                            int actualcount = i + 1 - EmptyLength;
                            byte[] ret = new byte[actualcount];
                            Array.Copy(buffer, 0, ret, 0, actualcount);
                            return ret;
                        }
                    }
                    else
                    {
                        //如果以及碰到非空字符，则将暂存的数量清零
                        EmptyLength = 0;
                    }
                }
            }
            return buffer;
        }

        /// <summary>
        /// 根据属性的类型来对指定对象的属性赋值
        /// </summary>
        /// <param name="info"></param>
        /// <param name="pvalue"></param>
        /// <param name="pi"></param>
        public static void SetKValue(object info, string pvalue, PropertyInfo pi)
        {
            // Dispatches on the exact property type, so a nullable or derived type matches no
            // branch and nothing is set. Int32 and DateTime parse failures are swallowed and the
            // property keeps its previous value, whereas each enum branch writes its own default
            // member instead; for example, unparseable EventType text becomes EventType.Normal.
            // Enum.Parse here is case-sensitive and also accepts a numeric string, even one naming
            // no defined member.
            if (pi.PropertyType == typeof(System.Int32))
            {
                try
                {
                    // Int32.Parse uses the current culture; null, empty, non-numeric or
                    // out-of-range text throws and is ignored here.
                    int v = Int32.Parse(pvalue);
                    pi.SetValue(info, v, null);
                }
                catch
                {
                }
            }
            else if (pi.PropertyType == typeof(System.String))
            {
                pi.SetValue(info, pvalue, null);
            }
            else if (pi.PropertyType == typeof(System.DateTime))
            {
                try
                {
                    // DateTime.Parse reads the text with the current culture's formats, so the
                    // same text can give a different date, or fail, under other regional settings.
                    DateTime v = DateTime.Parse(pvalue);
                    pi.SetValue(info, v, null);
                }
                catch
                {
                }
            }
            else if (pi.PropertyType == typeof(OBMEVAN.Data.Model.PullSDK.EventType))
            {
                try
                {
                    EventType v = (EventType)Enum.Parse(typeof(EventType), pvalue);
                    pi.SetValue(info, v, null);
                }
                catch
                {
                    pi.SetValue(info, EventType.Normal, null);
                }
            }
            else if (pi.PropertyType == typeof(OBMEVAN.Data.Model.PullSDK.FingerType))
            {
                try
                {
                    FingerType v = (FingerType)Enum.Parse(typeof(FingerType), pvalue);
                    pi.SetValue(info, v, null);
                }
                catch
                {
                    pi.SetValue(info, FingerType.Commen, null);
                }
            }
            else if (pi.PropertyType == typeof(OBMEVAN.Data.Model.PullSDK.HolidayType))
            {
                try
                {
                    HolidayType v = (HolidayType)Enum.Parse(typeof(HolidayType), pvalue);
                    pi.SetValue(info, v, null);
                }
                catch
                {
                    pi.SetValue(info, HolidayType.SingelUse, null);
                }
            }
            else if (pi.PropertyType == typeof(OBMEVAN.Data.Model.PullSDK.InAddrType))
            {
                try
                {
                    InAddrType v = (InAddrType)Enum.Parse(typeof(InAddrType), pvalue);
                    pi.SetValue(info, v, null);
                }
                catch
                {
                    pi.SetValue(info, InAddrType.HD7220, null);
                }

            }
            else if (pi.PropertyType == typeof(OBMEVAN.Data.Model.PullSDK.LoopType))
            {
                try
                {
                    LoopType v = (LoopType)Enum.Parse(typeof(LoopType), pvalue);
                    pi.SetValue(info, v, null);
                }
                catch
                {
                    pi.SetValue(info, LoopType.SingelUse, null);
                }
            }
            else if (pi.PropertyType == typeof(OBMEVAN.Data.Model.PullSDK.OutAddrType))
            {
                try
                {
                    OutAddrType v = (OutAddrType)Enum.Parse(typeof(OutAddrType), pvalue);
                    pi.SetValue(info, v, null);
                }
                catch
                {
                    pi.SetValue(info, OutAddrType.Lock1, null);
                }
            }
            else if (pi.PropertyType == typeof(OBMEVAN.Data.Model.PullSDK.OutType))
            {
                try
                {
                    OutType v = (OutType)Enum.Parse(typeof(OutType), pvalue);
                    pi.SetValue(info, v, null);
                }
                catch
                {
                    pi.SetValue(info, OutType.InBuiltRelay, null);
                }
            }
            else if (pi.PropertyType == typeof(OBMEVAN.Data.Model.PullSDK.ValidType))
            {
                try
                {
                    ValidType v = (ValidType)Enum.Parse(typeof(ValidType), pvalue);
                    pi.SetValue(info, v, null);
                }
                catch
                {
                    pi.SetValue(info, ValidType.Unvalid, null);
                }
            }
            else if (pi.PropertyType == typeof(OBMEVAN.Data.Model.PullSDK.VerifiedType))
            {
                try
                {
                    VerifiedType v = (VerifiedType)Enum.Parse(typeof(VerifiedType), pvalue);
                    pi.SetValue(info, v, null);
                }
                catch
                {
                    pi.SetValue(info, VerifiedType.UserIDValid, null);
                }
            }
        }

        /// <summary>
        /// 根据列名和逗号分隔的数据给对象的属性赋值
        /// </summary>
        /// <param name="model"></param>
        /// <param name="columns"></param>
        /// <param name="data"></param>
        public static void InitModel(object model, string columns, string data)
        {
            // columns and data must not be null, since Split is called on them directly. Both must
            // split on ',' into the same number of parts, column i naming the property for value
            // i; on any count mismatch nothing is assigned. Example: columns "Pin,Name" with data
            // "5,Tom" sets Pin to 5 and Name to "Tom". Empty values are skipped and never reset a
            // property, and a column with no matching property is ignored.
            if (model == null)
            {
                return;
            }
            Type t = model.GetType();
            PropertyInfo[] Infos = t.GetProperties();
            if (Infos == null || Infos.Length <= 0)
            {
                return;
            }
            string[] dataArray;
            string[] columnArray;
            //给属性赋值
            dataArray = data.Split(',');
            columnArray = columns.Split(',');
            if (dataArray != null && dataArray.Length > 0 && columnArray != null && columnArray.Length == dataArray.Length)
            {
                for (int i = 0; i < columnArray.Length; i++)
                {
                    if (!string.IsNullOrEmpty(dataArray[i]))
                    {
                        foreach (PropertyInfo p in Infos)
                        {
                            if (p.Name.ToLower() == columnArray[i].ToLower())
                            {
                                try
                                {
                                    string pvalue = dataArray[i];
                                    if (!string.IsNullOrEmpty(pvalue))
                                    {
                                        SetKValue(model, pvalue, p);
                                    }
                                }
                                catch
                                {
                                }
                                // Stops at the first property whose name matches, so each column
                                // is applied to one property only.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据制表符分隔的键值对数据给对象的属性赋值
        /// </summary>
        /// <param name="model"></param>
        /// <param name="data"></param>
        public static void InitModel(object model, string data)
        {
            // Reads tab-separated name=value pairs and assigns each value to the property of the
            // same name, compared ignoring case. A pair is skipped when its value is empty or when
            // it does not split into exactly two parts, so a value that itself contains '=' is
            // dropped. Later pairs for the same property overwrite earlier ones; data must not be
            // null.
            if (model == null)
            {
                return;
            }
            Type t = model.GetType();
            PropertyInfo[] Infos = t.GetProperties();
            if (Infos == null || Infos.Length <= 0)
            {
                return;
            }
            string[] KVArray;
            string[] StrArray;
            //给属性赋值
            StrArray = data.Split('\t');
            if (StrArray != null && StrArray.Length > 0)
            {
                for (int i = 0; i < StrArray.Length; i++)
                {
                    KVArray = StrArray[i].Split('=');
                    if (KVArray != null && KVArray.Length == 2)
                    {
                        if (!string.IsNullOrEmpty(KVArray[1]))
                        {
                            // Every '~' is removed from the name, so "~Pin=5" sets the Pin
                            // property.
                            KVArray[0] = KVArray[0].Replace("~", "");
                            foreach (PropertyInfo p in Infos)
                            {
                                if (p.Name.ToLower() == KVArray[0].ToLower())
                                {
                                    try
                                    {
                                        string pvalue = KVArray[1];
                                        SetKValue(model, pvalue, p);
                                    }
                                    catch
                                    {
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
